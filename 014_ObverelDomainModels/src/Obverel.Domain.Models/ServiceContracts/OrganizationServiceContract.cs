/*
 * Holds one organization's service contract: its name, begin and end dates kept as strings, and
 * hours with used and balance amounts.
 */
namespace Obverel.Domain.Models.Organization.ServiceContracts;

public class OrganizationServiceContract
{
    public int Id { get; set; }
    public int OrganizationId { get; set; }
    public string ContractName { get; set; }
    public string BeginDate { get; set; }
    public string EndDate { get; set; }
    public float Hours { get; set; }
    /// <summary>
    /// HoursUsed is the only nullable hours value.
    /// </summary>
    public float? HoursUsed { get; set; }
    public float HoursBalance { get; set; }
    public bool RequireHours { get; set; }
}
