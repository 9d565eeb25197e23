/*
 * Manages restrictions. Each one ties an entity, named by a RestrictedEntityType and a string id,
 * to targets named by a RestrictedToType and ids. Reads go by restricted entity, by entity type or
 * by restricted-to target. Writes save one or many targets or delete all of an entity's
 * restrictions, and DoesUserHaveAccessToRestrictedEntity answers whether a user may reach an
 * entity.
 */
using Obverel.Domain.Models;
using Obverel.Domain.Models.Restrictions;
using Obverel.Domain.DataAccess.Models;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository.Interfaces
{
    public interface IRestrictionsRepository
    {
        /// <summary>
        /// Only Search and GetNamedRestrictionsByRestrictedEntity accept a CancellationToken, and
        /// both default to none.
        /// </summary>
        Task<Paged<Restriction>> Search(RestrictionFilter filter, CancellationToken cancellationToken = default);
        Task<IEnumerable<Restriction>> GetNamedRestrictionsByRestrictedEntity(RestrictedEntityType entityType, string id, CancellationToken cancellationToken = default);
        Task<IEnumerable<SharedWith>> GetRestrictionsByRestrictedEntity(RestrictedEntityType entityType, string id);
        Task<IEnumerable<SharedWith>> GetRestrictionsByRestrictedEntityType(RestrictedEntityType entityType);
        Task<IEnumerable<GroupSharedWith>> GetGroupRestrictionsByEntityType(RestrictedEntityType entityType);
        Task<IEnumerable<OrganizationSharedWith>> GetOrganizationRestrictionRestrictionsByEntityType(RestrictedEntityType entityType);
        Task<IEnumerable<SharedWith>> GetRestrictionsByRestrictedTo(RestrictedToType restrictedToType, string id);
        Task DeleteRestrictionsForRestrictedEntity(RestrictedEntityType entityType, string id, string initiatingUserId);
        /// <summary>
        /// The plural form saves a set of target ids of one RestrictedToType for the entity, while
        /// SaveRestriction below saves a single id.
        /// </summary>
        Task SaveRestrictions(RestrictedEntityType entityType, string entityId, RestrictedToType restrictedToType, IEnumerable<string> restrictedToIds, string initiatingUserId);
        Task SaveRestriction(RestrictedEntityType entityType, string entityId, RestrictedToType restrictedToType, string restrictedToId, string initiatingUserId);
        Task<bool> DoesUserHaveAccessToRestrictedEntity(string userId, RestrictedEntityType entityType, string id);
    }
}
