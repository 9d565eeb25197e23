/*
 * Per-field query criteria for assets, with one nullable filter object per field. The class passes
 * itself as the type argument of AdvancedFilter, the same pattern the asset location and asset
 * type filters follow.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.Asset;

public class AssetFilter : AdvancedFilter<AssetFilter>
{
    public IntFilter? Id { get; set; }
    public StringFilter? Name { get; set; }
    public ReferencedEntityIntIdFilter? AssetType { get; set; }
    public StringFilter? InventoryNbr { get; set; }
    public StringFilter? SerialNbr { get; set; }
    public StringFilter? BarcodeNbr { get; set; }
    public IntFilter? BarcodeFieldEnum { get; set; }
    public ReferencedEntityIntIdFilter? AssetLocation { get; set; }
    /// <summary>
    /// Users are matched by string id, while asset types, locations, organizations and departments
    /// use integer ids, matching the key types used in ViewAsset.
    /// </summary>
    public ReferencedEntityStringIdFilter? AssignedUser { get; set; }
    public BooleanFilter? IsDefault { get; set; }
    public ReferencedEntityIntIdFilter? Organization { get; set; }
    public ReferencedEntityIntIdFilter? Department { get; set; }
    public ReferencedEntityStringIdFilter? CreatedByUser { get; set; }
    public ReferencedEntityStringIdFilter? ModifiedByUser { get; set; }
    public BooleanFilter? IsActive { get; set; }
}
