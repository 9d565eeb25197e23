/*
 * Changes whether a product or service record is active on behalf of a given user. SetActiveStatus
 * first asks the claims authorizer whether that user holds the update claim for products and
 * services. If so, it passes the id, the new flag and the user's id to the billing repository. The
 * outcome comes back in a ServiceLayerResponse that carries an Unauthorized, Success or Error info
 * instead of an exception.
 */
using Obverel.Domain.Business.Common.Interfaces;
using Obverel.Domain.Business.ProductsAndServices.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Microsoft.Extensions.Logging;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Billing.interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.DataAccess.Repository.Common.Interfaces;

namespace Obverel.Domain.Business.ProductsAndServices
{
  public class ProductsAndServicesInteractor : IProductsAndServicesInteractor, IActiveToggle
  {
    private readonly IBillingRepository _billingRepository;
    private readonly IClaimsAuthorizer _claimsAuthorizer;
    private readonly ILogger<ProductsAndServicesInteractor> _logger;
    private readonly IApplicationParameterInteractor _applicationParameterInteractor;
    private readonly ICachedParametersRepository _cachedParametersRepository;

    public ProductsAndServicesInteractor(
        IClaimsAuthorizer claimsAuthorizer,
        ILogger<ProductsAndServicesInteractor> logger,
        IBillingRepository billingRepository,
        IApplicationParameterInteractor parameterInteractor,
        ICachedParametersRepository cachedParametersRepository)
    {
      _claimsAuthorizer = claimsAuthorizer;
      _logger = logger;
      _billingRepository = billingRepository;
      _applicationParameterInteractor = parameterInteractor;
      _cachedParametersRepository = cachedParametersRepository;
    }

    public async Task<ServiceLayerResponse<bool>> SetActiveStatus(int id, bool isActive, IUserIds initiatingUser)
    {
      var result = new ServiceLayerResponse<bool>();
      try
      {
        var isAuthorized =
            await _claimsAuthorizer.Authorize(AuthorizationClaim.UpdateProductsAndServices,
                initiatingUser);
        // An unauthorized user gets the response back at once, so the repository is never called
        // and no data is set.
        if (!isAuthorized)
        {
          return result.AddInfo<Unauthorized>(
              "User is not authorized to update Products/Services");
        }

        var updateSuccess =
            await _billingRepository.SetActiveStatus(id, isActive, initiatingUser.Id);

        // The repository's boolean becomes Data, and the Success info is added whichever value it
        // holds, so callers read Data to see that result.
        result.AddInfo<Success>("Products/Services updated successfully")
            .SetData(updateSuccess);
      }
      catch (Exception exception)
      {
        // Only the log receives the exception itself, and the caller gets a fixed message. SetData
        // is not reached, so Data stays as the new response held it.
        _logger.LogError(exception, "A problem occurred while updating the Products/Services");
        result.AddInfo<Error>("A problem occurred while updating the Products/Services");
      }

      return result;
    }
  }
}
