/*
 * Declares storing a new license key together with its authorize details, and two async checks of
 * those details for site ID and agent count.
 */
using Obverel.Domain.Business.Licensing.LicenseServer.Models;

namespace Obverel.Domain.Business.Licensing.Interfaces;

public interface ILicenseKeyUpdateInteractor
{
    void UpdateLicenseKey(string licenseResponse, AuthorizeResponseDetails licenseDetails, string initiatingUserId);
    Task<bool> DoesSiteIdMatchLicenseDetails(AuthorizeResponseDetails licenseDetails);
    Task<bool> DoesLicenseDetailsHaveSufficientAgents(AuthorizeResponseDetails licenseDetails);
}
