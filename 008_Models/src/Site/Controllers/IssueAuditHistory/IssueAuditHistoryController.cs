/*
 * Offers a single POST Search endpoint for paged audit history of issues. The body's
 * AdvancedAuditHistoryFilterDTO is mapped to an AdvancedAuditHistoryRootFilter and sent with the
 * caller's user ids to the audit history interactor. Its results are turned into
 * IssueAuditHistoryDTO objects and returned through the response builder with the interactor's
 * information and paging data as a paged result.
 */
using AutoMapper;
using Obverel.ApiV2.Core.Authentication;
using Obverel.ApiV2.Site.Extensions.Attributes;
using Obverel.ApiV2.Site.Models;
using Obverel.ApiV2.Site.Models.DTO.History.IssueAuditHistory;
using Obverel.ApiV2.Site.Models.Interfaces;
using Obverel.Domain.Business.Issues.History.Interfaces;
using Obverel.Domain.Business.Users.Factories.Interfaces;
using Obverel.Domain.Models.Issue.History.IssueAuditHistory;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Controllers
{
    /// <summary>
    /// Controller for the retrieval of issue specific audit history
    /// </summary>
    [SwaggerTag]
    [ApiController]
    [Route("[controller]")]
    public class IssueAuditHistoryController : ControllerBase
    {
        private readonly IMapper _mapper;
        private readonly IApiResponseBuilder _responseBuilder;
        private readonly IIssueAuditHistoryInteractor _issueAuditHistoryInteractor;
        private readonly IUserIdsFactory _userIdsFactory;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="mapper"></param>
        /// <param name="responseBuilder"></param>
        /// <param name="issueAuditHistoryInteractor"></param>
        /// <param name="userIdsFactory"></param>
        public IssueAuditHistoryController(
            IMapper mapper,
            IApiResponseBuilder responseBuilder,
            IIssueAuditHistoryInteractor issueAuditHistoryInteractor,
            IUserIdsFactory userIdsFactory)
        {
            _mapper = mapper;
            _responseBuilder = responseBuilder;
            _issueAuditHistoryInteractor = issueAuditHistoryInteractor;
            _userIdsFactory = userIdsFactory;
        }

        /// <summary>
        /// Search for issue audit history using an AdvancedAuditHistoryFilter
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        [HttpPost("Search")]
        [SwaggerOperation(
            Summary = "Search for issue audit history using an AdvancedAuditHistoryFilter",
            OperationId = "SearchAuditHistory"
        )]
        [SwaggerResponse(200, "Successfully retrieved issue audit history", typeof(PagedIssueAuditHistoryResponse))]
        [SwaggerUnauthorized]
        [SwaggerValidationError]
        [SwaggerUnauthenticated]
        public async Task<IActionResult> Search(
            [FromBody, SwaggerRequestBody("Specify filtering, paging, and sorting behavior", Required = true)] AdvancedAuditHistoryFilterDTO filter)
        {
            // Ids of the authenticated caller are built per request and handed to the interactor
            // with the filter.
            var userIds = _userIdsFactory.Create(User.GetCurrentUserId());
            // The DTO is mapped to the root filter type, and the interactor only ever sees this
            // domain filter, never the DTO.
            var filterObject = _mapper.Map<AdvancedAuditHistoryRootFilter>(filter);
            var result = await _issueAuditHistoryInteractor.Search(filterObject, userIds);

            // Audit records are converted to DTOs first, so only DTOs are given to the response
            // builder.
            var data = _mapper.Map<IEnumerable<IssueAuditHistoryDTO>>(result.Data);

            var response = _responseBuilder.ForRead<IEnumerable<IssueAuditHistoryDTO>>();
            // Data, information and pagination are all attached before BuildPagedResult; the
            // paging values come unchanged from the interactor result.
            return response
                .AddData(data)
                .AddInformation(result.Information)
                .AddPaginationData(result.PagingInformation)
                .BuildPagedResult();
        }
    }
}
