using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Models;

namespace Obverel.Domain.Business.Application;

/// <summary>
/// Read-only access to application feature state. A null parameter interactor is rejected at
/// construction.
/// </summary>
public class SettingsInteractor : ISettingsInteractor
{
    private readonly IApplicationParameterInteractor _parameterInteractor;

    public SettingsInteractor(
        IApplicationParameterInteractor parameterInteractor
        )
    {
        _parameterInteractor = parameterInteractor ?? throw new ArgumentNullException(nameof(parameterInteractor));
    }

    /// <summary>
    /// Gets the current application feature state including which features are installed and enabled.
    /// </summary>
    /// <returns>Service layer response containing the application feature state.</returns>
    public async Task<ServiceLayerResponse<ApplicationFeatureState>> GetFeatureState()
    {
        try
        {
            var response = new ServiceLayerResponse<ApplicationFeatureState>();

            var featureState = await _parameterInteractor.GetApplicationFeatureState();

            return response.SetData(featureState);
        }
        catch (Exception ex)
        {
            // Nothing is logged here. The exception is converted into the response by
            // HandleException.
            return new ServiceLayerResponse<ApplicationFeatureState>().HandleException(ex);
        }
    }
}
