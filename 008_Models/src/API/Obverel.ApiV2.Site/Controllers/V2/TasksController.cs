/*
 * Exposes read-only task endpoints that turn each HTTP request into a TaskFilter, run it through
 * the task interactor on behalf of the signed-in user, and wrap the results in the shared API
 * response format. All three actions follow the same order of steps. First they build the caller's
 * user ids from the current user's claims, then they build or map a filter, then they search, and
 * last they map the ViewTask results to TaskDTOs. The response builder then adds data, information
 * messages and, for list results, paging data before building the result.
 */
using AutoMapper;
using Obverel.ApiV2.Core.Authentication;
using Obverel.ApiV2.Site.Extensions.Attributes;
using Obverel.ApiV2.Site.Models;
using Obverel.ApiV2.Site.Models.DTO.Tasks;
using Obverel.ApiV2.Site.Models.Interfaces;
using Obverel.Domain.Business.Tasks.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Business.Users.Factories.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Controllers
{
    /// <summary>
    /// The [controller] route token places these actions under "Tasks", and ApiController makes
    /// invalid bound input return HTTP 400 before an action body runs.
    /// </summary>
    [SwaggerTag]
    [ApiController]
    [Route("[controller]")]
    public class TasksController : Controller
    {
        /// <summary>
        /// All four collaborators are injected once and shared by every action.
        /// </summary>
        private readonly IMapper _mapper;
        private readonly ITaskInteractor _taskInteractor;
        private readonly IApiResponseBuilder _responseBuilder;
        private readonly IUserIdsFactory _userIdsFactory;

        public TasksController(IMapper mapper, ITaskInteractor taskInteractor, IApiResponseBuilder responseBuilder, IUserIdsFactory userIdsFactory)
        {
            _mapper = mapper;
            _taskInteractor = taskInteractor;
            _responseBuilder = responseBuilder;
            _userIdsFactory = userIdsFactory;
        }

        /// <summary>
        /// Query-string paging and sorting are mapped to the same TaskFilter type that the Search
        /// endpoint uses, so both reach the interactor through one call.
        /// </summary>
        [HttpGet]
        [SwaggerOperation(Summary = "Get all tasks", OperationId = "GetTasks")]
        [SwaggerResponse(200, "Successfully retrieved tasks.", typeof(PagedTaskResponse))]
        [SwaggerUnauthorized]
        [SwaggerValidationError]
        [SwaggerUnauthenticated]
        public async Task<IActionResult> Get([FromQuery, SwaggerParameter("Specify paging and sorting behavior.")] TaskPageAndSortDTO taskFilter)
        {
            // The caller's ids are built from their claims and passed with the filter on every
            // search.
            IUserIds requestingUserIds = _userIdsFactory.Create(User.GetCurrentUserId());

            TaskFilter filter = _mapper.Map<TaskFilter>(taskFilter);

            PagedServiceLayerResponse<ViewTask> response = await _taskInteractor.Search(filter, requestingUserIds);

            IEnumerable<TaskDTO> responseData = _mapper.Map<IEnumerable<TaskDTO>>(response.Data);

            return _responseBuilder
                .ForRead<IEnumerable<TaskDTO>>()
                .AddData(responseData)
                .AddInformation(response.Information)
                .AddPaginationData(response.PagingInformation)
                .BuildPagedResult();
        }

        /// <summary>
        /// The route takes a single IID and reuses the paged search rather than a separate lookup.
        /// </summary>
        [HttpGet("{iid}")]
        [SwaggerOperation(Summary = "Get a task by IID", OperationId = "GetTask")]
        [SwaggerResponse(200, "Successfully retrieved the task.", typeof(SingleTaskResponse))]
        [SwaggerUnauthorized]
        [SwaggerValidationError]
        [SwaggerNotFound]
        [SwaggerUnauthenticated]
        public async Task<IActionResult> GetByIid([FromRoute, SwaggerParameter("IID of the task to retrieve.")] int iid)
        {
            IUserIds requestingUserIds = _userIdsFactory.Create(User.GetCurrentUserId());

            // An Equal match on the one IID with PageNumber 1 means at most the first page of
            // matches comes back.
            TaskFilter taskFilter = new TaskFilter()
            {
                Id = new IntFilter
                {
                    Type = Obverel.Domain.Models.Filters.FieldFilters.IntMatchType.Equal,
                    Values = new List<int> { iid }
                },
                PageNumber = 1
            };

            PagedServiceLayerResponse<ViewTask> response = await _taskInteractor.Search(taskFilter, requestingUserIds);

            // Only the first match is used, and if nothing matched, FirstOrDefault hands the
            // default value to the mapper.
            TaskDTO responseData = _mapper.Map<TaskDTO>(response.Data.FirstOrDefault());

            // BuildResult is used instead of BuildPagedResult, so the search's paging information
            // is not included in this response.
            return _responseBuilder
                .ForRead<TaskDTO>()
                .AddData(responseData)
                .AddInformation(response.Information)
                .BuildResult();
        }

        /// <summary>
        /// POST lets the body carry field filters as well as paging and sorting, which the GET list
        /// endpoint cannot express.
        /// </summary>
        [HttpPost("Search")]
        [SwaggerOperation(Summary = "Search for tasks using a TaskFilter", OperationId = "SearchForTasks")]
        [SwaggerResponse(200, "Successfully retrieved tasks.", typeof(PagedTaskResponse))]
        [SwaggerUnauthorized]
        [SwaggerValidationError]
        [SwaggerUnauthenticated]
        public async Task<IActionResult> Search([FromBody, SwaggerRequestBody("Specify filtering, paging, and sorting behavior.", Required = true)] TaskFilterDTO taskFilter)
        {
            IUserIds requestingUserIds = _userIdsFactory.Create(User.GetCurrentUserId());

            TaskFilter filter = _mapper.Map<TaskFilter>(taskFilter);

            PagedServiceLayerResponse<ViewTask> response = await _taskInteractor.Search(filter, requestingUserIds);

            IEnumerable<TaskDTO> responseData = _mapper.Map<IEnumerable<TaskDTO>>(response.Data);

            // The built response includes the interactor's information messages and paging data.
            return _responseBuilder
                .ForRead<IEnumerable<TaskDTO>>()
                .AddData(responseData)
                .AddInformation(response.Information)
                .AddPaginationData(response.PagingInformation)
                .BuildPagedResult();
        }
    }
}
