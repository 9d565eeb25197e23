/*
 * Declares import of users and of groups, each from its own import model, on behalf of the
 * initiating user, returning a result-only ServiceLayerResponse.
 */
using System.Threading.Tasks;
using Obverel.Domain.Business.EntityImports.Models;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;

namespace Obverel.Domain.Business.Users.Import.Interfaces
{
    public interface IEntityImportOrchestrator
    {
        Task<ServiceLayerResponse> ImportUsers(ImportUsers importUsers, IUserIds initiatingUser);

        Task<ServiceLayerResponse> ImportGroups(ImportGroups importGroups, IUserIds initiatingUser);
    }
}
