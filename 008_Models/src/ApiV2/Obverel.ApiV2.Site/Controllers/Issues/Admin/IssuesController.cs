/*
 * Exposes the issue endpoints: read one by Iid, paged search, Udfs definition listing and search,
 * create, patch, and close as duplicates. Every action follows the same pipeline. It resolves the
 * caller's ids from the authenticated principal, maps the incoming DTO to a domain model with
 * AutoMapper, and calls one interactor or orchestrator with those ids as the initiating user. It
 * then maps the returned data back to DTOs and hands data plus the response's information to the
 * shared response builder. The builder's For* method chooses the kind of operation (read, create,
 * update, empty update), and the Build* method chooses plain, paged or empty output.
 */
using AutoMapper;
using Obverel.ApiV2.Core.Authentication;
using Obverel.ApiV2.Site.Extensions.Attributes;
using Obverel.ApiV2.Site.Models;
using Obverel.ApiV2.Site.Models.DTO.Issues;
using Obverel.ApiV2.Site.Models.DTO.Issues.Udfs;
using Obverel.ApiV2.Site.Models.Interfaces;
using Obverel.Domain.Business.Issues.Close.Interfaces;
using Obverel.Domain.Business.Issues.Close.Models;
using Obverel.Domain.Business.Issues.Create.Interfaces;
using Obverel.Domain.Business.Issues.Interfaces;
using Obverel.Domain.Business.Issues.Update.Interfaces;
using Obverel.Domain.Business.Issues.UserDefined.Interfaces;
using Obverel.Domain.Business.Users.Factories.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.Issue.Create;
using Obverel.Domain.Models.Issue.Update;
using Obverel.Domain.Models.User;
using Obverel.Domain.Models.UserDefinedFields;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;
using System.Net;

namespace Obverel.ApiV2.Site.Controllers;

[SwaggerTag]
[ApiController]
[Route("[controller]")]
public class IssuesController : ControllerBase
{
    /// <summary>
    /// Each field is set once in the constructor and only read by the actions, and each action uses
    /// just one of the domain services.
    /// </summary>
    private readonly IIssueUdfDefinitionsInteractor _issueUdfDefinitionsInteractor;
    private readonly IUserIdsFactory _userIdsFactory;
    private readonly IMapper _mapper;
    private readonly IApiResponseBuilder _responseBuilder;
    private readonly IIssueSearchInteractor _issueSearchInteractor;
    private readonly IIssueCreateOrchestrator _issueCreateOrchestrator;
    private readonly IIssuePatchInteractor _issuePatchInteractor;
    private readonly ICloseDuplicateIssuesOrchestrator _closeDuplicateIssuesOrchestrator;

    public IssuesController(
        IMapper mapper,
        IApiResponseBuilder responseBuilder,
        IIssueSearchInteractor issueSearchInteractor,
        IIssueUdfDefinitionsInteractor issueUdfDefinitionsInteractor,
        IUserIdsFactory userIdsFactory,
        IIssueCreateOrchestrator issueCreateOrchestrator,
        IIssuePatchInteractor issuePatchInteractor,
        ICloseDuplicateIssuesOrchestrator closeDuplicateIssuesOrchestrator)
    {
        _issueUdfDefinitionsInteractor = issueUdfDefinitionsInteractor;
        _userIdsFactory = userIdsFactory;
        _mapper = mapper;
        _responseBuilder = responseBuilder;
        _issueSearchInteractor = issueSearchInteractor;
        _issueCreateOrchestrator = issueCreateOrchestrator;
        _issuePatchInteractor = issuePatchInteractor;
        _closeDuplicateIssuesOrchestrator = closeDuplicateIssuesOrchestrator;
    }

    [HttpGet("{iid:int}")]
    [SwaggerOperation(Summary = "Get an issue by IID", OperationId = "GetIssue")]
    [SwaggerResponse((int)HttpStatusCode.OK, "Successfully retrieved the issue.", typeof(SingleIssueResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerNotFound]
    [SwaggerUnauthenticated]
    public async Task<IActionResult> GetByIid([FromRoute][SwaggerParameter("The IID of the issue to retrieve.")] int iid)
    {
        // The same user-id resolution step appears at the start of every action, so the domain
        // layer always receives the caller explicitly rather than reading it from the HTTP
        // context.
        var userIds = _userIdsFactory.Create(User.GetCurrentUserId());

        // The route constraint {iid:int} guarantees an integer here, and non-integer segments
        // never reach this action.
        var issueResponse = await _issueSearchInteractor.GetIssue(issueNumber: iid, initiatingUser: userIds);

        // When the interactor finds no issue, Data is null and mapping is skipped, so a null DTO
        // goes to the builder together with whatever information the interactor returned.
        var issueDto = issueResponse.Data is null
            ? null
            : _mapper.Map<IssueDTO>(issueResponse.Data);

        return _responseBuilder
            .ForRead<IssueDTO>()
            .AddData(issueDto)
            .AddInformation(issueResponse.Information)
            .BuildResult();
    }

    [HttpPost("Search")]
    [SwaggerOperation(Summary = "Search for issues using an AdvancedIssueFilter", OperationId = "SearchForIssues")]
    [SwaggerResponse((int)HttpStatusCode.OK, "Successfully retrieved issues.", typeof(PagedIssueResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerUnauthenticated]
    public async Task<IActionResult> Search(
        [FromBody][SwaggerRequestBody(Required = true, Description = "Specify filtering, paging, and sorting behavior.")] AdvancedIssueFilterDTO issueFilter)
    {
        var userIds = _userIdsFactory.Create(User.GetCurrentUserId());

        // The DTO filter carries filtering, paging and sorting, and this mapping is the only
        // translation step before the search runs.
        var issueFilterDomain = _mapper.Map<AdvancedIssueRootFilter>(issueFilter);

        var issuesResponse = await _issueSearchInteractor.Search(
            filter: issueFilterDomain,
            initiatingUser: userIds);

        var issueDtos = _mapper.Map<IEnumerable<IssueDTO>>(issuesResponse.Data);
        // The paged build path attaches the interactor's paging information alongside the mapped
        // issues and information.
        return _responseBuilder
            .ForRead<IEnumerable<IssueDTO>>()
            .AddData(issueDtos)
            .AddInformation(issuesResponse.Information)
            .AddPaginationData(issuesResponse.PagingInformation)
            .BuildPagedResult();
    }

    [HttpGet("Udfs")]
    [SwaggerOperation(Summary = "Get user defined field definitions for issues", OperationId = "GetIssueUdfs")]
    [SwaggerResponse((int)HttpStatusCode.OK, "Successfully retrieved user defined field definitions.", typeof(IssueUserDefinedFieldDefinitionsResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerUnauthenticated]
    public async Task<IActionResult> GetUdfDefinitions()
    {
        var userIds = _userIdsFactory.Create(User.GetCurrentUserId());
        // This listing takes no filter, only the caller's ids; the search endpoint below returns
        // the same DTO shape for a filtered subset.
        var udfDefinitions = await _issueUdfDefinitionsInteractor.GetUserDefinedFieldDefinitions(userIds);

        // The explicit source and destination types map the whole collection of basic definitions
        // into a single IssueUdfDefinitionsDTO rather than into a list of DTOs.
        return _responseBuilder
            .ForRead<IssueUdfDefinitionsDTO>()
            .AddData(_mapper.Map<IEnumerable<IssueUdfBasicDefinition>, IssueUdfDefinitionsDTO>(udfDefinitions.Data))
            .AddInformation(udfDefinitions.Information)
            .BuildResult();
    }

    [HttpPost("Udfs/Search")]
    [SwaggerOperation(Summary = "Search for user defined field definitions for issues", OperationId = "SearchIssueUdfs")]
    [SwaggerResponse((int)HttpStatusCode.OK, "Successfully retrieved user defined field definitions.", typeof(IssueUserDefinedFieldDefinitionsResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerUnauthenticated]
    public async Task<IActionResult> SearchUdfDefinitions(
        [FromBody][SwaggerRequestBody(Required = true, Description = "Specify filtering and sorting behavior.")] AdvancedIssueUdfDefinitionFilterDTO issueUdfDefinitionFilter)
    {
        var userIds = _userIdsFactory.Create(User.GetCurrentUserId());

        // The filter DTO is mapped to the shared AdvancedUdfDefinitionFilter domain type, and
        // results are then shaped exactly as in GetUdfDefinitions.
        var issueUdfDefinitionFilterDomain = _mapper.Map<AdvancedUdfDefinitionFilter>(issueUdfDefinitionFilter);

        var udfDefinitions = await _issueUdfDefinitionsInteractor.Search(issueUdfDefinitionFilterDomain, userIds);

        return _responseBuilder
            .ForRead<IssueUdfDefinitionsDTO>()
            .AddData(_mapper.Map<IEnumerable<IssueUdfBasicDefinition>, IssueUdfDefinitionsDTO>(udfDefinitions.Data))
            .AddInformation(udfDefinitions.Information)
            .BuildResult();
    }

    [HttpPost("Create")]
    [SwaggerOperation(Summary = "Create an Issue using a CreateIssueDTO", OperationId = "CreateIssue")]
    [SwaggerResponse((int)HttpStatusCode.Created, "Successfully created issue.", typeof(CreateIssueResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerUnauthenticated]
    public async Task<IActionResult> Create(
        [FromBody][SwaggerRequestBody(Required = true, Description = "Define the issue to create.")] CreateIssueDTO createIssueDTO)
    {
        var initiatingUser = _userIdsFactory.Create(User.GetCurrentUserId());

        // AfterMap runs once the normal member mapping is done, so the values set inside it take
        // precedence over anything mapped from the request body for the same members.
        CreateIssue createIssueServiceModel = _mapper.Map<CreateIssueDTO, CreateIssue>(createIssueDTO, opt => opt.AfterMap((src, dest) =>
        {
            // The requesting user is always the authenticated caller, taken from its Iid and Id,
            // whatever the body contains.
            dest.RequestingUser = new ReferencedUser()
            {
                Iid = initiatingUser.Iid,
                Id = initiatingUser.Id
            };

            // The Udfs requesting user is set only when the request included Udfs. The code then
            // relies on the mapping having produced dest.Udfs from src.Udfs.
            if (src.Udfs != null)
            {
                dest.Udfs.RequestingUser = new ReferencedEntityStringId()
                {
                    Iid = initiatingUser.Iid,
                    Id = initiatingUser.Id
                };
            }
        }));

        // The orchestrator receives the caller both inside the model, as RequestingUser, and as
        // the separate initiating user argument.
        var issueCreateResponse = await _issueCreateOrchestrator.CreateIssue(createIssueServiceModel, initiatingUser);

        var issueDto = _mapper.Map<IssueDTO>(issueCreateResponse.Data);

        // ForCreate is what distinguishes this response from the read endpoints; the Swagger
        // metadata above declares Created as its success status.
        return _responseBuilder
            .ForCreate<IssueDTO>()
            .AddData(issueDto)
            .AddInformation(issueCreateResponse.Information)
            .BuildResult();
    }

    [HttpPatch("{iid:int}")]
    [SwaggerOperation(Summary = "Update issue fields", OperationId = "PatchIssue")]
    [SwaggerResponse((int)HttpStatusCode.OK, "Successfully updated the issue.", typeof(SingleIssueResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerNotFound]
    [SwaggerUnauthenticated]
    public async Task<IActionResult> PatchIssue(
        [FromRoute][SwaggerParameter("IID of the issue to update", Required = true)] int iid,
        [FromBody][SwaggerRequestBody(Required = true, Description = "Define the desired state of the issue.")] IEnumerable<PatchIssueDTO> patchIssueDTO,
        CancellationToken cancellationToken)
    {
        var userIds = _userIdsFactory.Create(User.GetCurrentUserId());

        // The issue number comes from the route and the operations come from the body. Each
        // PatchIssueDTO is mapped to one PatchRequest, and the list keeps the body's order.
        var patchIssueRequest = new PatchIssueRequest
        {
            IssueNumber = iid,
            Operations = _mapper.Map<List<PatchRequest>>(patchIssueDTO),
        };

        // Only this action accepts a CancellationToken, and it passes the token through to the
        // patch interactor.
        var patchIssueResponse = await _issuePatchInteractor.Patch(patchIssueRequest, userIds, cancellationToken);

        // Patch responses use the update path of the builder and return the issue as mapped after
        // the patch.
        return _responseBuilder
            .ForUpdate<IssueDTO>()
            .AddData(_mapper.Map<IssueDTO>(patchIssueResponse.Data))
            .AddInformation(patchIssueResponse.Information)
            .BuildResult();
    }

    [HttpPost("Close/Duplicate")]
    [SwaggerOperation(Summary = "Close duplicate issues", OperationId = "CloseDuplicateIssues")]
    [SwaggerResponse((int)HttpStatusCode.OK, "Successfully closed issues as duplicates.", typeof(ApiResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerUnauthenticated]
    public async Task<IActionResult> CloseDuplicateIssues(
        [FromBody][SwaggerParameter("Define the issues to close as duplicates.")] CloseDuplicateIssuesDTO closeDuplicateIssuesDTO)
    {
        var userIds = _userIdsFactory.Create(User.GetCurrentUserId());

        // The whole duplicate-closing request maps to one domain input, which the orchestrator
        // processes in a single call.
        var closeDuplicateIssuesInput = _mapper.Map<CloseDuplicateIssues>(closeDuplicateIssuesDTO);
        var response = await _closeDuplicateIssuesOrchestrator.CloseDuplicateIssue(closeDuplicateIssuesInput, userIds);

        // No issue data is returned here; the response carries only the orchestrator's information
        // through the empty-result build path.
        return _responseBuilder
            .ForUpdateEmptyResponse<ApiResponse>()
            .AddInformation(response.Information)
            .BuildEmptyResult();
    }
}
