/*
 * Plain data holder for a license's compliance state: expiry, agent overage and remaining
 * grace-period time.
 */
namespace Obverel.Domain.Business.Licensing.Models;

public class LicenseComplianceDetails
{
    public bool IsExpired { get; set; }
    public long OverAgentCountBy { get; set; }
    public bool IsOutOfCompliance { get; set; }
    public int HoursLeftInGracePeriod { get; set; }
    public int MinutesLeftInGracePeriod { get; set; }
}
