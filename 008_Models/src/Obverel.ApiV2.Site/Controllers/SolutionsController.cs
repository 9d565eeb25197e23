/*
 * Exposes HTTP endpoints for solutions, and every action follows the same path. The signed-in
 * user's id goes through the factory to build a user-ids object, and AutoMapper turns the route,
 * query or body data into a service-layer model. The solution interactor runs the operation with
 * those user ids, and its Data is mapped back to SolutionDTO. The response builder then assembles
 * the reply from that data, the service's information messages and, for list endpoints, its paging
 * information. The four injected collaborators are set once in the constructor and only read
 * afterwards.
 */
using AutoMapper;

using Obverel.ApiV2.Core.Authentication;
using Obverel.ApiV2.Site.Extensions.Attributes;
using Obverel.ApiV2.Site.Models;
using Obverel.ApiV2.Site.Models.DTO.Solutions;
using Obverel.ApiV2.Site.Models.Interfaces;
using Obverel.Domain.Business.Solutions.Interfaces;
using Obverel.Domain.Business.Users.Factories.Interfaces;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Solutions;

using Microsoft.AspNetCore.Mvc;

using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Controllers;

/// <summary>
/// Public API for managing <see cref="ViewSolution"/>.
/// </summary>
[SwaggerTag]
[ApiController]
[Route("[controller]")]
public class SolutionsController : Controller
{
    /// <summary>
    /// Used in both directions: request DTOs to service models, and service results back to
    /// SolutionDTO.
    /// </summary>
    private readonly IMapper _mapper;
    /// <summary>
    /// Runs Search, Create, Update and Delete; each action passes it the user ids built from the
    /// current user.
    /// </summary>
    private readonly ISolutionInteractor _solutionInteractor;
    /// <summary>
    /// Fluent builder that produces every IActionResult here: a For* call picks the operation kind
    /// and BuildResult or BuildPagedResult ends the chain.
    /// </summary>
    private readonly IApiResponseBuilder _responseBuilder;
    /// <summary>
    /// Turns the current user's id into the user-ids object the interactor's methods take.
    /// </summary>
    private readonly IUserIdsFactory _userIdsFactory;

    /// <summary>
    /// Initializes a new instance of the <see cref="SolutionsController"/> class.
    /// </summary>
    public SolutionsController(IMapper mapper, ISolutionInteractor solutionInteractor, IApiResponseBuilder responseBuilder, IUserIdsFactory userIdsFactory)
    {
        // Stored without null checks, so a missing dependency would only fail when an action first
        // uses it.
        _mapper = mapper;
        _solutionInteractor = solutionInteractor;
        _responseBuilder = responseBuilder;
        _userIdsFactory = userIdsFactory;
    }

    /// <summary>
    /// Get <see cref="ViewSolution"/>s using a paging options object <see cref="SolutionPageAndSortDTO"/>.
    /// </summary>
    [HttpGet]
    [SwaggerOperation(Summary = "Get all Solutions", OperationId = "GetSolutions")]
    [SwaggerResponse(statusCode: StatusCodes.Status200OK, description: "Successfully retrieved solutions.", type: typeof(PagedSolutionResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerUnauthenticated]
    public async Task<IActionResult> Get([FromQuery, SwaggerParameter("Specify paging and sorting behavior.")] SolutionPageAndSortDTO solutionFilter)
    {
        // Rebuilt on every request from the caller's claims and handed to the interactor, so each
        // search runs for whoever is signed in.
        var userIds = _userIdsFactory.Create(User.GetCurrentUserId());
        // Query-string paging and sorting options become a SolutionRootFilter, the same filter
        // type GetByIid builds by hand and Search maps from the body.
        var serviceLayerFilter = _mapper.Map<SolutionRootFilter>(solutionFilter);
        var serviceResponse = await _solutionInteractor.Search(serviceLayerFilter, userIds);
        // Only Data is mapped; Information and PagingInformation go to the builder unchanged.
        var response = _mapper.Map<IEnumerable<SolutionDTO>>(serviceResponse.Data);

        // BuildPagedResult is used so the paging data added just before is part of the reply,
        // unlike the single-item endpoints.
        return _responseBuilder
            .ForRead<IEnumerable<SolutionDTO>>()
            .AddData(response)
            .AddInformation(serviceResponse.Information)
            .AddPaginationData(serviceResponse.PagingInformation)
            .BuildPagedResult();
    }

    /// <summary>
	/// Get a <see cref="ViewSolution"/> by its IID.
	/// </summary>
	[HttpGet("{iid}")]
    [SwaggerOperation(Summary = "Get a solution by IID", OperationId = "GetSolution")]
    [SwaggerResponse(statusCode: StatusCodes.Status200OK, description: "Successfully retrieved the solution.", type: typeof(SingleSolutionResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerNotFound]
    [SwaggerUnauthenticated]
    public async Task<IActionResult> GetByIid([FromRoute, SwaggerParameter("IID of the solution to retrieve.")] int iid)
    {
        var userIds = _userIdsFactory.Create(User.GetCurrentUserId());

        // Asks for one solution through the general search: an exact Id match on a single value.
        // For GET /Solutions/42, Values is { 42 } and PageNumber is 1, so only the first page of
        // matches is requested.
        var serviceLayerFilter = new SolutionRootFilter()
        {
            Filter = new()
            {
                Id = new()
                {
                    Type = IntMatchType.ExactMatch,
                    Values = new() { iid }
                }
            },
            PageNumber = 1,
        };

        var serviceResponse = await _solutionInteractor.Search(serviceLayerFilter, userIds);
        // With no rows, result stays null and is still handed to the builder; otherwise only the
        // first row is mapped and any further matches are ignored.
        SolutionDTO? result = serviceResponse.Data.IsNullOrEmpty() ? null : _mapper.Map<SolutionDTO>(serviceResponse.Data.FirstOrDefault());

        // BuildResult rather than BuildPagedResult, because the reply holds at most one solution
        // and the search's paging data is not added.
        return _responseBuilder.ForRead<SolutionDTO>().AddData(result).AddInformation(serviceResponse.Information).BuildResult();
    }

    /// <summary>
    /// Search for <see cref="ViewSolution"/>s using a <see cref="SolutionFilter"/> passed in the request body.
    /// </summary>
    [HttpPost("Search")]
    [SwaggerOperation(Summary = "Search for solutions using a SolutionFilter", OperationId = "SearchForSolutions")]
    [SwaggerResponse(statusCode: StatusCodes.Status200OK, description: "Successfully retrieved solutions.", type: typeof(PagedSolutionResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerUnauthenticated]
    public async Task<IActionResult> Search([FromBody, SwaggerParameter(Required = true, Description = "The filter to apply to the search.")] SolutionFilterDTO solutionFilter)
    {
        var userIds = _userIdsFactory.Create(User.GetCurrentUserId());
        // Differs from Get only in where the filter comes from (body instead of query) and its DTO
        // type; the rest of the pipeline and the paged reply are the same.
        var serviceLayerSolutionFilter = _mapper.Map<SolutionRootFilter>(solutionFilter);
        var serviceResponse = await _solutionInteractor.Search(serviceLayerSolutionFilter, userIds);
        var response = _mapper.Map<IEnumerable<SolutionDTO>>(serviceResponse.Data);

        return _responseBuilder
            .ForRead<IEnumerable<SolutionDTO>>()
            .AddData(response)
            .AddInformation(serviceResponse.Information)
            .AddPaginationData(serviceResponse.PagingInformation)
            .BuildPagedResult();
    }

    /// <summary>
    /// Create a <see cref="ViewSolution"/>.
    /// </summary>
    [HttpPost]
    [SwaggerOperation(Summary = "Create a solution", OperationId = "CreateSolution")]
    [SwaggerResponse(statusCode: StatusCodes.Status201Created, description: "Successfully created the solution.", type: typeof(CreateSolutionResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerUnauthenticated]
    public async Task<IActionResult> Create([FromBody, SwaggerRequestBody(Required = true, Description = "The solution to create.")] CreateSolutionDTO createSolutionDTO)
    {
        var userIds = _userIdsFactory.Create(User.GetCurrentUserId());
        // The create DTO maps to SolutionBase; the object mapped back for the reply is the
        // interactor's returned Data, not this input.
        var serviceSolution = _mapper.Map<SolutionBase>(createSolutionDTO);
        var serviceResponse = await _solutionInteractor.Create(serviceSolution, userIds);

        // ForCreate selects the create form of the reply, which the swagger metadata above
        // documents as 201.
        return _responseBuilder
            .ForCreate<SolutionDTO>()
            .AddData(_mapper.Map<SolutionDTO>(serviceResponse.Data))
            .AddInformation(serviceResponse.Information)
            .BuildResult();
    }

    /// <summary>
    /// Update a <see cref="ViewSolution"/>.
    /// </summary>
    [HttpPut("{iid}")]
    [SwaggerOperation(Summary = "Update a solution", OperationId = "UpdateSolution")]
    [SwaggerResponse(statusCode: StatusCodes.Status201Created, description: "Successfully updated the solution.", type: typeof(UpdateSolutionResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerNotFound]
    [SwaggerUnauthenticated]
    public async Task<IActionResult> Update([FromRoute, SwaggerParameter("IID of the solution to update.", Required = true)] int iid, [FromBody, SwaggerRequestBody(Required = true, Description = "The solution to update.")] UpdateSolutionDTO updateSolutionDTO)
    {
        var userIds = _userIdsFactory.Create(User.GetCurrentUserId());
        var serviceSolution = _mapper.Map<UpdateSolution>(updateSolutionDTO);
        // Set after mapping, so the route iid always decides which solution is updated, whatever
        // the mapping left in Id; PUT /Solutions/7 updates solution 7 even if the body maps a
        // different Id.
        serviceSolution.Id = iid;
        var serviceResponse = await _solutionInteractor.Update(serviceSolution, userIds);

        // Same shape as Create but through ForUpdate, with the updated solution returned by the
        // interactor as data.
        return _responseBuilder
        .ForUpdate<SolutionDTO>()
        .AddData(_mapper.Map<SolutionDTO>(serviceResponse.Data))
        .AddInformation(serviceResponse.Information)
        .BuildResult();
    }

    /// <summary>
    /// Delete a <see cref="ViewSolution"/>.
    /// </summary>
    [HttpDelete("{iid}")]
    [BlockWhenNotInDevelopment]
    [SwaggerOperation(Summary = "Delete a solution", OperationId = "DeleteSolution")]
    [SwaggerResponse(statusCode: StatusCodes.Status200OK, description: "Delete was successful.", type: typeof(DeleteSolutionResponse))]
    [SwaggerUnauthorized]
    [SwaggerUnauthenticated]
    [SwaggerValidationError]
    [SwaggerNotFound]
    public async Task<IActionResult> Delete([FromRoute] int iid)
    {
        var userIds = _userIdsFactory.Create(User.GetCurrentUserId());
        // Only Information from this result is used; its Data is not read.
        var serviceResponse = await _solutionInteractor.Delete(iid, userIds);

        // The reply echoes the route iid as its data rather than anything returned by the service,
        // so the client gets back the id it asked to delete.
        return _responseBuilder
            .ForDelete<int>()
            .AddData(iid)
            .AddInformation(serviceResponse.Information)
            .BuildResult();
    }
}
