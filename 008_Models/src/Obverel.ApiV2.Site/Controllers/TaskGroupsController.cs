/*
 * Provides a paged listing of task groups at GET /TaskGroups. The single action builds user ids
 * from the caller and maps query-string paging and sorting into an AdvancedTaskGroupFilter. It
 * then runs the task group interactor's search with both. Finally it maps the result data to
 * TaskGroupDTO and returns a paged result carrying the interactor's Information and
 * PagingInformation.
 */
using AutoMapper;
using Obverel.ApiV2.Core.Authentication;
using Obverel.ApiV2.Site.Extensions.Attributes;
using Obverel.ApiV2.Site.Models;
using Obverel.ApiV2.Site.Models.DTO.Tasks.TaskGroups;
using Obverel.ApiV2.Site.Models.Interfaces;
using Obverel.Domain.Business.Tasks.Interfaces;
using Obverel.Domain.Business.Users.Factories.Interfaces;
using Obverel.Domain.Models.Tasks.TaskGroups;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Controllers;

[SwaggerTag]
[ApiController]
[Route("[controller]")]
public class TaskGroupsController(
    IMapper mapper,
    IApiResponseBuilder responseBuilder,
    IUserIdsFactory userIdsFactory,
    ITaskGroupInteractor taskGroupInteractor)
    : Controller
{
    private readonly IMapper _mapper = mapper;
    private readonly IApiResponseBuilder _responseBuilder = responseBuilder;
    private readonly IUserIdsFactory _userIdsFactory = userIdsFactory;
    private readonly ITaskGroupInteractor _taskGroupInteractor = taskGroupInteractor;

    [SwaggerOperation(Summary = "Get all task groups", OperationId = "GetTaskGroups")]
    [SwaggerResponse(StatusCodes.Status200OK, "Successfully retrieved task groups.", typeof(PagedTaskGroupResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerUnauthenticated]
    [HttpGet]
    public async Task<IActionResult> Get(
        [FromQuery, SwaggerParameter("Specify paging and sorting behavior.")]
        TaskGroupPageAndSortDTO taskGroupPagingInformation)
    {
        var userIds = _userIdsFactory.Create(this.User.GetCurrentUserId());
        // Only the paging and sorting DTO is bound here, so the advanced filter holds just what
        // AutoMapper fills from it; the code adds no further criteria.
        var filter = _mapper.Map<AdvancedTaskGroupFilter>(taskGroupPagingInformation);
        // Unlike the subtype interactor, this search takes no level argument; the filter and the
        // user ids are its only inputs.
        var restrictedTaskGroup = await _taskGroupInteractor.Search(filter, userIds);
        var mappedTaskGroup = _mapper.Map<IEnumerable<TaskGroupDTO>>(restrictedTaskGroup.Data);

        // Pagination data must be added for BuildPagedResult, which this chain uses in the same
        // way as the subtype list endpoints.
        return _responseBuilder
            .ForRead<IEnumerable<TaskGroupDTO>>()
            .AddData(mappedTaskGroup)
            .AddInformation(restrictedTaskGroup.Information)
            .AddPaginationData(restrictedTaskGroup.PagingInformation)
            .BuildPagedResult();
    }
}
