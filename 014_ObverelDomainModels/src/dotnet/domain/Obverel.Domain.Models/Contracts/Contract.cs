/*
 * Contract for one organization, holding that organization's id and name, an optional begin and
 * end date, purchased hours and modifier details.
 */
namespace Obverel.Domain.Models.Contracts;

public class Contract
{
    public int ContractID { get; set; }
    public int OrganizationID { get; set; }
    public string OrganizationName { get; set; }
    public DateTime? BeginDate { get; set; }
    public DateTime? EndDate { get; set; }
    /// <summary>
    /// HoursPurchased is a non-nullable double, so it reads 0 when it is never set.
    /// </summary>
    public double HoursPurchased { get; set; }
    public string Name { get; set; }
    public string? ModifiedBy { get; set; }
    public string? ModifiedByDisplayName { get; set; }
    public bool ShouldRequireHoursOnNotes { get; set; }
}
