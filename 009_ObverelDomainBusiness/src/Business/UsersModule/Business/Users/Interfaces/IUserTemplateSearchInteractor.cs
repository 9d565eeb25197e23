/*
 * Declares a single paged user search driven by a UserFilter and the requesting user's IUserIds.
 */
using Obverel.Domain.Models;
using Obverel.Domain.Models.User;

namespace Obverel.Domain.Business.Users.Interfaces;

public interface IUserTemplateSearchInteractor
{
	Task<PagedServiceLayerResponse<User>> GetPaged(UserFilter filter, IUserIds user);
}
