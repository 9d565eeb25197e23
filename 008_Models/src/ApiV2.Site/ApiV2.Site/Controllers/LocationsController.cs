/*
 * Exposes HTTP actions to list, search, create, update and delete locations, passing each request
 * to a location interactor and wrapping each result in an API response. Get, Search, Create and
 * Update follow the same path: build user ids from the current user's id, map the incoming DTO to
 * a domain model with AutoMapper, await the interactor, map the returned data to LocationDTO, then
 * give data and information to the response builder. Delete skips the mapping and user-id steps
 * and calls a separate delete interactor. The controller keeps no per-request state in fields; it
 * only holds injected services.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using AutoMapper;
using Obverel.ApiV2.Core.Authentication;
using Obverel.ApiV2.Site.Extensions.Attributes;
using Obverel.ApiV2.Site.Models;
using Obverel.ApiV2.Site.Models.DTO.Locations;
using Obverel.ApiV2.Site.Models.Interfaces;
using Obverel.Domain.Business.Locations.Interfaces;
using Obverel.Domain.Business.Users.Factories.Interfaces;
using Obverel.Domain.Models.Location;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Controllers;

/// <summary>
/// The route template drops the "Controller" suffix, so these actions sit under /Locations, and
/// ApiController makes invalid bound input return a 400 before any action body runs.
/// </summary>
[SwaggerTag]
[ApiController]
[Route("[controller]")]
public class LocationsController : Controller
{
    /// <summary>
    /// Deletion goes through its own interactor, while search, create and update all share
    /// _locationInteractor.
    /// </summary>
    private readonly IDeleteLocationsInteractor _deleteLocationsInteractor;
    private readonly IMapper _mapper;
    private readonly ILocationsInteractor _locationInteractor;
    private readonly IApiResponseBuilder _responseBuilder;
    private readonly IUserIdsFactory _userIdsFactory;

    /// <summary>
    /// Every dependency arrives through dependency injection, and the constructor only stores it.
    /// </summary>
    public LocationsController(IMapper mapper, IDeleteLocationsInteractor deleteLocationsInteractor,
        ILocationsInteractor locationInteractor, IApiResponseBuilder responseBuilder, IUserIdsFactory userIdsFactory)
    {
        _mapper = mapper;
        _deleteLocationsInteractor = deleteLocationsInteractor;
        _locationInteractor = locationInteractor;
        _responseBuilder = responseBuilder;
        _userIdsFactory = userIdsFactory;
    }

    /// <summary>
    ///     Get locations
    /// </summary>
    /// <remarks>
    ///     Retrieve a paged list of locations.
    /// </remarks>
    [HttpGet]
    [SwaggerOperation(Summary = "Get all locations", OperationId = "GetLocations")]
    [SwaggerResponse(200, "Successfully retrieved locations.", typeof(PagedLocationResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerUnauthenticated]
    public async Task<IActionResult> Get([FromQuery] [SwaggerParameter("Specify paging and sorting behavior.")] LocationPageAndSortDTO locationFilter)
    {
        // User ids are rebuilt on each request from the authenticated principal, so results depend
        // on who is calling.
        var userIds = _userIdsFactory.Create(User.GetCurrentUserId());

        // The query-string DTO is mapped to the same LocationFilter type that Search uses, so GET
        // and POST Search reach the same interactor method; GET only carries paging and sorting.
        var filter = _mapper.Map<LocationFilter>(locationFilter);

        // The interactor returns data, information and paging details together, and each is passed
        // to the builder separately below.
        var serviceLayerResponse = await _locationInteractor.Search(filter, userIds);

        var data = _mapper.Map<IEnumerable<LocationDTO>>(serviceLayerResponse.Data);

        // BuildPagedResult is used here because pagination data was added; the single-item actions
        // call BuildResult.
        return _responseBuilder.ForRead<IEnumerable<LocationDTO>>()
            .AddData(data)
            .AddInformation(serviceLayerResponse.Information)
            .AddPaginationData(serviceLayerResponse.PagingInformation)
            .BuildPagedResult();
    }

    /// <summary>
    ///     Delete a location
    /// </summary>
    /// <remarks>
    ///     Deletes a specific location
    /// </remarks>
    [HttpDelete("{iid}")]
    [BlockWhenNotInDevelopment]
    [SwaggerOperation(Summary = "Delete a location", OperationId = "DeleteLocation")]
    [SwaggerResponse(200, "Delete was successful", typeof(DeleteLocationsResponse))]
    [SwaggerUnauthorized]
    [SwaggerUnauthenticated]
    [SwaggerValidationError]
    [SwaggerNotFound]
    public async Task<IActionResult> Delete([FromRoute] int iid)
    {
        // Unlike the other actions, the raw current user id is passed here rather than ids built
        // by the factory.
        var serviceLayerResponse = await _deleteLocationsInteractor.Delete(iid, User.GetCurrentUserId());
        // The response echoes the requested iid as its data instead of returning the deleted
        // location, so a call for iid 7 returns 7.
        return _responseBuilder.ForDelete<int>()
            .AddData(iid)
            .AddInformation(serviceLayerResponse.Information)
            .BuildResult();
    }

    /// <summary>
    ///     Search for locations
    /// </summary>
    /// <remarks>
    ///     Retrieve a paged list of locations using a location filter as the search criteria.
    /// </remarks>
    [HttpPost("Search")]
    [SwaggerOperation(Summary = "Search For locations using a LocationFilter", OperationId = "SearchForLocations")]
    [SwaggerResponse(200, "Successfully retrieved locations.", typeof(PagedLocationResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerUnauthenticated]
    public async Task<IActionResult> Search([FromBody] [SwaggerRequestBody(Required = true, Description = "Specify filtering, paging, and sorting behavior.")] LocationFilterDTO filter)
    {
        var userIds = _userIdsFactory.Create(User.GetCurrentUserId());

        // The body DTO can carry filtering as well as paging and sorting, which is how this action
        // differs from Get.
        var locationFilter = _mapper.Map<LocationFilter>(filter);

        var serviceLayerResponse = await _locationInteractor.Search(locationFilter, userIds);

        var data = _mapper.Map<IEnumerable<LocationDTO>>(serviceLayerResponse.Data);

        return _responseBuilder.ForRead<IEnumerable<LocationDTO>>()
            .AddData(data)
            .AddInformation(serviceLayerResponse.Information)
            .AddPaginationData(serviceLayerResponse.PagingInformation)
            .BuildPagedResult();
    }

    /// <summary>
    ///     Create a location
    /// </summary>
    /// <remarks>
    ///     Create a new location with the input provided
    /// </remarks>
    [HttpPost]
    [BlockWhenNotInDevelopment]
    [SwaggerOperation(Summary = "Create a location", OperationId = "CreateLocation")]
    [SwaggerResponse(201, "Successfully created a location.", typeof(CreateLocationResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerUnauthenticated]
    public async Task<IActionResult> Create([FromBody] [SwaggerRequestBody(Required = true, Description = "Define the location to create.")] CreateLocationDTO createLocationDTO)
    {
        var userIds = _userIdsFactory.Create(User.GetCurrentUserId());

        // The DTO is mapped to a CreateLocation domain model before the interactor sees it, so new
        // DTO fields need a matching mapping.
        var locationModel = _mapper.Map<CreateLocation>(createLocationDTO);
        var serviceLayerResponse = await _locationInteractor.Create(locationModel, userIds);
        // The returned data is the interactor's created location mapped back to LocationDTO, not
        // the request body.
        return _responseBuilder.ForCreate<LocationDTO>()
            .AddData(_mapper.Map<LocationDTO>(serviceLayerResponse.Data))
            .AddInformation(serviceLayerResponse.Information)
            .BuildResult();
    }

    /// <summary>
    ///     Update a location
    /// </summary>
    /// <remarks>
    ///     Update an existing location.
    /// </remarks>
    [HttpPut("{iid}")]
    [BlockWhenNotInDevelopment]
    [SwaggerOperation(Summary = "Update a location", OperationId = "UpdateLocation")]
    [SwaggerResponse(201, "Successfully updated a location.", typeof(UpdateLocationResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerNotFound]
    [SwaggerUnauthenticated]
    public async Task<IActionResult> Update([FromRoute] [SwaggerParameter("IID of the location to update.", Required = true)] int iid, [FromBody] [SwaggerRequestBody(Required = true, Description = "Define the desired state of the location.")] UpdateLocationDTO updateLocationDTO)
    {
        var userIds = _userIdsFactory.Create(User.GetCurrentUserId());

        var updateLocation = _mapper.Map<UpdateLocation>(updateLocationDTO);
        // Iid is set after mapping, so the route value overwrites whatever the mapping put in Iid
        // and decides which location is updated.
        updateLocation.Iid = iid;

        var serviceLayerResponse = await _locationInteractor.Update(updateLocation, userIds);

        // The response carries the updated location as the interactor returned it, mapped to
        // LocationDTO.
        return _responseBuilder.ForUpdate<LocationDTO>()
            .AddData(_mapper.Map<LocationDTO>(serviceLayerResponse.Data))
            .AddInformation(serviceLayerResponse.Information)
            .BuildResult();
    }
}
