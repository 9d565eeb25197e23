/*
 * Unpaged root filter and field filters for user-defined field definitions, by Iid, name, privacy
 * and type.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

#nullable enable

namespace Obverel.Domain.Models.UserDefinedFields
{
    /// <summary>
    /// Derives from the unpaged root filter, unlike the other root filters here.
    /// </summary>
    public class AdvancedUdfDefinitionFilter : UnpagedAdvancedRootFilter<UdfDefinitionsFilter, UdfDefinitionsSortOptions>
    {

    }
    
    public class UdfDefinitionsFilter : AdvancedFilter<UdfDefinitionsFilter>
    {
        public IntFilter Iid { get; set; } = null!;
    
        public StringFilter Name { get; set; } = null!;

        public BooleanFilter IsPrivate { get; set; } = null!;
    
        public EnumFilter<UdfType> Type { get; set; } = null!;
    }
}
