/*
 * Declares license renewal both on a user's request and as a scheduled run with no user, plus
 * toggles for automatic license updates and new-release checks.
 */
using Obverel.Domain.Business.Licensing.Models;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;

namespace Obverel.Domain.Business.Licensing.Interfaces;

public interface ILicenseRenewalInteractor
{
    Task<ServiceLayerResponse<LicenseComplianceDetails>> Renew(IUserIds initiatingUser, CancellationToken cancellationToken);
    Task<ServiceLayerResponse> ScheduledRenew(CancellationToken cancellationToken);
    Task<ServiceLayerResponse> SetAutomaticLicenseUpdate(IUserIds initiatingUser, bool isEnabled);
    Task<ServiceLayerResponse> SetUseCheckForNewReleases(IUserIds initiatingUser, bool isEnabled);
}
