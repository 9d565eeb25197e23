/*
 * Declares entity claim checks for a single entity type. Each implementation reports its own
 * entity type, so its authorize methods do not take the type as a parameter.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Translation;

namespace Obverel.Domain.Business.Authorization.Interfaces;

public interface IEntitySpecificClaimsAuthorizer {
    Task<bool> Authorize(EntityClaim claim, string entityId, IUserIds initiatingUser);
    Task<EntityType> GetEntityType();

    Task<bool> AuthorizeUnauthenticated(EntityClaim claim, string entityId, Guid unauthenticatedAccessId);
}
