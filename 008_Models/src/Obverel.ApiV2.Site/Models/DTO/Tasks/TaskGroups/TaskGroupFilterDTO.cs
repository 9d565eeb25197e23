/*
 * Filter request for task group lists. Paging and sorting come from TaskGroupPageAndSortDTO, plus
 * one optional criterion for each TaskGroupDTO field except Iid.
 */
using Obverel.ApiV2.Site.Models.DTO.FieldFilters;

namespace Obverel.ApiV2.Site.Models.DTO.Tasks.TaskGroups
{
    public class TaskGroupFilterDTO : TaskGroupPageAndSortDTO
    {
        public IntCriteriaDTO? Id { get; set; }
        public StringCriteriaDTO? Name { get; set; }
        public FloatCriteriaDTO? DisplayOrder { get; set; }
        public FloatCriteriaDTO? DependencyOrder { get; set; }
        public BooleanCriteriaDTO? IsActive { get; set; }
        /// <summary>
        /// Creator and modifier use string criteria to match the string audit fields on
        /// TaskGroupDTO.
        /// </summary>
        public StringCriteriaDTO? CreatedBy { get; set; }
        public DateTimeCriteriaDTO? CreatedDate { get; set; }
        public StringCriteriaDTO? ModifiedBy { get; set; }
        public DateTimeCriteriaDTO? ModifiedDate { get; set; }
    }
}
