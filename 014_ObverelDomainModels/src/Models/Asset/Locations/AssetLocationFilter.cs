/*
 * Per-field query criteria for asset locations, covering Iid, Id, name, creator, modifier and both
 * audit dates; every criterion is nullable.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.Asset.Locations;

public class AssetLocationFilter : AdvancedFilter<AssetLocationFilter>
{
    public IntFilter? Iid { get; set; }
    public IntFilter? Id { get; set; }
    public StringFilter? Name { get; set; }
    public ReferencedEntityStringIdFilter? CreatedByUser { get; set; }
    public DateFilter? CreatedDate { get; set; }
    public ReferencedEntityStringIdFilter? ModifiedByUser { get; set; }
    public DateFilter? ModifiedDate { get; set; }
}
