/*
 * Imports a prepared user specification set as one asynchronous operation.
 */
using Obverel.Domain.Models.User;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.ActiveDirectory.Interfaces
{
    public interface IUserSpecificationSetImportDispatcher
    {
        Task ImportUserSpecificationSetAsync(UserSpecificationSet userSpecificationSetToImport);
    }
}
