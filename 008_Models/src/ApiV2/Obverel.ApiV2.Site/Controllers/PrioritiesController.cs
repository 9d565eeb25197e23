/*
 * Serves priorities over HTTP: a paged list, a lookup by IID, a filtered search, create, update
 * and delete. Every action follows the same path. It builds a user-ids object from the
 * authenticated caller's id through the factory, converts the incoming DTO or route value to a
 * domain model or filter, and hands both to the priority interactor. The returned domain data is
 * mapped back to PriorityDTO and passed, with the interactor's information, into the fluent
 * response builder. The list and search actions also attach paging information and build a paged
 * result, while the single-item actions build a plain result.
 */
using AutoMapper;
using Obverel.ApiV2.Core.Authentication;
using Obverel.ApiV2.Site.Extensions.Attributes;
using Obverel.ApiV2.Site.Models;
using Obverel.ApiV2.Site.Models.DTO.Priorities;
using Obverel.ApiV2.Site.Models.Interfaces;
using Obverel.Domain.Business.Priorities.Interfaces;
using Obverel.Domain.Business.Users.Factories.Interfaces;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Priorities;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Controllers
{
  /// <summary>
  /// The controller for returning and manipulating priorities.
  /// </summary>
  [SwaggerTag(null)]
  [ApiController]
  [Route("[controller]")]
  public class PrioritiesController : Controller
  {
    /// <summary>
    /// These collaborators are set once in the constructor and never reassigned. The mapper
    /// converts between API DTOs and domain models, the interactor receives every domain call, the
    /// response builder shapes every reply, and the factory turns the caller's id into the user-ids
    /// object that each interactor call requires.
    /// </summary>
    private readonly IMapper _mapper;
    private readonly IPriorityInteractor _priorityInteractor;
    private readonly IApiResponseBuilder _responseBuilder;
    private readonly IUserIdsFactory _userIdsFactory;

    public PrioritiesController(IMapper mapper, IPriorityInteractor priorityInteractor, IApiResponseBuilder responseBuilder, IUserIdsFactory userIdsFactory)
    {
      _mapper = mapper;
      _priorityInteractor = priorityInteractor;
      _responseBuilder = responseBuilder;
      _userIdsFactory = userIdsFactory;
    }

    /// <summary>
    /// Get all priorities.
    /// </summary>
    /// <param name="priorityFilter">Specify paging and sorting behavior.</param>
    /// <returns></returns>
    [HttpGet]
    [SwaggerOperation(Summary = "Get all priorities", OperationId = "GetPriorities")]
    [SwaggerResponse(StatusCodes.Status200OK, "Successfully retrieved priorities.", typeof(PagedPriorityResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerUnauthenticated]
    public async Task<IActionResult> Get([FromQuery][SwaggerParameter("Specify paging and sorting behavior.")] PriorityPageAndSortDTO priorityFilter)
    {
      // User ids are built first because every interactor method takes them alongside the request
      // model; they come from the controller's User principal through the GetCurrentUserId
      // extension.
      var currentUserIds = _userIdsFactory.Create(User.GetCurrentUserId());
      // The query-string DTO maps to the same PriorityRootFilter type that Search builds from a
      // request body, so both actions reach the interactor through one Search method.
      var convertedRootFilter = _mapper.Map<PriorityRootFilter>(priorityFilter);
      var searchResult = await _priorityInteractor.Search(convertedRootFilter, currentUserIds);
      var dtoData = _mapper.Map<IEnumerable<PriorityDTO>>(searchResult.Data);
      // Paging details from the interactor's result reach the client only through
      // AddPaginationData, which must run before BuildPagedResult.
      return _responseBuilder
        .ForRead<IEnumerable<PriorityDTO>>()
        .AddData(dtoData)
        .AddInformation(searchResult.Information)
        .AddPaginationData(searchResult.PagingInformation)
        .BuildPagedResult();
    }

    /// <summary>
    /// Get a priority by IID.
    /// </summary>
    /// <param name="iid">IID of the priority to retrieve.</param>
    /// <returns></returns>
    [HttpGet("{iid}")]
    [SwaggerOperation(Summary = "Get a priority by IID", OperationId = "GetPriority")]
    [SwaggerResponse(StatusCodes.Status200OK, "Successfully retrieved the priority.", typeof(SinglePriorityResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerNotFound]
    [SwaggerUnauthenticated]
    public async Task<IActionResult> GetByIid([FromRoute][SwaggerParameter("IID of the priority to retrieve.")] int iid)
    {
      var currentUserIds = _userIdsFactory.Create(User.GetCurrentUserId());
      // Instead of a dedicated lookup, the action builds a one-value ExactlyEqualTo filter on Id,
      // nested inside the root filter, and runs it through the same Search. For iid 42 this
      // matches only priorities whose Id equals 42, and PageNumber = 1 requests the first page.
      var filter = new PriorityRootFilter()
      {
        Filter = new PriorityFilter()
        {
          Id = new IntFilter()
          {
            Type = IntMatchType.ExactlyEqualTo,
            Values = [iid]
          }
        },
        PageNumber = 1
      };
      // The filter is already the domain type, so no mapping step is needed here. The variable
      // keeps the interactor call in the same form as in the other actions.
      var convertedRootFilter = filter;
      var searchResult = await _priorityInteractor.Search(convertedRootFilter, currentUserIds);
      // When the extension reports the search data as null or empty, dtoData stays null and the
      // mapper is not called. Otherwise only the first result is mapped, and any further matches
      // are dropped.
      var dtoData = searchResult.Data.IsNullOrEmpty() ? null : _mapper.Map<PriorityDTO>(searchResult.Data.FirstOrDefault());
      // A single-item read uses BuildResult, so no pagination data is attached even though the
      // lookup ran through Search.
      return _responseBuilder
        .ForRead<PriorityDTO>()
        .AddData(dtoData)
        .AddInformation(searchResult.Information)
        .BuildResult();
    }

    /// <summary>
    /// Search for priorities using a PriorityFilter.
    /// </summary>
    /// <param name="priorityFilter">Specify filtering, paging, and sorting behavior.</param>
    /// <returns></returns>
    [HttpPost("Search")]
    [SwaggerOperation(Summary = "Search for priorities using a PriorityFilter", OperationId = "SearchForPriorities")]
    [SwaggerResponse(StatusCodes.Status200OK, "Successfully retrieved priorities.", typeof(PagedPriorityResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerUnauthenticated]
    public async Task<IActionResult> Search([FromBody][SwaggerRequestBody("Specify filtering, paging, and sorting behavior.", Required = true)] PriorityFilterDTO priorityFilter)
    {
      var currentUserIds = _userIdsFactory.Create(User.GetCurrentUserId());
      var convertedRootFilter = _mapper.Map<PriorityRootFilter>(priorityFilter);
      var searchResult = await _priorityInteractor.Search(convertedRootFilter, currentUserIds);
      var dtoData = _mapper.Map<IEnumerable<PriorityDTO>>(searchResult.Data);
      return _responseBuilder
        .ForRead<IEnumerable<PriorityDTO>>()
        .AddData(dtoData)
        .AddInformation(searchResult.Information)
        .AddPaginationData(searchResult.PagingInformation)
        .BuildPagedResult();
    }

    /// <summary>
    /// Create a priority.
    /// </summary>
    /// <param name="createPriorityDTO">Define the priority to create.</param>
    /// <returns></returns>
    [HttpPost]
    [SwaggerOperation(Summary = "Create a priority", OperationId = "CreatePriority")]
    [SwaggerResponse(StatusCodes.Status201Created, "Successfully created a priority.", typeof(CreatePriorityResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerUnauthenticated]
    public async Task<IActionResult> Create([FromBody][SwaggerRequestBody("Define the priority to create.", Required = true)] CreatePriorityDTO createPriorityDTO)
    {
      var currentUserIds = _userIdsFactory.Create(User.GetCurrentUserId());
      // The mapped CreatePriority goes to the interactor with the user ids. The Data in the
      // interactor's result is then mapped back to PriorityDTO for the reply.
      var convertedModel = _mapper.Map<CreatePriority>(createPriorityDTO);
      var serviceResult = await _priorityInteractor.Create(convertedModel, currentUserIds);
      return _responseBuilder
        .ForCreate<PriorityDTO>()
        .AddData(_mapper.Map<PriorityDTO>(serviceResult.Data))
        .AddInformation(serviceResult.Information)
        .BuildResult();
    }

    /// <summary>
    /// Update a priority.
    /// </summary>
    /// <param name="updatePriorityDTO">Define the desired state of the priority.</param>
    /// <param name="iid">IID of the priority to update.</param>
    /// <returns></returns>
    [HttpPut("{iid}")]
    [SwaggerOperation(Summary = "Update a priority", OperationId = "UpdatePriority")]
    [SwaggerResponse(StatusCodes.Status201Created, "Successfully updated a priority.", typeof(UpdatePriorityResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerNotFound]
    [SwaggerUnauthenticated]
    public async Task<IActionResult> Update([FromRoute][SwaggerParameter("IID of the priority to update.", Required = true)] int iid,
                                             [FromBody][SwaggerRequestBody("Define the desired state of the priority.", Required = true)] UpdatePriorityDTO updatePriorityDTO)
    {
      var currentUserIds = _userIdsFactory.Create(User.GetCurrentUserId());
      var convertedModel = _mapper.Map<UpdatePriority>(updatePriorityDTO);

      // The route IID overwrites whatever Id the mapping produced, so the URL alone decides which
      // priority is updated. For PUT /Priorities/7, the interactor always sees Id 7.
      convertedModel.Id = iid;
      var serviceResult = await _priorityInteractor.Update(convertedModel, currentUserIds);
      return _responseBuilder
        .ForUpdate<PriorityDTO>()
        .AddData(_mapper.Map<PriorityDTO>(serviceResult.Data))
        .AddInformation(serviceResult.Information)
        .BuildResult();
    }

    /// <summary>
    /// Delete a priority. Added to swagger with BlockWhenNotInDevelopment attribute added to disable Swagger and API calls when outside of development for this endpoint.
    /// </summary>
    /// <param name="iid">The IID of the priority to delete.</param>
    /// <returns></returns>
    [HttpDelete("{iid}")]
    [BlockWhenNotInDevelopment]
    [SwaggerOperation(Summary = "Delete a priority", OperationId = "DeletePriority")]
    [SwaggerResponse(StatusCodes.Status200OK, "Delete was successful.", typeof(DeletePriorityResponse))]
    [SwaggerUnauthorized]
    [SwaggerUnauthenticated]
    [SwaggerValidationError]
    [SwaggerNotFound]
    public async Task<IActionResult> Delete([FromRoute] int iid)
    {
      var currentUserIds = _userIdsFactory.Create(User.GetCurrentUserId());
      // Only the route IID and the user ids go to the interactor; no request body is read.
      var serviceResult = await _priorityInteractor.Delete(iid, currentUserIds);
      // The reply's data is the requested iid itself, not anything taken from serviceResult,
      // although the result's Information is still added.
      return _responseBuilder
        .ForDelete<int>()
        .AddData(iid)
        .AddInformation(serviceResult.Information)
        .BuildResult();
    }
  }
}
