/*
 * Provides a paged search over the next-action history of issues. The request body is mapped to an
 * IssueNextActionHistoryRootFilter, and the history interactor searches with it for the current
 * user. The returned records are mapped to IssueNextActionHistoryDTO. The response builder then
 * combines those records, the interactor's Information and its paging details into a paged result.
 */
using AutoMapper;
using Obverel.ApiV2.Core.Authentication;
using Obverel.ApiV2.Site.Extensions.Attributes;
using Obverel.ApiV2.Site.Models;
using Obverel.ApiV2.Site.Models.DTO.History.IssueNextActionHistory;
using Obverel.ApiV2.Site.Models.Interfaces;
using Obverel.Domain.Business.Issues.History.Interfaces;
using Obverel.Domain.Business.Users.Factories.Interfaces;
using Obverel.Domain.Models.Issue.History.IssueNextActionHistory;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Controllers
{
    /// <summary>
    /// The route template gives the endpoint the path IssueNextActionHistory/Search, taken from the
    /// class name minus its Controller suffix.
    /// </summary>
    [ApiController]
    [Route("[controller]")]
    [SwaggerTag]
    public class IssueNextActionHistoryController : ControllerBase
    {
        private readonly IMapper _mapper;
        private readonly IApiResponseBuilder _responseBuilder;
        private readonly IIssueNextActionHistoryInteractor _issueNextActionHistoryInteractor;
        private readonly IUserIdsFactory _userIdsFactory;
        public IssueNextActionHistoryController(IMapper mapper, IApiResponseBuilder responseBuilder,
            IIssueNextActionHistoryInteractor issueNextActionHistoryInteractor, IUserIdsFactory userIdsFactory)
        {
            _mapper = mapper;
            _responseBuilder = responseBuilder;
            _issueNextActionHistoryInteractor = issueNextActionHistoryInteractor;
            _userIdsFactory = userIdsFactory;
        }

        [HttpPost("Search")]
        [SwaggerOperation
        (
            Summary = "Search for issue next action history using an IssueNextActionHistoryRootFilter",
            OperationId = "SearchNextActionHistory"
        )]
        [SwaggerResponse(200, "Successfully retrieved issue next action history", typeof(PagedIssueNextActionHistoryResponse))]
        [SwaggerUnauthorized]
        [SwaggerValidationError]
        [SwaggerUnauthenticated]
        public async Task<IActionResult> Search([FromBody, SwaggerRequestBody(
        description: "Specify filtering, paging, and sorting behavior",
                Required = true)]
                IssueNextActionHistoryRootFilterDTO filter)
        {
            // The caller's id is read from the authenticated principal rather than from the body,
            // and it is handed to Search alongside the mapped filter.
            var userIds = _userIdsFactory.Create(User.GetCurrentUserId());
            var issueNextActionHistoryRootFilter =
                _mapper.Map<IssueNextActionHistoryRootFilter>(filter);
            var serviceLayerResponse =
                await _issueNextActionHistoryInteractor.Search(issueNextActionHistoryRootFilter, userIds);
            // Mapping happens after the await and converts the domain records in Data to the
            // response DTO shape. The pagination details stay in domain form and go to
            // AddPaginationData unmapped.
            var issueNextActionHistoryDTOs = _mapper.Map<IEnumerable<IssueNextActionHistoryDTO>>(serviceLayerResponse.Data);

            var pagingInformation = serviceLayerResponse.PagingInformation;

            return _responseBuilder.ForRead<IEnumerable<IssueNextActionHistoryDTO>>()
                .AddData(issueNextActionHistoryDTOs)
                .AddInformation(serviceLayerResponse.Information)
			    .AddPaginationData(pagingInformation)
                .BuildPagedResult();
        }
    }
}
