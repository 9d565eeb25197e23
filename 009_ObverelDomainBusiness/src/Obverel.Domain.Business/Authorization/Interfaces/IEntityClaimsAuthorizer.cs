/*
 * Declares authorization of a claim against a specific entity, identified by its type and a string
 * id, for either a signed-in user or an unauthenticated access id.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Translation;

namespace Obverel.Domain.Business.Authorization.Interfaces;

public interface IEntityClaimsAuthorizer {
    Task<bool> Authorize(EntityType entityType, EntityClaim claim, string entityId, IUserIds initiatingUser);

    Task<bool> AuthorizeUnauthenticated(
        EntityType entityType, EntityClaim claim, string entityId, Guid unauthenticatedAccessId);
}
