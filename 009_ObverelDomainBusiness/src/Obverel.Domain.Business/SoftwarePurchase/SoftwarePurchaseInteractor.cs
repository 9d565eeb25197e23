/*
 * Lets an administrator switch a software purchase record between active and inactive, with the
 * result carried in a ServiceLayerResponse. The AdministerSystem claim is checked first. On
 * success the asset software repository writes the flag with the caller's Id, and its boolean
 * result becomes the response data. Failures in the claim check or the write are logged and
 * reported as an Error entry rather than thrown.
 */
using System;
using System.Threading.Tasks;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Common.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.SoftwarePurchase.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.AssetManagement.interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Filters.FieldFilters;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.SoftwarePurchase;

public class SoftwarePurchaseInteractor : ISoftwarePurchaseInteractor, IActiveToggle
{
	private readonly IAssetSoftwareRepository _assetSoftwareRepository;
	private readonly IClaimsAuthorizer _claimsAuthorizer;
	private readonly ILogger<SoftwarePurchaseInteractor> _logger;
	private readonly IApplicationParameterInteractor _applicationParameterInteractor;
	private readonly ICachedParametersRepository _cachedParametersRepository;

	public SoftwarePurchaseInteractor(
		IAssetSoftwareRepository assetSoftwareRepository,
		IClaimsAuthorizer claimsAuthorizer,
		ILogger<SoftwarePurchaseInteractor> logger,
		IApplicationParameterInteractor applicationParameterInteractor,
		ICachedParametersRepository cachedParametersRepository)
	{
		_assetSoftwareRepository = assetSoftwareRepository;
		_claimsAuthorizer = claimsAuthorizer;
		_logger = logger;
		_applicationParameterInteractor = applicationParameterInteractor;
		_cachedParametersRepository = cachedParametersRepository;
	}

	public async Task<ServiceLayerResponse<bool>> SetActiveStatus(
		int id,
		bool isActive,
		IUserIds initiatingUser)
	{
		var response = new ServiceLayerResponse<bool>();

		try
		{
			// The claim check comes first. When it fails, the method returns early with an
			// Unauthorized entry, and no update is attempted.
			if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.AdministerSystem, initiatingUser))
			{
				return response.AddInfo<Unauthorized>("User is not authorized to update a Software Purchase");
			}

			// The id, the flag and initiatingUser.Id go to the asset software repository. Whatever
			// bool it returns is passed straight to SetData.
			var updated = await _assetSoftwareRepository.SetActiveStatus(
				id,
				isActive,
				initiatingUser.Id);

			return response.AddInfo<Success>("Software Purchase updated successfully").SetData(updated);
		}
		catch (Exception ex)
		{
			// Both the claim check and the repository call are inside the try, so an exception
			// from either is logged here. The method then returns the response with an Error
			// entry.
			_logger.LogError(ex, "A problem occurred while updating the Software Purchase");
			response.AddInfo<Error>("A problem occurred while updating the Software Purchase");
		}

		return response;
	}
}
