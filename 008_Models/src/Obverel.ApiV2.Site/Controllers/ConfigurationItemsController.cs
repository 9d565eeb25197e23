/*
 * Exposes HTTP endpoints to list, fetch one, search, create, update and delete configuration
 * items. Request DTOs are turned into domain filters or commands with AutoMapper and passed, with
 * the caller's user IDs, to a configuration item interactor. The returned view models are mapped
 * back to DTOs. Every action builds the user IDs from the authenticated principal, calls the
 * interactor, then hands the data and the interactor's Information to the response builder.
 * Listing and search also add paging information and build a paged result, while the other actions
 * build a single result.
 */
using AutoMapper;
using Obverel.ApiV2.Core.Authentication;
using Obverel.ApiV2.Site.Extensions.Attributes;
using Obverel.ApiV2.Site.Models;
using Obverel.ApiV2.Site.Models.DTO.ConfigurationItems;
using Obverel.ApiV2.Site.Models.Interfaces;
using Obverel.Domain.Business.ConfigurationItems.Interfaces;
using Obverel.Domain.Business.Users.Factories.Interfaces;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.Models;
using Obverel.Domain.Models.ConfigurationItems;
using Obverel.Domain.Models.Filters.FieldFilters;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Controllers;

/// <summary>
/// Represents configuration items, a configurable unit of software or hardware used for inventory management.
/// </summary>
[ApiController]
[Route("[controller]")]
[SwaggerTag]
public class ConfigurationItemsController : Controller
{
    /// <summary>
    /// Injected collaborators kept for the controller's lifetime. The mapper converts between API
    /// DTOs and domain models, the interactor performs each operation, the response builder shapes
    /// every reply, and the factory turns the current user ID into the user IDs that accompany each
    /// interactor call.
    /// </summary>
    private readonly IMapper _mapper;
    private readonly IConfigurationItemInteractor _configurationItemInteractor;
    private readonly IApiResponseBuilder _responseBuilder;
    private readonly IUserIdsFactory _userIdsFactory;


    /// <summary>
    /// Constructor for dependency injection.
    /// </summary>
    public ConfigurationItemsController(
        IMapper mapper,
        IConfigurationItemInteractor configurationItemInteractor,
        IApiResponseBuilder responseBuilder,
        IUserIdsFactory userIdsFactory)
    {
        _mapper = mapper;
        _configurationItemInteractor = configurationItemInteractor;
        _responseBuilder = responseBuilder;
        _userIdsFactory = userIdsFactory;
    }



    /// <summary>
    /// Gets all configuration items.
    /// </summary>
    /// <returns>A paginated list of configuration items.</returns>
    [HttpGet]
    [SwaggerOperation(OperationId = "GetConfigurationItems", Summary = "Get all configuration items")]
    [SwaggerResponse(200, "Successfully retrieved configuration items.", type: typeof(PagedConfigurationItemResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerUnauthenticated]
    public async Task<IActionResult> Get([FromQuery, SwaggerParameter("Specify paging and sorting behavior.")] ConfigurationItemPageAndSortDTO configurationItemFilter)
    {
        // User IDs are derived from the authenticated principal's current user ID, and the
        // interactor receives them with the filter.
        var userIds = _userIdsFactory.Create(this.User.GetCurrentUserId());

        // Query-string paging and sorting values are converted to the same root filter type that
        // Search sends, so both endpoints reach the interactor through one Search call.
        ConfigurationItemRootFilter configurationItemRootFilter = _mapper.Map<ConfigurationItemRootFilter>(configurationItemFilter);

        // The response carries Data, Information and PagingInformation, and each of the three is
        // forwarded below.
        PagedServiceLayerResponse<ViewConfigurationItem> configurationItemsResponse = await _configurationItemInteractor.Search(configurationItemRootFilter, userIds);

        IEnumerable<ConfigurationItemDTO> dto = _mapper.Map<IEnumerable<ConfigurationItemDTO>>(configurationItemsResponse.Data);
        // Information is passed through unchanged. Paging information is added only here and in
        // Search, because only these two actions build a paged result.
        return _responseBuilder
            .ForRead<IEnumerable<ConfigurationItemDTO>>()
            .AddData(dto)
            .AddInformation(configurationItemsResponse.Information)
            .AddPaginationData(configurationItemsResponse.PagingInformation)
            .BuildPagedResult();
    }



    /// <summary>
    /// Gets a configuration item by IID.
    /// </summary>
    /// <param name="iid">IID of the configuration item to retrieve.</param>
    /// <returns>The configuration item with the specified IID.</returns>
    [HttpGet("{iid}")]
    [SwaggerOperation(OperationId = "GetConfigurationItem", Summary = "Get a configuration item by IID")]
    [SwaggerResponse(200, "Successfully retrieved the configuration item.", type: typeof(SingleConfigurationItemResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerNotFound]
    [SwaggerUnauthenticated]
    public async Task<IActionResult> GetByIid([FromRoute, SwaggerParameter("IID of the configuration item to retrieve.")] int iid)
    {
        // Single lookups do not call a separate fetch method; they go through the same interactor
        // Search as listing.
        var userIds = _userIdsFactory.Create(this.User.GetCurrentUserId());

        // The filter matches Id exactly against one value on page 1, so iid 42 gives Values [42].
        // No page size is set here, so whatever default the filter carries applies.
        ConfigurationItemRootFilter configurationItemFilter = new ConfigurationItemRootFilter
        {
            Filter = new ConfigurationItemFilter
            {
                Id = new IntFilter
                {
                    Type = IntMatchType.EqualTo,
                    Values = new List<int>() { iid }
                }
            },
            PageNumber = 1
        };

        // The result is still a paged response even though at most one item is wanted.
        PagedServiceLayerResponse<ViewConfigurationItem> itemResponse = await _configurationItemInteractor.Search(configurationItemFilter, userIds);
        // A null or empty result leaves the DTO null instead of mapping anything. Otherwise only
        // the first match is mapped, so the reply holds at most one item.
        ConfigurationItemDTO dto = itemResponse.Data.IsNullOrEmpty() ? null : _mapper.Map<ConfigurationItemDTO>(itemResponse.Data.FirstOrDefault());
        // This is built as a single result, not a paged one, so the search's PagingInformation is
        // dropped.
        return _responseBuilder
            .ForRead<ConfigurationItemDTO>()
            .AddData(dto)
            .AddInformation(itemResponse.Information)
            .BuildResult();
    }



    /// <summary>
    /// Searches for configuration items using a ConfigurationItemFilter.
    /// </summary>
    /// <param name="configurationItemFilter">The filtering, sorting, and paging information to use.</param>
    /// <returns>A list of pages containing configuration items.</returns>
    [HttpPost("Search")]
    [SwaggerOperation(OperationId = "SearchForConfigurationItems", Summary = "Search for configuration items using a ConfigurationItemFilter")]
    [SwaggerResponse(200, "Successfully retrieved configuration items.", type: typeof(PagedConfigurationItemResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerUnauthenticated]
    public async Task<IActionResult> Search([FromBody, SwaggerRequestBody("Specify filtering, paging, and sorting behavior.", Required = true)] ConfigurationItemFilterDTO configurationItemFilter)
    {
        var userIds = _userIdsFactory.Create(this.User.GetCurrentUserId());

        // The body DTO adds filtering to paging and sorting, and it is mapped to the same root
        // filter that Get uses.
        ConfigurationItemRootFilter configurationItemRootFilter = _mapper.Map<ConfigurationItemRootFilter>(configurationItemFilter);

        PagedServiceLayerResponse<ViewConfigurationItem> configurationItemsResponse = await _configurationItemInteractor.Search(configurationItemRootFilter, userIds);

        // Only Data is mapped to DTOs; Information and paging information go to the builder as
        // returned.
        IEnumerable<ConfigurationItemDTO> dto = _mapper.Map<IEnumerable<ConfigurationItemDTO>>(configurationItemsResponse.Data);
        return _responseBuilder
            .ForRead<IEnumerable<ConfigurationItemDTO>>()
            .AddData(dto)
            .AddInformation(configurationItemsResponse.Information)
            .AddPaginationData(configurationItemsResponse.PagingInformation)
            .BuildPagedResult();
    }



    /// <summary>
    /// Creates a configuration item.
    /// </summary>
    /// <param name="createConfigurationItemDTO">The new item to create.</param>
    /// <returns>The newly created configuration item.</returns>
    [HttpPost]
    [SwaggerOperation(OperationId = "CreateConfigurationItem", Summary = "Create a configuration item")]
    [SwaggerResponse(StatusCodes.Status201Created, "Successfully created a configuration item.", type: typeof(CreateConfigurationItemResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerUnauthenticated]
    public async Task<IActionResult> Create([FromBody, SwaggerRequestBody("Define the configuration item to create.", Required = true)] CreateConfigurationItemDTO createConfigurationItemDTO)
    {
        var userIds = _userIdsFactory.Create(this.User.GetCurrentUserId());

        // The incoming DTO is mapped to the domain create command before the interactor sees it.
        CreateConfigurationItem createConfigurationItem = _mapper.Map<CreateConfigurationItem>(createConfigurationItemDTO);

        ServiceLayerResponse<ViewConfigurationItem> createdConfigurationItem = await _configurationItemInteractor.Create(createConfigurationItem, userIds);

        // The created item comes back as a view model and is mapped to the same DTO type that
        // reads return, so create replies carry the same shape as Get.
        return _responseBuilder
            .ForCreate<ConfigurationItemDTO>()
            .AddData(_mapper.Map<ConfigurationItemDTO>(createdConfigurationItem.Data))
            .AddInformation(createdConfigurationItem.Information)
            .BuildResult();
    }



    /// <summary>
    /// Updates a configuration item.
    /// </summary>
    /// <param name="iid">IID of the configuration item to update.</param>
    /// <param name="updateConfigurationItemDTO">The new configuration item properties that will replace the old ones.</param>
    /// <returns>The updated configuration item.</returns>
    [HttpPut("{iid}")]
    [SwaggerOperation(OperationId = "UpdateConfigurationItem", Summary = "Update a configuration item")]
    [SwaggerResponse(StatusCodes.Status201Created, "Successfully updated a configuration item.", type: typeof(UpdateConfigurationItemResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerNotFound]
    [SwaggerUnauthenticated]
    public async Task<IActionResult> Update(
        [FromRoute, SwaggerParameter("IID of the configuration item to update.", Required = true)] int iid,
        [FromBody, SwaggerRequestBody("Define the desired state of the configuration item.", Required = true)] UpdateConfigurationItemDTO updateConfigurationItemDTO)
    {
        var userIds = _userIdsFactory.Create(this.User.GetCurrentUserId());

        // Mapping builds a new update command from the body alone.
        UpdateConfigurationItem updateConfigurationItem = _mapper.Map<UpdateConfigurationItem>(updateConfigurationItemDTO);

        // The route IID is assigned after mapping so that it overrides any Id the mapped body
        // produced. Placing this above the Map call would lose it, because Map creates the object.
        updateConfigurationItem.Id = iid;

        ServiceLayerResponse<ViewConfigurationItem> updatedConfigurationItem = await _configurationItemInteractor.Update(updateConfigurationItem, userIds);

        // The updated view model is mapped to the read DTO shape, as in Create.
        return _responseBuilder
            .ForUpdate<ConfigurationItemDTO>()
            .AddData(_mapper.Map<ConfigurationItemDTO>(updatedConfigurationItem.Data))
            .AddInformation(updatedConfigurationItem.Information)
            .BuildResult();
    }



    /// <summary>
    /// Deletes a configuration item.
    /// </summary>
    /// <param name="iid">The IID of the configuration item to delete.</param>
    [HttpDelete("{iid}")]
    [BlockWhenNotInDevelopment]
    [SwaggerOperation(OperationId = "DeleteConfigurationItem", Summary = "Delete a configuration item")]
    [SwaggerResponse(200, "Delete was successful.", type: typeof(DeleteConfigurationItemResponse))]
    [SwaggerUnauthorized]
    [SwaggerUnauthenticated]
    [SwaggerValidationError]
    [SwaggerNotFound]
    public async Task<IActionResult> Delete([FromRoute] int iid)
    {
        var userIds = _userIdsFactory.Create(this.User.GetCurrentUserId());

        // Only the Information of this non-generic result is used, because the delete returns no
        // item data.
        ServiceLayerResponse result = await _configurationItemInteractor.Delete(iid, userIds);

        // The reply's data is the requested iid echoed back from the route, not a value returned
        // by the interactor.
        return _responseBuilder
            .ForDelete<int>()
            .AddData(iid)
            .AddInformation(result.Information)
            .BuildResult();
    }
}
