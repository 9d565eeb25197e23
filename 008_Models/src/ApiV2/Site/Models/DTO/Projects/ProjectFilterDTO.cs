/*
 * Query shape for projects: paging and sorting come from ProjectPageAndSortDTO, and each nullable
 * criterion filters one project field, including both created and modified audit data.
 */
using Obverel.ApiV2.Site.Models.Interfaces;
using Obverel.ApiV2.Site.Models.DTO.FieldFilters;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Projects
{
    [SwaggerSchema(Description = "__Filter")]
    public class ProjectFilterDTO : ProjectPageAndSortDTO, IModifiedAuditFilter, ICreatedAuditFilter
    {
        

        public IntCriteriaDTO? Iid { get; set; }

        public IntCriteriaDTO? Id { get; set; }

        public StringCriteriaDTO? Code { get; set; }

        public StringCriteriaDTO? Title { get; set; }

        public StringCriteriaDTO? Description { get; set; }

        /// <summary>
        /// Manager, organization, location, category and substatus are filtered by their IIDs with
        /// IntCriteriaDTO.
        /// </summary>
        public IntCriteriaDTO? ManagerIid { get; set; }

        public IntCriteriaDTO? OrganizationIid { get; set; }

        public IntCriteriaDTO? LocationIid { get; set; }

        /// <summary>
        /// IsOpen and Exclusive take boolean criteria, while the open, close, target and
        /// required-by dates use DateTimeCriteriaDTO.
        /// </summary>
        public BooleanCriteriaDTO? IsOpen { get; set; }

        public DateTimeCriteriaDTO? CloseDate { get; set; }

        public DateTimeCriteriaDTO? OpenDate { get; set; }

        public DateTimeCriteriaDTO? TargetDate { get; set; }

        public BooleanCriteriaDTO? Exclusive { get; set; }
        
        public IntCriteriaDTO? CategoryIid { get; set; }

        public DateTimeCriteriaDTO? RequiredByDate { get; set; }

        /// <summary>
        /// Hours, budgets and percent completed use FloatCriteriaDTO, so fractional bounds such as
        /// 7.5 hours can be expressed.
        /// </summary>
        public FloatCriteriaDTO? EstimatedHours { get; set; }

        public FloatCriteriaDTO? ActualHours { get; set; }

        public FloatCriteriaDTO? EstimatedBudget { get; set; }

        public FloatCriteriaDTO? ActualBudget { get; set; }

        public FloatCriteriaDTO? PercentCompleted { get; set; }

        public IntCriteriaDTO? SubstatusIid { get; set; }

        public IntCriteriaDTO? CreatedByUserIid { get; set; }

        public DateTimeCriteriaDTO? CreatedDate { get; set; }

        public IntCriteriaDTO? ModifiedByUserIid { get; set; }

        public DateTimeCriteriaDTO? ModifiedDate { get; set; }

    }
}
