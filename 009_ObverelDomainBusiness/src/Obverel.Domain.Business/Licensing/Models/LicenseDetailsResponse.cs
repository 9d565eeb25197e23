/*
 * Flat data carrier describing a license: its model, expiry, agent count, feature switches and
 * site. The expiration date, agent count and site id are kept as strings, so their formatting is
 * set by whoever fills them.
 */
namespace Obverel.Domain.Business.Licensing.Models;

public class LicenseDetailsResponse
{
    public string Version { get; set; }
    public string LicenseModel { get; set; }
    public string ExpirationDate { get; set; }
    public bool IsExpired { get; set; }
    public string AgentCount { get; set; }
    public bool HasBilling { get; set; }
    public bool HasSurvey { get; set; }
    public bool HasIAM { get; set; }
    public bool HasAssetManagement { get; set; }
    public bool IsCloud { get; set; }
    public string SiteId { get; set; }
    public bool CanSubmitAgentRequest { get; set; }
    public bool IsTeamLicense { get; set; }
}
