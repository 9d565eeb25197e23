/*
 * Sets the active flag of one software-license search-result record, for administrators only, and
 * reports the outcome in a ServiceLayerResponse instead of throwing. SetActiveStatus checks the
 * AdministerSystem claim through the claims authorizer. It then passes the id, the flag and the
 * caller's Id to the search-results repository and returns the repository's boolean as the
 * response data. Any exception from either call is logged and becomes an Error entry on the same
 * response.
 */
using System;
using System.Threading.Tasks;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Common.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.SoftwareLicensesSearchResults.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.SoftwareLicensesSearchResults.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Filters.FieldFilters;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.SoftwareLicensesSearchResults;

public class SoftwareLicensesSearchResultsInteractor : ISoftwareLicensesSearchResultsInteractor, IActiveToggle
{
	private readonly ILogger<SoftwareLicensesSearchResultsInteractor> _logger;
	private readonly IApplicationParameterInteractor _parameterInteractor;
	private readonly IClaimsAuthorizer _claimsAuthorizer;
	private readonly ICachedParametersRepository _cachedParametersRepository;
	private readonly ISoftwareLicensesSearchResultsRepository _softwareLicensesSearchResultsRepository;

	public SoftwareLicensesSearchResultsInteractor(
		ILogger<SoftwareLicensesSearchResultsInteractor> logger,
		IApplicationParameterInteractor parameterInteractor,
		IClaimsAuthorizer claimsAuthorizer,
		ICachedParametersRepository cachedParametersRepository,
		ISoftwareLicensesSearchResultsRepository softwareLicensesSearchResultsRepository)
	{
		_logger = logger;
		_parameterInteractor = parameterInteractor;
		_claimsAuthorizer = claimsAuthorizer;
		_cachedParametersRepository = cachedParametersRepository;
		_softwareLicensesSearchResultsRepository = softwareLicensesSearchResultsRepository;
	}

	public async Task<ServiceLayerResponse<bool>> SetActiveStatus(
		int id,
		bool isActive,
		IUserIds initiatingUser)
	{
		var response = new ServiceLayerResponse<bool>();

		try
		{
			// Authorization runs before any write. An unauthorized caller gets an Unauthorized
			// entry with Data left unset, and the repository is never called.
			if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.AdministerSystem, initiatingUser))
			{
				return response.AddInfo<Unauthorized>("User is not authorized to update a Software License");
			}

			// The repository receives the record id, the new flag and the initiating user's Id.
			// The bool it returns is set as Data unchanged, alongside a Success entry.
			var updated = await _softwareLicensesSearchResultsRepository.SetActiveStatus(
				id,
				isActive,
				initiatingUser.Id);

			return response.AddInfo<Success>("Software License updated successfully").SetData(updated);
		}
		catch (Exception ex)
		{
			// The exception is not rethrown. Control falls through to the final return, so the
			// caller gets a response that carries only this Error entry and no data.
			_logger.LogError(ex, "A problem occurred while updating the Software License");
			response.AddInfo<Error>("A problem occurred while updating the Software License");
		}

		return response;
	}
}
