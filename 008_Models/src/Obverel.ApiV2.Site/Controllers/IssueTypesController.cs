/*
 * Exposes HTTP endpoints to list, fetch one, search, create, update and delete issue types under a
 * route taken from the controller name. Each action builds a user-ids object from the current user
 * and maps the request DTO to a domain model with AutoMapper. It then calls the issue type
 * interactor, maps the domain result back to IssueTypeDTO, and shapes the reply with the response
 * builder. All reads go through the interactor's Search method. The list endpoint takes paging and
 * sorting from the query string, the search endpoint takes a full filter from the body, and the
 * single-item endpoint builds its own filter. Write endpoints take the identifier from the route
 * where one is needed.
 */
using AutoMapper;
using Obverel.ApiV2.Core.Authentication;
using Obverel.ApiV2.Site;
using Obverel.ApiV2.Site.Extensions.Attributes;
using Obverel.ApiV2.Site.Models;
using Obverel.ApiV2.Site.Models.DTO.IssueTypes;
using Obverel.ApiV2.Site.Models.Interfaces;
using Obverel.Domain.Business.IssueTypes.Interfaces;
using Obverel.Domain.Business.Users.Factories.Interfaces;
using Obverel.Domain.Common.ExtensionMethods;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Obverel.ApiV2.Site.Controllers
{
    /// <summary>
    /// Issue Types.
    /// </summary>
    [SwaggerTag]
    [ApiController]
    [Route("[controller]")]

    public class IssueTypesController : Controller
    {
        /// <summary>
        /// Injected services; the controller holds no other state, so each request depends only on
        /// its inputs and these collaborators.
        /// </summary>
        private readonly IMapper _mapper;
        private readonly IIssueTypeInteractor _issueTypeInteractor;
        private readonly IApiResponseBuilder _responseBuilder;
        private readonly IUserIdsFactory _userIdsFactory;

        public IssueTypesController(IMapper mapper, IIssueTypeInteractor issueTypeInteractor, IApiResponseBuilder responseBuilder, IUserIdsFactory userIdsFactory)
        {
            _mapper = mapper;
            _issueTypeInteractor = issueTypeInteractor;
            _responseBuilder = responseBuilder;
            _userIdsFactory = userIdsFactory;
        }

        /// <summary>
        /// Gets all IssueTypes
        /// </summary>
        [HttpGet()]
        [SwaggerOperation(Summary = "Get all IssueTypes", OperationId = "GetIssueTypes")]
        [SwaggerResponse(200, "Successfully retrieved IssueTypes.", typeof(PagedIssueTypeResponse))]
        [SwaggerUnauthorized, SwaggerValidationError, SwaggerUnauthenticated]

        public async Task<IActionResult> Get([FromQuery][SwaggerParameter("Specify paging and sorting behavior.")] IssueTypePageAndSortDTO issueTypeFilter)
        {
            var userIds = _userIdsFactory.Create(User.GetCurrentUserId());
            // The query-string DTO maps to the same root filter type as the POST search body, so
            // both endpoints share one interactor path and differ only in what the client can
            // specify.
            var mappedDomainFilter = _mapper.Map<Domain.Models.IssueTypes.IssueTypeRootFilter>(issueTypeFilter);
            var response = await _issueTypeInteractor.Search(mappedDomainFilter, userIds);
            var mappedIssueType = _mapper.Map<IEnumerable<IssueTypeDTO>>(response.Data);

            return _responseBuilder
                .ForRead<IEnumerable<IssueTypeDTO>>()
                .AddData(mappedIssueType)
                .AddInformation(response.Information)
                .AddPaginationData(response.PagingInformation)
                .BuildPagedResult();
        }

        /// <summary>
        /// Gets an IssueType by IID.
        /// </summary>
        [HttpGet("{iid}")]
        [SwaggerOperation(Summary = "Get an IssueType by IID", OperationId = "GetIssueType")]
        [SwaggerResponse(200, "Successfully retrieved the IssueType.", typeof(SingleIssueTypeResponse))]
        [SwaggerUnauthorized, SwaggerValidationError, SwaggerNotFound, SwaggerUnauthenticated]

        public async Task<IActionResult> GetByIid(
            [FromRoute][SwaggerParameter("IID of the IssueType to retrieve.")] int iid)
        {
            var userIds = _userIdsFactory.Create(User.GetCurrentUserId());

            // A single-item lookup is expressed as a search: page 1 with an In match on one value,
            // so GET /IssueTypes/7 becomes Iid In [7]. Page size is not set here and stays at
            // whatever the filter type defaults to.
            var domainFilter = new Domain.Models.IssueTypes.IssueTypeRootFilter
            {
                PageNumber = 1,
                Filter = new()
                {
                    Iid = new() { Type = Domain.Models.Filters.FieldFilters.IntMatchType.In, Values = [iid] }
                }
            };

            var response = await _issueTypeInteractor.Search(domainFilter, userIds);

            // An empty or null result leaves the data null instead of mapping a missing item;
            // otherwise only the first match is mapped and any further rows are dropped.
            var mappedIssueType = response.Data.IsNullOrEmpty()
                ? null
                : _mapper.Map<IssueTypeDTO>(response.Data.FirstOrDefault());

            // Built as a single result without pagination data, since at most one item is
            // returned.
            return _responseBuilder
                .ForRead<IssueTypeDTO>()
                .AddData(mappedIssueType)
                .AddInformation(response.Information)
                .BuildResult();
        }

        /// <summary>
        /// Search for IssueTypes using a search filter.
        /// </summary>
        [HttpPost("Search")]
        [SwaggerOperation(Summary = "Search for IssueTypes using an IssueTypeFilter", OperationId = "SearchForIssueTypes")]
        [SwaggerResponse(200, "Successfully retrieved IssueTypes.", typeof(PagedIssueTypeResponse))]
        [SwaggerUnauthorized, SwaggerValidationError, SwaggerUnauthenticated]

        public async Task<IActionResult> Search([FromBody][SwaggerRequestBody(Required = true, Description = "Specify filtering, paging, and sorting behavior.")] IssueTypeFilterDTO issueTypeFilter)
        {
            var userIds = _userIdsFactory.Create(User.GetCurrentUserId());
            // Filtering, paging and sorting all come from the body here, unlike the GET list
            // endpoint.
            var mappedDomainFilter = _mapper.Map<Domain.Models.IssueTypes.IssueTypeRootFilter>(issueTypeFilter);
            var response = await _issueTypeInteractor.Search(mappedDomainFilter, userIds);
            var mappedIssueType = _mapper.Map<IEnumerable<IssueTypeDTO>>(response.Data);

            return _responseBuilder
                .ForRead<IEnumerable<IssueTypeDTO>>()
                .AddData(mappedIssueType)
                .AddInformation(response.Information)
                .AddPaginationData(response.PagingInformation)
                .BuildPagedResult();
        }

        /// <summary>
        /// Create an IssueType.
        /// </summary>
        [HttpPost]
        [SwaggerOperation(Summary = "Create an IssueType", OperationId = "CreateIssueType")]
        [SwaggerResponse(201, "Successfully created an IssueType.", typeof(CreateIssueTypeResponse))]
        [SwaggerUnauthorized, SwaggerValidationError, SwaggerUnauthenticated]

        public async Task<IActionResult> Create([FromBody][SwaggerRequestBody(Required = true, Description = "Define the IssueType to create.")] CreateIssueTypeDTO createIssueTypeDTO)
        {
            var userIds = _userIdsFactory.Create(User.GetCurrentUserId());
            // No route identifier is involved; the created issue type comes back in the
            // interactor's result and is mapped to IssueTypeDTO inside the builder chain.
            var mappedIssueType = _mapper.Map<Domain.Models.IssueTypes.CreateIssueType>(createIssueTypeDTO);
            var response = await _issueTypeInteractor.Create(mappedIssueType, userIds);

            return _responseBuilder.ForCreate<IssueTypeDTO>().AddData(_mapper.Map<IssueTypeDTO>(response.Data)).AddInformation(response.Information).BuildResult();
        }

        /// <summary>
        /// Updates an IssueType.
        /// </summary>
        [HttpPut("{iid}")]
        [SwaggerOperation(Summary = "Update an IssueType", OperationId = "UpdateIssueType")]
        [SwaggerResponse(201, "Successfully updated an IssueType.", typeof(UpdateIssueTypeResponse))]
        [SwaggerUnauthorized, SwaggerValidationError, SwaggerNotFound, SwaggerUnauthenticated]

        public async Task<IActionResult> Update([FromRoute][SwaggerParameter("IID of the IssueType to update.", Required = true)] int iid, [FromBody][SwaggerRequestBody(Required = true, Description = "Define the desired state of the IssueType.")] UpdateIssueTypeDTO updateIssueTypeDTO)
        {
            var userIds = _userIdsFactory.Create(User.GetCurrentUserId());
            var mappedIssueType = _mapper.Map<Domain.Models.IssueTypes.UpdateIssueType>(updateIssueTypeDTO);

            // Assigned after mapping so the route iid replaces anything the mapper produced from
            // the body; for PUT /IssueTypes/5 the domain update always carries Id 5.
            mappedIssueType.Id = iid;

            var response = await _issueTypeInteractor.Update(mappedIssueType, userIds);

            // ForUpdate selects the update shape of the response; the data is the interactor's
            // result mapped back to the API model.
            return _responseBuilder.ForUpdate<IssueTypeDTO>().AddData(_mapper.Map<IssueTypeDTO>(response.Data)).AddInformation(response.Information).BuildResult();
        }


        /// <summary>
        /// Delete a IssueType.
        /// </summary>
        [HttpDelete("{iid}")]
        [BlockWhenNotInDevelopment]
        [SwaggerOperation(Summary = "Delete an IssueType", OperationId = "DeleteIssueType")]
        [SwaggerResponse(200, "Delete was successful.", typeof(DeleteIssueTypeResponse))]
        [SwaggerUnauthorized, SwaggerUnauthenticated, SwaggerValidationError, SwaggerNotFound]

        public async Task<IActionResult> Delete([FromRoute] int iid)
        {
            var userIds = _userIdsFactory.Create(User.GetCurrentUserId());
            // Only the iid and the caller's identity are passed; no request body is read.
            var response = await _issueTypeInteractor.Delete(iid, userIds);

            // The response data echoes the route iid rather than anything returned by the
            // interactor.
            return _responseBuilder.ForDelete<int>().AddData(iid).AddInformation(response.Information).BuildResult();
        }


    }
}
