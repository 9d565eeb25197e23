/*
 * Defines the advanced search filter for service level agreements. Each property holds optional
 * criteria for one agreement field, typed by that field's kind (integer, enum or date), and starts
 * as null. The class derives from the generic AdvancedFilterDTO closed over itself. It implements
 * the audit filter interfaces through its four audit criteria.
 */
using Obverel.ApiV2.Site.Models.DTO.FieldFilters;
using Swashbuckle.AspNetCore.Annotations;
using Obverel.ApiV2.Site.Models.Interfaces;

#nullable disable
namespace Obverel.ApiV2.Site.Models.DTO.ServiceLevelAgreements
{

    [SwaggerSchema("__AdvancedFilter")]
    public class SlaFilterDTO : AdvancedFilterDTO<SlaFilterDTO>, IModifiedAuditFilter, ICreatedAuditFilter
    {
        public IntCriteriaDTO? Iid { get; set; } = null;

        public IntCriteriaDTO? Id { get; set; } = null;

        public IntCriteriaDTO? ServiceLevelIid { get; set; } = null;

        /// <summary>
        /// ClientType takes enum criteria over the same client type enum that the create and read
        /// models use.
        /// </summary>
        public EnumCriteriaDTO<ServiceLevelAgreementClientTypeDTO>? ClientType { get; set; } = null;

        public IntCriteriaDTO? ClientIid { get; set; } = null;

        /// <summary>
        /// Uses SeverityIid, the create model's name, not the read model's DefaultSeverityIid.
        /// </summary>
        public IntCriteriaDTO? SeverityIid { get; set; } = null;

        public DateTimeCriteriaDTO? StartDate { get; set; } = null;

        public DateTimeCriteriaDTO? EndDate { get; set; } = null;

        public IntCriteriaDTO? CreatedByUserIid { get; set; } = null;

        public DateTimeCriteriaDTO? CreatedDate { get; set; } = null;

        public IntCriteriaDTO? ModifiedByUserIid { get; set; } = null;

        public DateTimeCriteriaDTO? ModifiedDate { get; set; } = null;
    }
}
