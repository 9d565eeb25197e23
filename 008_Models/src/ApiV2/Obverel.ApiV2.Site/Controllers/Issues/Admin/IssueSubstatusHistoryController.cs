/*
 * Serves a paged search over issue substatus history. The request body is a filter DTO, which
 * AutoMapper turns into the domain root filter. The interactor runs that filter on behalf of the
 * authenticated caller. Its results are mapped back to DTOs and wrapped, together with the
 * interactor's information and paging data, by the shared response builder.
 */
using AutoMapper;
using Obverel.ApiV2.Core.Authentication;
using Obverel.ApiV2.Site.Extensions.Attributes;
using Obverel.ApiV2.Site.Models;
using Obverel.ApiV2.Site.Models.DTO.History.IssueSubstatusHistory;
using Obverel.ApiV2.Site.Models.Interfaces;
using Obverel.Domain.Business.Issues.History.Interfaces;
using Obverel.Domain.Business.Users.Factories.Interfaces;
using Obverel.Domain.Models.Issue.History.IssueSubstatusHistory;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;
using System.Net;

namespace Obverel.ApiV2.Site.Controllers;

[SwaggerTag]
[ApiController]
[Route("[controller]")]
public class IssueSubstatusHistoryController : ControllerBase
{
    /// <summary>
    /// All four dependencies come in through the constructor and are only read afterwards, so one
    /// controller instance keeps no per-request state of its own.
    /// </summary>
    private readonly IMapper _mapper;
    private readonly IApiResponseBuilder _responseBuilder;
    private readonly IIssueSubstatusHistoryInteractor _issueSubstatusHistoryInteractor;
    private readonly IUserIdsFactory _userIdsFactory;

    public IssueSubstatusHistoryController(
        IMapper mapper,
        IApiResponseBuilder responseBuilder,
        IIssueSubstatusHistoryInteractor issueSubstatusHistoryInteractor,
        IUserIdsFactory userIdsFactory)
    {
        _mapper = mapper;
        _responseBuilder = responseBuilder;
        _issueSubstatusHistoryInteractor = issueSubstatusHistoryInteractor;
        _userIdsFactory = userIdsFactory;
    }

    [HttpPost("Search")]
    [SwaggerOperation(Summary = "Search for issue substatus history using an IssueSubstatusHistoryRootFilter", OperationId = "SearchSubstatusHistory")]
    [SwaggerResponse((int)HttpStatusCode.OK, "Successfully retrieved issue substatus history", typeof(PagedIssueSubstatusHistoryResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerUnauthenticated]
    public async Task<IActionResult> Search(
        [FromBody][SwaggerRequestBody(Required = true, Description = "Specify filtering, paging, and sorting behavior")] IssueSubstatusHistoryRootFilterDTO filter)
    {
        // The caller's identity comes from the authenticated principal and is turned into the ids
        // object the interactor expects as the initiating user.
        var userIds = _userIdsFactory.Create(User.GetCurrentUserId());

        // Filtering, paging and sorting all travel inside this one mapped object, so any new
        // filter field needs a matching AutoMapper profile entry to reach the interactor.
        var command = _mapper.Map<IssueSubstatusHistoryRootFilter>(filter);

        var substatusHistoryResponse = await _issueSubstatusHistoryInteractor.Search(command, userIds);

        var substatusHistoryDTO = _mapper.Map<IEnumerable<IssueSubstatusHistoryDTO>>(substatusHistoryResponse.Data);
        // BuildPagedResult is used, not BuildResult, because the paging information from the
        // interactor must be attached before the response is built.
        return _responseBuilder
            .ForRead<IEnumerable<IssueSubstatusHistoryDTO>>()
            .AddData(substatusHistoryDTO)
            .AddInformation(substatusHistoryResponse.Information)
            .AddPaginationData(substatusHistoryResponse.PagingInformation)
            .BuildPagedResult();
    }
}
