/*
 * Declares reading the public key of a Microsoft application, deleting one, and a paged filtered
 * search.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Microsoft;

namespace Obverel.Domain.Business.Microsoft.Interfaces;

public interface IMicrosoftApplicationInteractor
{
    Task<ServiceLayerResponse<string>> GetPublicKey(Guid applicationId, IUserIds initiatingUser);

    /// <summary>
    /// Unlike the other two members, Delete accepts a null initiating user.
    /// </summary>
    Task<ServiceLayerResponse> Delete(Guid id, IUserIds? initiatingUser);

    Task<PagedServiceLayerResponse<ViewMicrosoftApplication>> Search(AdvancedMicrosoftApplicationFilter filter, IUserIds initiatingUser);
}
