/*
 * Serves projects over HTTP for reading only: a paged list, a lookup by IID and a filtered search,
 * with no write actions. Each action builds user ids for the authenticated caller and produces a
 * ProjectFilter, either mapped from a DTO or built directly for the IID lookup. It runs that
 * filter through the project interactor's Search, maps the domain results to ProjectDTO, and
 * returns them through the fluent response builder. Projects use a single flat ProjectFilter that
 * holds both field criteria and paging, with no root wrapper around it.
 */
using AutoMapper;
using Obverel.ApiV2.Core.Authentication;
using Obverel.ApiV2.Site.Extensions.Attributes;
using Obverel.ApiV2.Site.Models;
using Obverel.ApiV2.Site.Models.DTO.Projects;
using Obverel.ApiV2.Site.Models.Interfaces;
using Obverel.Domain.Business.Projects.Interfaces;
using Obverel.Domain.Business.Users.Factories.Interfaces;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Projects;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Controllers
{
  /// <summary>
  /// The controller for returning and manipulating projects.
  /// </summary>
  [SwaggerTag(null)]
  [ApiController]
  [Route("[controller]")]
  public class ProjectsController : Controller
  {
    /// <summary>
    /// These four collaborators are injected once through the constructor, and every action here
    /// uses all of them.
    /// </summary>
    private readonly IMapper _mapper;
    private readonly IProjectInteractor _projectInteractor;
    private readonly IApiResponseBuilder _responseBuilder;
    private readonly IUserIdsFactory _userIdsFactory;

    public ProjectsController(IMapper mapper, IProjectInteractor projectInteractor, IApiResponseBuilder responseBuilder, IUserIdsFactory userIdsFactory)
    {
      _mapper = mapper;
      _projectInteractor = projectInteractor;
      _responseBuilder = responseBuilder;
      _userIdsFactory = userIdsFactory;
    }

    /// <summary>
    /// Get all projects.
    /// </summary>
    /// <param name="projectFilter">Specify paging and sorting behavior.</param>
    /// <returns></returns>
    [HttpGet]
    [SwaggerOperation(Summary = "Get all projects", OperationId = "GetProjects")]
    [SwaggerResponse(StatusCodes.Status200OK, "Successfully retrieved projects.", typeof(PagedProjectResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerUnauthenticated]
    public async Task<IActionResult> Get([FromQuery][SwaggerParameter("Specify paging and sorting behavior.")] ProjectPageAndSortDTO projectFilter)
    {
      var currentUserIds = _userIdsFactory.Create(User.GetCurrentUserId());
      // Both this query-string DTO and the body DTO in Search map to ProjectFilter, so the list
      // and search actions share one interactor call and differ only in the DTO they accept.
      var convertedRootFilter = _mapper.Map<ProjectFilter>(projectFilter);
      var searchResult = await _projectInteractor.Search(convertedRootFilter, currentUserIds);
      var dtoData = _mapper.Map<IEnumerable<ProjectDTO>>(searchResult.Data);
      return _responseBuilder
        .ForRead<IEnumerable<ProjectDTO>>()
        .AddData(dtoData)
        .AddInformation(searchResult.Information)
        .AddPaginationData(searchResult.PagingInformation)
        .BuildPagedResult();
    }

    /// <summary>
    /// Get a project by IID.
    /// </summary>
    /// <param name="iid">IID of the project to retrieve.</param>
    /// <returns></returns>
    [HttpGet("{iid}")]
    [SwaggerOperation(Summary = "Get a project by IID", OperationId = "GetProject")]
    [SwaggerResponse(StatusCodes.Status200OK, "Successfully retrieved the project.", typeof(SingleProjectResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerNotFound]
    [SwaggerUnauthenticated]
    public async Task<IActionResult> GetByIid([FromRoute][SwaggerParameter("IID of the project to retrieve.")] int iid)
    {
      var currentUserIds = _userIdsFactory.Create(User.GetCurrentUserId());
      // The Id criterion and PageNumber sit directly on ProjectFilter. For iid 15, this asks for
      // projects whose Id exactly equals 15, first page only.
      var filter = new ProjectFilter()
      {
        Id = new IntFilter()
        {
          Type = IntMatchType.ExactlyEqualTo,
          Values = [iid]
        },
        PageNumber = 1
      };
      var convertedRootFilter = filter;
      var searchResult = await _projectInteractor.Search(convertedRootFilter, currentUserIds);
      // Only the first match is mapped. When the search finds nothing, FirstOrDefault gives null,
      // and that null is what the mapper receives.
      var dtoData = _mapper.Map<ProjectDTO>(searchResult.Data.FirstOrDefault());
      // The single-item reply uses BuildResult and carries no pagination data.
      return _responseBuilder
        .ForRead<ProjectDTO>()
        .AddData(dtoData)
        .AddInformation(searchResult.Information)
        .BuildResult();
    }

    /// <summary>
    /// Search for projects using a ProjectFilter.
    /// </summary>
    /// <param name="projectFilter">Specify filtering, paging, and sorting behavior.</param>
    /// <returns></returns>
    [HttpPost("Search")]
    [SwaggerOperation(Summary = "Search for projects using a ProjectFilter", OperationId = "SearchForProjects")]
    [SwaggerResponse(StatusCodes.Status200OK, "Successfully retrieved projects.", typeof(PagedProjectResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerUnauthenticated]
    public async Task<IActionResult> Search([FromBody][SwaggerRequestBody("Specify filtering, paging, and sorting behavior.", Required = true)] ProjectFilterDTO projectFilter)
    {
      var currentUserIds = _userIdsFactory.Create(User.GetCurrentUserId());
      var convertedRootFilter = _mapper.Map<ProjectFilter>(projectFilter);
      var searchResult = await _projectInteractor.Search(convertedRootFilter, currentUserIds);
      // Every returned project is mapped, while paging information is attached separately below
      // from the search result.
      var dtoData = _mapper.Map<IEnumerable<ProjectDTO>>(searchResult.Data);
      return _responseBuilder
        .ForRead<IEnumerable<ProjectDTO>>()
        .AddData(dtoData)
        .AddInformation(searchResult.Information)
        .AddPaginationData(searchResult.PagingInformation)
        .BuildPagedResult();
    }
  }
}
