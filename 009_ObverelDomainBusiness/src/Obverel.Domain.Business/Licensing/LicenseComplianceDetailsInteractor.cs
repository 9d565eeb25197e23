/*
 * Works out licence compliance from the application licence: whether it has expired and by how
 * many agents the defined count exceeds the licensed count. The check runs synchronously and its
 * result is wrapped in a completed task. Any exception makes the installation count as out of
 * compliance.
 */
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Licensing.Models;
using Obverel.Domain.Models;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Licensing;

/// <summary>
/// Compares the application licence with the installation: expired licence, or more active agents than licensed.
/// When the licence cannot be read the installation counts as out of compliance.
/// </summary>
public class LicenseComplianceDetailsInteractor : ILicenseComplianceDetailsInteractor
{
    private readonly IApplicationLicense _applicationLicense;
    private readonly ILogger<LicenseComplianceDetailsInteractor> _logger;

    public LicenseComplianceDetailsInteractor(IApplicationLicense applicationLicense, ILogger<LicenseComplianceDetailsInteractor> logger)
    {
        _applicationLicense = applicationLicense;
        _logger = logger;
    }

    public Task<ServiceLayerResponse<LicenseComplianceDetails>> GetComplianceDetails()
    {
        var response = new ServiceLayerResponse<LicenseComplianceDetails>();

        try
        {
            var isExpired = _applicationLicense.IsLicenseExpired();
            // The difference is clamped at zero. With 12 defined agents against 10 licensed it is
            // 2, while 8 against 10 gives 0 rather than -2.
            var overAgentCountBy = Math.Max(0, _applicationLicense.CurrentDefinedAgentCount - _applicationLicense.AgentsCountParameter);

            response.SetData(new LicenseComplianceDetails
            {
                IsExpired = isExpired,
                OverAgentCountBy = overAgentCountBy,
                IsOutOfCompliance = isExpired || overAgentCountBy > 0
            });
        }
        catch (Exception e)
        {
            _logger.Error("A problem occurred while checking license compliance", e);
            // On failure the result fails closed: IsOutOfCompliance is true, IsExpired and
            // OverAgentCountBy keep their default values, and an Error info tells the caller that
            // the check itself failed.
            response.SetData(new LicenseComplianceDetails { IsOutOfCompliance = true })
                .AddInfo<Error>("A problem occurred while checking license compliance");
        }

        // No awaiting happens in this method; Task.FromResult only satisfies the asynchronous
        // interface.
        return Task.FromResult(response);
    }
}
