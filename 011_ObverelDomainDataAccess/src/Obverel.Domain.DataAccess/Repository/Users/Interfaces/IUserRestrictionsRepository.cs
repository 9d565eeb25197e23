/*
 * Declares an asynchronous check of whether a user may see a given restricted entity.
 */
using Obverel.Domain.Models.Restrictions;

namespace Obverel.Domain.DataAccess.Repository.Users.Interfaces;

public interface IUserRestrictionsRepository
{
	Task<bool> CanUserSeeRestrictedEntity(int userIid, RestrictedEntityType entityType, int entityId);
}
