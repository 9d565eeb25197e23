/*
 * Serves a single POST Search endpoint that returns paged issue assignment history. The filter DTO
 * in the body is mapped to an IssueAssignmentHistoryRootFilter and passed with the current user's
 * ids to the history interactor. The returned records are mapped to DTOs and wrapped with the
 * interactor's information and paging data into a paged result. Using POST lets the filter travel
 * as a JSON body rather than in the query string.
 */
using AutoMapper;
using Obverel.ApiV2.Core.Authentication;
using Obverel.ApiV2.Site.Extensions.Attributes;
using Obverel.ApiV2.Site.Models;
using Obverel.ApiV2.Site.Models.DTO.History.IssueAssignmentHistory;
using Obverel.ApiV2.Site.Models.Interfaces;
using Obverel.Domain.Business.Issues.History.Interfaces;
using Obverel.Domain.Business.Users.Factories.Interfaces;
using Obverel.Domain.Models.Issue.History.IssueAssignmentHistory;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Controllers
{
    /// <summary>
    /// Controller for displaying issue assignment history
    /// </summary>
    [SwaggerTag]
    [ApiController]
    [Route("[controller]")]
    public class IssueAssignmentHistoryController : ControllerBase
    {
        private readonly IMapper _mapper;
        private readonly IApiResponseBuilder _responseBuilder;
        private readonly IIssueAssignmentHistoryInteractor _issueAssignmentHistoryInteractor;
        private readonly IUserIdsFactory _userIdsFactory;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="mapper"></param>
        /// <param name="responseBuilder"></param>
        /// <param name="issueAssignmentHistoryInteractor"></param>
        /// <param name="userIdsFactory"></param>
        public IssueAssignmentHistoryController(
            IMapper mapper,
            IApiResponseBuilder responseBuilder,
            IIssueAssignmentHistoryInteractor issueAssignmentHistoryInteractor,
            IUserIdsFactory userIdsFactory)
        {
            _mapper = mapper;
            _responseBuilder = responseBuilder;
            _issueAssignmentHistoryInteractor = issueAssignmentHistoryInteractor;
            _userIdsFactory = userIdsFactory;
        }

        /// <summary>
        /// Search for issue assignment history using an IssueAssignmentHistoryRootFilter
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        [HttpPost("Search")]
        [SwaggerOperation(
            Summary = "Search for issue assignment history using an IssueAssignmentHistoryRootFilter",
            OperationId = "SearchAssignmentHistory"
        )]
        [SwaggerResponse(200, "Successfully retrieved issue assignment history", typeof(PagedIssueAssignmentHistoryResponse))]
        [SwaggerUnauthorized]
        [SwaggerValidationError]
        [SwaggerUnauthenticated]
        public async Task<IActionResult> Search(
            [FromBody, SwaggerRequestBody("Specify filtering, paging, and sorting behavior", Required = true)] IssueAssignmentHistoryRootFilterDTO filter)
        {
            // The caller's ids go with the filter into Search, so the interactor gets the identity
            // of the requester alongside the criteria.
            var userIds = _userIdsFactory.Create(User.GetCurrentUserId());
            // Filtering, paging and sorting all arrive in one body DTO and become one domain
            // filter through AutoMapper.
            var filterObject = _mapper.Map<IssueAssignmentHistoryRootFilter>(filter);
            var result = await _issueAssignmentHistoryInteractor.Search(filterObject, userIds);

            // Records become IssueAssignmentHistoryDTO objects before reaching the builder, so the
            // response holds DTOs and not domain records.
            var data = _mapper.Map<IEnumerable<IssueAssignmentHistoryDTO>>(result.Data);

            var response = _responseBuilder.ForRead<IEnumerable<IssueAssignmentHistoryDTO>>();
            // Information and paging are taken directly from the interactor result; this
            // controller computes no paging of its own.
            return response
                .AddData(data)
                .AddInformation(result.Information)
                .AddPaginationData(result.PagingInformation)
                .BuildPagedResult();
        }
    }
}
