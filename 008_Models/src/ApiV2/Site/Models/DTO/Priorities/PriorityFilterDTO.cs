/*
 * Query shape for priorities: paging and sorting come from PriorityPageAndSortDTO, and each
 * nullable criterion narrows one field, covering both created and modified audit data.
 */
using Obverel.ApiV2.Site.Models.DTO.FieldFilters;
using Obverel.ApiV2.Site.Models.Interfaces;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Priorities
{
    [SwaggerSchema(Description = "__Filter")]
    public class PriorityFilterDTO : PriorityPageAndSortDTO, IModifiedAuditFilter, ICreatedAuditFilter
    {
        public IntCriteriaDTO? Iid { get; set; }

        public IntCriteriaDTO? Id { get; set; }

        public StringCriteriaDTO? Name { get; set; }

        public StringCriteriaDTO? Message { get; set; }

        public StringCriteriaDTO? Color { get; set; }

        /// <summary>
        /// DisplayOrder is a double on the priority, so it is filtered with FloatCriteriaDTO rather
        /// than an integer criterion.
        /// </summary>
        public FloatCriteriaDTO? DisplayOrder { get; set; }

        public IntCriteriaDTO? CreatedByUserIid { get; set; }

        public DateTimeCriteriaDTO? CreatedDate { get; set; }

        public IntCriteriaDTO? ModifiedByUserIid { get; set; }

        public DateTimeCriteriaDTO? ModifiedDate { get; set; }
    }
}
