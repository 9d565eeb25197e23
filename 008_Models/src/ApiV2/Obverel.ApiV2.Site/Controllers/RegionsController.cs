/*
 * Offers a single read action for regions: a POST search. It maps a RegionFilterDTO body to a
 * domain RegionFilter and runs that filter through the regions interactor with the caller's user
 * ids. The results are mapped to RegionDTO and returned as a paged response carrying the
 * interactor's information and paging data.
 */
using AutoMapper;
using Obverel.ApiV2.Core.Authentication;
using Obverel.ApiV2.Site.Extensions.Attributes;
using Obverel.ApiV2.Site.Models;
using Obverel.ApiV2.Site.Models.DTO.Locations.Regions;
using Obverel.ApiV2.Site.Models.Interfaces;
using Obverel.Domain.Business.Regions.Interfaces;
using Obverel.Domain.Business.Users.Factories.Interfaces;
using Obverel.Domain.Models.Region;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Controllers
{
  /// <summary>
  /// The controller for returning and manipulating regions.
  /// </summary>
  [SwaggerTag(null)]
  [ApiController]
  [Route("[controller]")]
  public class RegionsController : Controller
  {
    private readonly IMapper _mapper;
    /// <summary>
    /// Holds the regions interactor; Search is the only member this controller calls on it.
    /// </summary>
    private readonly IRegionsInteractor _regionsRetriever;
    private readonly IApiResponseBuilder _responseBuilder;
    private readonly IUserIdsFactory _userIdsFactory;

    public RegionsController(IMapper mapper, IRegionsInteractor regionsRetriever, IApiResponseBuilder responseBuilder, IUserIdsFactory userIdsFactory)
    {
      _mapper = mapper;
      _regionsRetriever = regionsRetriever;
      _responseBuilder = responseBuilder;
      _userIdsFactory = userIdsFactory;
    }

    /// <summary>
    /// Search for regions using a RegionFilter.
    /// </summary>
    /// <param name="filter">Specify filtering, paging, and sorting behavior.</param>
    /// <returns></returns>
    [HttpPost("Search")]
    [SwaggerOperation(Summary = "Search for regions using a RegionFilter", OperationId = "SearchForRegions")]
    [SwaggerResponse(StatusCodes.Status200OK, "Successfully retrieved regions.", typeof(PagedRegionResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerUnauthenticated]
    public async Task<IActionResult> Search([FromBody][SwaggerRequestBody("Specify filtering, paging, and sorting behavior.", Required = true)] RegionFilterDTO filter)
    {
      // User ids are created before the search because the interactor's Search takes them next to
      // the mapped filter.
      var currentUserIds = _userIdsFactory.Create(User.GetCurrentUserId());
      var convertedRootFilter = _mapper.Map<RegionFilter>(filter);
      var searchResult = await _regionsRetriever.Search(convertedRootFilter, currentUserIds);
      var dtoData = _mapper.Map<IEnumerable<RegionDTO>>(searchResult.Data);
      // Paging information from the search result is attached before BuildPagedResult, giving the
      // same reply shape as the other list endpoints.
      return _responseBuilder
        .ForRead<IEnumerable<RegionDTO>>()
        .AddData(dtoData)
        .AddInformation(searchResult.Information)
        .AddPaginationData(searchResult.PagingInformation)
        .BuildPagedResult();
    }
  }
}
