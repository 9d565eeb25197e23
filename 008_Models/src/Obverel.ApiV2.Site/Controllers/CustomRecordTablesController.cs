/*
 * Exposes HTTP endpoints to list, fetch one and search custom record tables, and to read their
 * definitions. Request DTOs are converted to a CustomRecordsFilter with AutoMapper and run through
 * the custom record interactor together with the caller's user IDs, and the results are mapped
 * back to DTOs. Each action builds user IDs from the authenticated principal before calling the
 * interactor and passes the interactor's Information into the response builder. List and search
 * produce paged results, while the single lookup and definitions produce single results.
 */
using AutoMapper;
using Obverel.ApiV2.Core.Authentication;
using Obverel.ApiV2.Site.Extensions.Attributes;
using Obverel.ApiV2.Site.Models;
using Obverel.ApiV2.Site.Models.DTO.CustomRecordTables;
using Obverel.ApiV2.Site.Models.Interfaces;
using Obverel.Domain.Business.CustomRecordTables.Interfaces;
using Obverel.Domain.Business.Users.Factories.Interfaces;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.Models;
using Obverel.Domain.Models.CustomRecordTable;
using Obverel.Domain.Models.Filters.FieldFilters;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Controllers;

/// <summary>
/// Represents Custom Record Tables, records which can be defined by the customer to track additional information for issues or people.
/// </summary>
[ApiController]
[Route("[controller]")]
[SwaggerTag]
public class CustomRecordTablesController : Controller
{
    /// <summary>
    /// Injected collaborators used by every action. The mapper converts DTOs and domain models, the
    /// interactor runs searches and definition reads, the builder shapes replies, and the factory
    /// produces the user IDs each interactor call needs.
    /// </summary>
    private readonly IMapper _mapper;
    private readonly ICustomRecordInteractor _customRecordTableInteractor;
    private readonly IApiResponseBuilder _responseBuilder;
    private readonly IUserIdsFactory _userIdsFactory;


    /// <summary>
    /// Constructor for dependency injection.
    /// </summary>
    public CustomRecordTablesController(
        IMapper mapper,
        ICustomRecordInteractor customRecordTableInteractor,
        IApiResponseBuilder responseBuilder,
        IUserIdsFactory userIdsFactory)
    {
        _mapper = mapper;
        _customRecordTableInteractor = customRecordTableInteractor;
        _responseBuilder = responseBuilder;
        _userIdsFactory = userIdsFactory;
    }



    /// <summary>
    /// Gets all custom record tables.
    /// </summary>
    /// <returns>A paginated list of custom record tables.</returns>
    [HttpGet]
    [SwaggerOperation(OperationId = "GetCustomRecordTables", Summary = "Get all custom record tables")]
    [SwaggerResponse(200, "Successfully retrieved custom record tables.", type: typeof(PagedCustomRecordTableResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerUnauthenticated]
    public async Task<IActionResult> Get([FromQuery, SwaggerParameter("Specify paging and sorting behavior.")] CustomRecordsPageAndSortDTO customRecordTableFilter)
    {
        // The current user's ID from the principal is turned into the user IDs passed with the
        // search.
        var userIds = _userIdsFactory.Create(this.User.GetCurrentUserId());

        // The query DTO maps straight to the flat CustomRecordsFilter. Search and GetByIid send
        // this same filter type to the interactor.
        CustomRecordsFilter customRecordTableRootFilter = _mapper.Map<CustomRecordsFilter>(customRecordTableFilter);

        PagedServiceLayerResponse<ExistingCustomRecords> customRecordTablesResponse = await _customRecordTableInteractor.Search(customRecordTableRootFilter, userIds);

        IEnumerable<CustomRecordsDTO> dto = _mapper.Map<IEnumerable<CustomRecordsDTO>>(customRecordTablesResponse.Data);
        return _responseBuilder
            .ForRead<IEnumerable<CustomRecordsDTO>>()
            .AddData(dto)
            .AddInformation(customRecordTablesResponse.Information)
            .AddPaginationData(customRecordTablesResponse.PagingInformation)
            .BuildPagedResult();
    }



    /// <summary>
    /// Gets a custom record table by IID.
    /// </summary>
    /// <param name="iid">IID of the custom record table to retrieve.</param>
    /// <returns>The custom record table with the specified IID.</returns>
    [HttpGet("{iid}")]
    [SwaggerOperation(OperationId = "GetCustomRecordTable", Summary = "Get a custom record table by IID")]
    [SwaggerResponse(200, "Successfully retrieved the custom record table.", type: typeof(SingleCustomRecordTableResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerNotFound]
    [SwaggerUnauthenticated]
    public async Task<IActionResult> GetByIid([FromRoute, SwaggerParameter("IID of the custom record table to retrieve.")] int iid)
    {
        var userIds = _userIdsFactory.Create(this.User.GetCurrentUserId());

        // Id sits directly on this filter, not under a nested Filter object. Matching EqualTo with
        // one value on page 1 narrows the search to that table, so iid 7 gives Values [7].
        CustomRecordsFilter customRecordTablesFilter = new CustomRecordsFilter
        {
            Id = new IntFilter
            {
                Type = IntMatchType.EqualTo,
                Values = new List<int>() { iid }
            },
            PageNumber = 1
        };

        // A lookup by IID reuses the paged Search call rather than a dedicated fetch.
        PagedServiceLayerResponse<ExistingCustomRecords> customRecordsResponse = await _customRecordTableInteractor.Search(customRecordTablesFilter, userIds);
        // No empty check precedes mapping here. The first element, or null when nothing matched,
        // is handed straight to the mapper.
        CustomRecordsDTO dto = _mapper.Map<CustomRecordsDTO>(customRecordsResponse.Data.FirstOrDefault());
        // Built as a single result, so the search's PagingInformation is not included.
        return _responseBuilder
            .ForRead<CustomRecordsDTO>()
            .AddData(dto)
            .AddInformation(customRecordsResponse.Information)
            .BuildResult();
    }



    /// <summary>
    /// Searches for custom record tables using a CustomRecordTableFilter.
    /// </summary>
    /// <param name="customRecordTableFilter">The filtering, sorting, and paging information to use.</param>
    /// <returns>A list of pages containing custom record tables.</returns>
    [HttpPost("Search")]
    [SwaggerOperation(OperationId = "SearchForCustomRecordTables", Summary = "Search for custom record tables using a CustomRecordTableFilter")]
    [SwaggerResponse(200, "Successfully retrieved custom record tables.", type: typeof(PagedCustomRecordTableResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerUnauthenticated]
    public async Task<IActionResult> Search([FromBody, SwaggerRequestBody("Specify filtering, paging, and sorting behavior.", Required = true)] CustomRecordsFilterDTO customRecordTableFilter)
    {
        var userIds = _userIdsFactory.Create(this.User.GetCurrentUserId());

        // The body DTO carries filtering, paging and sorting, and maps to the same filter type as
        // Get.
        CustomRecordsFilter customRecordTablesRootFilter = _mapper.Map<CustomRecordsFilter>(customRecordTableFilter);

        PagedServiceLayerResponse<ExistingCustomRecords> customRecordTablesResponse = await _customRecordTableInteractor.Search(customRecordTablesRootFilter, userIds);

        IEnumerable<CustomRecordsDTO> dto = _mapper.Map<IEnumerable<CustomRecordsDTO>>(customRecordTablesResponse.Data);
        // Data, Information and paging information are forwarded as in Get, giving both endpoints
        // the same paged reply shape.
        return _responseBuilder
            .ForRead<IEnumerable<CustomRecordsDTO>>()
            .AddData(dto)
            .AddInformation(customRecordTablesResponse.Information)
            .AddPaginationData(customRecordTablesResponse.PagingInformation)
            .BuildPagedResult();
    }



    /// <summary>
    /// Gets all custom record table definitions.
    /// </summary>
    /// <returns>A custom record table definitions object containing Status, Level, Type, and Group collections.</returns>
    [HttpGet("Definitions")]
    [SwaggerOperation(OperationId = "GetCustomRecordTableDefinitions", Summary = "Get all custom record table definitions")]
    [SwaggerResponse(200, "Successfully retrieved custom record table definitions.", type: typeof(CustomRecordTableDefinitionsResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerUnauthenticated]
    public async Task<IActionResult> GetDefinitions()
    {
        // Definitions take no filter, so only the user IDs reach the interactor.
        var userIds = _userIdsFactory.Create(this.User.GetCurrentUserId());

        ServiceLayerResponse<CustomRecordsDefinitions> definitionsResponse = await _customRecordTableInteractor.GetCustomRecordTableDefinitions(userIds);

        // The whole definitions object is mapped to one DTO and returned as a single result
        // without paging.
        CustomRecordsDefinitionsDTO dto = _mapper.Map<CustomRecordsDefinitionsDTO>(definitionsResponse.Data);
        return _responseBuilder
            .ForRead<CustomRecordsDefinitionsDTO>()
            .AddData(dto)
            .AddInformation(definitionsResponse.Information)
            .BuildResult();
    }
}
