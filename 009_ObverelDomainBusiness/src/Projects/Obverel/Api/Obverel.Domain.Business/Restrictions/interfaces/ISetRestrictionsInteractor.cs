/*
 * Declares one asynchronous call that sets a collection of UpdateRestriction entries on an entity
 * given by string type and id.
 */
using Obverel.Domain.Models;
using Obverel.Domain.Models.Restrictions;

namespace Obverel.Domain.Business.Restrictions.interfaces;

public interface ISetRestrictionsInteractor
{
    Task<ServiceLayerResponse<IEnumerable<Restriction>>> Set(string entityType, string entityId, ICollection<UpdateRestriction> restrictions, string initiatingUserId);
}
