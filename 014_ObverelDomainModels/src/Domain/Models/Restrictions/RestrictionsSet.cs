/*
 * Bundles the full list of restriction entries to apply to one entity, named by text type and id.
 */
using System.Collections.Generic;

namespace Obverel.Domain.Models.Restrictions;

public class RestrictionsSet
{
    public string EntityType { get; set; }
    public string EntityId { get; set; }
    public ICollection<UpdateRestriction> Restrictions { get; set; }

    public RestrictionsSet()
    {
        // Starts as an empty list so callers can add entries without a null check; the public
        // setter can still replace it.
        Restrictions = new List<UpdateRestriction>();            
    }
}
