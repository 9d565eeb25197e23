/*
 * Combines the inherited service level paging and sorting with optional criteria on each service
 * level field. Every criteria property starts as null.
 */
using Obverel.ApiV2.Site.Models.DTO.FieldFilters;
using Obverel.ApiV2.Site.Models.Interfaces;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.ServiceLevels
{

    [SwaggerSchema(Description = "__Filter")]
    public class ServiceLevelFilterDTO: ServiceLevelPageAndSortDTO, IModifiedAuditFilter, ICreatedAuditFilter
    {
        public IntCriteriaDTO? Iid { get; set; } = null;

        public IntCriteriaDTO? Id { get; set; } = null;

        public StringCriteriaDTO? Name { get; set; } = null;

        public StringCriteriaDTO? Comment { get; set; } = null;

        /// <summary>
        /// DisplayOrder takes float criteria, although the create model holds it as a double.
        /// </summary>
        public FloatCriteriaDTO? DisplayOrder { get; set; } = null;

        public IntCriteriaDTO? CreatedByUserIid { get; set; } = null;

        public DateTimeCriteriaDTO? CreatedDate { get; set; } = null;

        public IntCriteriaDTO? ModifiedByUserIid { get; set; } = null;

        public DateTimeCriteriaDTO? ModifiedDate { get; set; } = null;
    }
}
