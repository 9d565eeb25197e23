/*
 * Exposes a paged search over issue hub views for the calling user. The posted filter DTO is
 * mapped to the domain IssueHubViewFilter, and IIssueHubTabs.GetPaged runs the query with the
 * user's ids. The returned items are mapped to IssueHubViewDTO before the response builder
 * assembles data, information and paging details into a paged result.
 */
using AutoMapper;
using Obverel.ApiV2.Core.Authentication;
using Obverel.ApiV2.Site.Extensions.Attributes;
using Obverel.ApiV2.Site.Models;
using Obverel.ApiV2.Site.Models.DTO.IssueHub;
using Obverel.ApiV2.Site.Models.Interfaces;
using Obverel.Domain.Business.IssueHub.Interfaces;
using Obverel.Domain.Business.Users.Factories.Interfaces;
using Obverel.Domain.Models.IssueHubViews;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Controllers
{
    [ApiController]
    [Route("[controller]")]
    [SwaggerTag]
    public class IssueHubViewsController : Controller
    {
        private readonly IMapper _mapper;
        private readonly IIssueHubTabs _issueHubTabs;
        private readonly IApiResponseBuilder _responseBuilder;
        private readonly IUserIdsFactory _userIdsFactory;

        public IssueHubViewsController(
            IMapper mapper,
            IIssueHubTabs issueHubTabs,
            IApiResponseBuilder responseBuilder,
            IUserIdsFactory userIdsFactory)
        {
            // Only the mapper and tabs service are rejected here when null, so a missing
            // registration for either fails as soon as the controller is constructed.
            _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
            _issueHubTabs = issueHubTabs ?? throw new ArgumentNullException(nameof(issueHubTabs));
            _responseBuilder = responseBuilder;
            _userIdsFactory = userIdsFactory;
        }

        [HttpPost("Search")]
        [SwaggerOperation
        (
            Summary    = "Search for issue hub views using an IssueHubViewFilter",
            OperationId = "SearchForIssueHubViews"
        )]
        [SwaggerResponse(200, "Successfully retrieved issue hub views.", typeof(PagedIssueHubViewResponse))]
        [SwaggerUnauthorized]
        [SwaggerValidationError]
        [SwaggerUnauthenticated]
        public async Task<IActionResult> Search(
            [FromBody, SwaggerRequestBody
            (
                    description: "Specify filtering, paging, and sorting behavior.",
                    Required = true
            )]
            IssueHubViewFilterDTO filter)
        {
            var userIds = _userIdsFactory.Create(User.GetCurrentUserId());
            var issueHubViewFilter = _mapper.Map<IssueHubViewFilter>(filter);
            var serviceLayerResponse = await _issueHubTabs.GetPaged(issueHubViewFilter, userIds);
            // There is no success branch here: Data, Information and PagingInformation go to the
            // builder as returned, and BuildPagedResult produces the result.
            var issueHubViewDTOs = _mapper.Map<IEnumerable<IssueHubViewDTO>>(serviceLayerResponse.Data);

            return _responseBuilder.ForRead<IEnumerable<IssueHubViewDTO>>()
                .AddData(issueHubViewDTOs)
                .AddInformation(serviceLayerResponse.Information)
                .AddPaginationData(serviceLayerResponse.PagingInformation)
                .BuildPagedResult();
        }
    }
}
