/*
 * Filter request for task lists. Paging and sorting come from TaskPageAndSortDTO, and each
 * property adds an optional criterion on one task field, with Type filtered through string
 * criteria.
 */
using Obverel.ApiV2.Site.Models.Interfaces;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Tasks
{
    [SwaggerSchema(Description = "__Filter")]
    public class TaskFilterDTO : TaskPageAndSortDTO, IModifiedAuditFilter, ICreatedAuditFilter
    {
        /// <summary>
        /// Both the internal Iid and the public Id can be filtered, each with integer criteria.
        /// </summary>
        public FieldFilters.IntCriteriaDTO? Iid { get; set; }
        public FieldFilters.IntCriteriaDTO? Id { get; set; }
        public FieldFilters.StringCriteriaDTO? Name { get; set; }
        public FieldFilters.StringCriteriaDTO? Type { get; set; }
        public FieldFilters.FloatCriteriaDTO? DisplayOrder { get; set; }
        public FieldFilters.BooleanCriteriaDTO? IsActive { get; set; }
        public FieldFilters.IntCriteriaDTO? CreatedByUserIid { get; set; }
        public FieldFilters.DateTimeCriteriaDTO? CreatedDate { get; set; }
        public FieldFilters.IntCriteriaDTO? ModifiedByUserIid { get; set; }
        public FieldFilters.DateTimeCriteriaDTO? ModifiedDate { get; set; }
    }
}
