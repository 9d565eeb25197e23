/*
 * Filter request for subtype lists. Paging and sorting come from SubtypePageAndSortDTO, and each
 * property adds one optional criterion on a subtype field, typed to match that field's kind.
 */
using Obverel.ApiV2.Site.Models.Interfaces;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Subtypes
{
    [SwaggerSchema(Description = "__Filter")]
    public class SubtypeFilterDTO : SubtypePageAndSortDTO, IModifiedAuditFilter, ICreatedAuditFilter
    {
        /// <summary>
        /// Each criterion stays null when the client sends nothing for that field. DisplayOrder
        /// uses FloatCriteriaDTO because the underlying field is a double.
        /// </summary>
        public FieldFilters.IntCriteriaDTO? Iid { get; set; }
        public FieldFilters.StringCriteriaDTO? Name { get; set; }
        public FieldFilters.IntCriteriaDTO? ParentIid { get; set; }
        public FieldFilters.BooleanCriteriaDTO? IsActive { get; set; }
        public FieldFilters.StringCriteriaDTO? Tooltip { get; set; }
        public FieldFilters.BooleanCriteriaDTO? TooltipIsAgentOnly { get; set; }
        public FieldFilters.FloatCriteriaDTO? DisplayOrder { get; set; }
        public FieldFilters.IntCriteriaDTO? CreatedByUserIid { get; set; }
        public FieldFilters.DateTimeCriteriaDTO? CreatedDate { get; set; }
        public FieldFilters.IntCriteriaDTO? ModifiedByUserIid { get; set; }
        public FieldFilters.DateTimeCriteriaDTO? ModifiedDate { get; set; }
    }
}
