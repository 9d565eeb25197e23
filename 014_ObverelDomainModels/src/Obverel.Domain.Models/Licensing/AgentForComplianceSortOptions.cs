/*
 * Compliance agent list sortable columns numbered 0 to 5; DisplayName is the default.
 */
namespace Obverel.Domain.Models.Licensing
{
    public enum AgentForComplianceSortOptions
    {
        DisplayName,
        Email,
        LastLoginDate,
        IsSysAdmin,
        PrimaryOrganizationName,
        Id,
    }
}
