/*
 * Serves paged region searches, checking the SearchRegions claim and the feature state first. It
 * then applies default paging, validates the filter and queries the repository. Any exception is
 * logged and converted through the response's exception handling.
 */
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Regions.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Regions.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Region;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Regions;

public class RegionsInteractor : IRegionsInteractor
{
  private readonly IValidator<RegionFilter> _filterValidator;
  private readonly IRegionsRepository _regionsRepository;
  private readonly IClaimsAuthorizer _claimsAuthorizer;
  private readonly ICachedParametersRepository _cachedParametersRepository;
  private readonly ILogger<RegionsInteractor> _logger;

  public RegionsInteractor(IValidator<RegionFilter> filterValidator, IRegionsRepository regionsRepository, IClaimsAuthorizer claimsAuthorizer, ICachedParametersRepository cachedParametersRepository, ILogger<RegionsInteractor> logger)
  {
    _filterValidator = filterValidator;
    _regionsRepository = regionsRepository;
    _claimsAuthorizer = claimsAuthorizer;
    _cachedParametersRepository = cachedParametersRepository;
    _logger = logger;
  }

  public async Task<PagedServiceLayerResponse<ViewRegion>> Search(RegionFilter filter, IUserIds initiatingUser)
  {
    var response = new PagedServiceLayerResponse<ViewRegion>();

    try
    {
      // Unlike the import paths, authorization is checked here before the feature state.
      if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.SearchRegions, initiatingUser))
      {
        return response.AddInfo<Unauthorized>("You do not have permission to view Regions");
      }

      var state = await _cachedParametersRepository.GetApplicationFeatureState();
      if (!state.IsRegionsEnabled)
      {
        return response.AddInfo<Conflict>("Regions are disabled");
      }

      // Default paging uses the configured list size and is applied before validation, so the
      // validator sees the filled-in paging values.
      filter.SetDefaultPagingIfNeeded(state.ListSize);

      response.AddValidation(_filterValidator, filter);
      // When the filter is invalid, the response returns with its errors and the repository is
      // never queried.
      if (response.HasErrors)
      {
        return response;
      }

      var regionsResponse = await _regionsRepository.Search(filter);

      // The total count from the repository and the filter's paging drive the paging information,
      // while only the returned page of items becomes the data.
      return response.AddPagingInformation(regionsResponse.TotalItems, filter)
                     .SetData(regionsResponse.Items.AsEnumerable());
    }
    catch (Exception e)
    {
      LogAdapter.Error(_logger, e.Message, e);
      return response.HandleException(e);
    }
  }
}
