/*
 * Declares search, create, update and delete for causes. Each takes the initiating user's ids and
 * returns its result in a service-layer response, which is paged for search.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Causes;
namespace Obverel.Domain.Business.Causes.Interfaces;

public interface ICauseInteractor
{
    Task<PagedServiceLayerResponse<ViewCause>> Search(CauseFilter filter, IUserIds initiatingUser);
    Task<ServiceLayerResponse<ViewCause>> Create(CreateCause cause, IUserIds initiatingUser);
    Task<ServiceLayerResponse<ViewCause>> Update(UpdateCause viewCause, IUserIds initiatingUser);
    Task<ServiceLayerResponse> Delete(int id, IUserIds initiatingUser);
}
