/*
 * Lets a compliance agent list be narrowed on each AgentForCompliance column with one typed filter
 * per field. It builds on the shared base filter with its sort options.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.Licensing
{
    public class AgentForComplianceFilter : FilterBase<AgentForComplianceSortOptions>
    {
        public IntFilter Iid { get; set; }
        public StringFilter DisplayName { get; set; }
        public StringFilter Email { get; set; }
        public DateFilter LastLoginDate { get; set; }
        public BooleanFilter IsSysAdmin { get; set; }
        public StringFilter PrimaryOrganizationName { get; set; }
    }
}
