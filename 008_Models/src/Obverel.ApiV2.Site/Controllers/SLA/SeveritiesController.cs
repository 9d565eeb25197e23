/*
 * Serves HTTP endpoints that list, look up, search, create, update and delete severities. Every
 * action follows the same path. It builds the caller's user IDs from the authenticated user and
 * maps the request DTO into a domain object with AutoMapper. It passes both to the severity
 * interactor, maps the returned data back into DTOs, and hands that data plus the interactor's
 * information to the response builder. The builder is chosen per kind of operation: ForRead,
 * ForCreate, ForUpdate or ForDelete. List and search end with BuildPagedResult and carry the
 * interactor's paging information, while single-item actions end with BuildResult.
 */
using AutoMapper;
using Obverel.ApiV2.Core.Authentication;
using Obverel.ApiV2.Site.Extensions.Attributes;
using Obverel.ApiV2.Site.Models;
using Obverel.ApiV2.Site.Models.DTO.Severities;
using Obverel.ApiV2.Site.Models.Interfaces;
using Obverel.Domain.Business.SLA.Interfaces;
using Obverel.Domain.Business.Users.Factories.Interfaces;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.SLA.Severities;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Controllers
{   
    /// <summary>
    /// API for working with Severities.
    /// </summary>
    [SwaggerTag]
    [ApiController]
    [Route("[controller]")]
    public class SeveritiesController : Controller
    {
        /// <summary>
        /// All four services come in through the constructor and are shared by every action; being
        /// readonly, none is replaced after construction, and the controller keeps no other state
        /// between requests.
        /// </summary>
        private readonly IMapper _mapper;
        private readonly ISeverityInteractor _severityInteractor;
        private readonly IApiResponseBuilder _responseBuilder;
        private readonly IUserIdsFactory _userIdsFactory;

        /// <summary>
        /// Initialize an instance of the severity controller.
        /// </summary>
        /// <param name="mapper"></param>
        /// <param name="severityInteractor"></param>
        /// <param name="responseBuilder"></param>
        public SeveritiesController(IMapper mapper, ISeverityInteractor severityInteractor, IApiResponseBuilder responseBuilder, IUserIdsFactory userIdsFactory)
        {
            _mapper = mapper;
            _severityInteractor = severityInteractor;
            _responseBuilder = responseBuilder;
            _userIdsFactory = userIdsFactory;
        }

        /// <summary>
        /// Get all severities.
        /// </summary>
        /// <param name="severityFilter">Specify paging and sorting behavior.</param>
        /// <returns>A collection of severities.</returns>
        [HttpGet]
        [SwaggerOperation(OperationId = "GetSeverities", Summary = "Get all severities")]
        [SwaggerResponse(200, "Successfully retrieved severities.", typeof(PagedSeverityResponse))]
        [SwaggerUnauthorized]
        [SwaggerValidationError]
        [SwaggerUnauthenticated]
        public async Task<IActionResult> Get([FromQuery][SwaggerParameter("Specify paging and sorting behavior.")] SeverityPageAndSortDTO severityFilter)
        {
            // Each action first builds the user IDs from the current user's ID and passes them
            // with the interactor call, so the interactor receives the caller's identity for every
            // operation.
            var userIds = _userIdsFactory.Create(User.GetCurrentUserId());
            // Query-string paging and sorting values are mapped into the same SeverityRootFilter
            // type that the POST Search endpoint builds, so both listing routes end in the same
            // interactor Search call.
            var filter = _mapper.Map<SeverityRootFilter>(severityFilter);
            var searchResults = await _severityInteractor.Search(filter, userIds);
            // Only the Data collection is converted to DTOs; Information and PagingInformation go
            // to the builder unchanged.
            var severityDTOs = _mapper.Map<IEnumerable<SeverityDTO>>(searchResults.Data);

            // BuildPagedResult is used here because pagination data was added; the single-item
            // actions below use BuildResult and add no paging information.
            return _responseBuilder
                .ForRead<IEnumerable<SeverityDTO>>()
                .AddData(severityDTOs)
                .AddInformation(searchResults.Information)
                .AddPaginationData(searchResults.PagingInformation)
                .BuildPagedResult();
        }

        /// <summary>
        /// Get a severity by IID.
        /// </summary>
        /// <param name="iid">IID of the severity to retrieve.</param>
        /// <returns>A severity matching the given IID.</returns>
        [HttpGet("{iid}")]
        [SwaggerOperation(OperationId = "GetSeverity", Summary = "Get a severity by IID")]
        [SwaggerResponse(200, "Successfully retrieved the severity.", typeof(SingleSeverityResponse))]
        [SwaggerUnauthorized]
        [SwaggerValidationError]
        [SwaggerNotFound]
        [SwaggerUnauthenticated]
        public async Task<IActionResult> GetByIid([FromRoute][SwaggerParameter("IID of the severity to retrieve.")] int iid)
        {
            var userIds = _userIdsFactory.Create(User.GetCurrentUserId());

            // Builds a filter that matches one ID exactly and asks for page 1. For example, iid 42
            // becomes an Equals match on the values [42]. Page size and sorting are left unset
            // here.
            var filter = new SeverityRootFilter
            {
                Filter = new SeverityFilter
                {
                    Id = new IntFilter
                    {
                        Type = IntMatchType.Equals,
                        Values = [iid]
                    }
                },
                PageNumber = 1     // Start with page 1
            };

            // The lookup by IID goes through the general Search call rather than a separate fetch
            // method, so the same user IDs and filtering path apply as for listing.
            var searchResult = await _severityInteractor.Search(filter, userIds);
            // When the search returns no items, the DTO stays null instead of mapping a missing
            // element. The builder then receives null data together with whatever information the
            // interactor reported. Otherwise the first returned item is mapped.
            var severityDTO = searchResult.Data.IsNullOrEmpty()
                ? null
                : _mapper.Map<SeverityDTO>(searchResult.Data.FirstOrDefault());

            // Returns a single, unpaged result, so the search's paging information is not passed
            // on.
            return _responseBuilder
                .ForRead<SeverityDTO>()
                .AddData(severityDTO)
                .AddInformation(searchResult.Information)
                .BuildResult();
        }

        /// <summary>
        /// Search for severities using a SeverityFilter.
        /// </summary>
        /// <param name="severityFilter">Specify filtering, paging, and sorting behavior.</param>
        /// <returns>Severities matching the filter.</returns>
        [HttpPost("Search")]
        [SwaggerOperation(OperationId = "SearchForSeverities", Summary = "Search for severities using a SeverityFilter")]
        [SwaggerResponse(200, "Successfully retrieved severities.", typeof(PagedSeverityResponse))]
        [SwaggerUnauthorized]
        [SwaggerValidationError]
        [SwaggerUnauthenticated]
        public async Task<IActionResult> Search([FromBody][SwaggerRequestBody("Specify filtering, paging, and sorting behavior.", Required = true)] SeverityFilterDTO severityFilter)
        {
            // Unlike Get, this action reads a full filter DTO from the request body, so filtering
            // conditions as well as paging and sorting reach the mapped root filter.
            var userIds = _userIdsFactory.Create(User.GetCurrentUserId());
            var filter = _mapper.Map<SeverityRootFilter>(severityFilter);
            var searchResults = await _severityInteractor.Search(filter, userIds);
            var severityDTOs = _mapper.Map<IEnumerable<SeverityDTO>>(searchResults.Data);

            return _responseBuilder
                .ForRead<IEnumerable<SeverityDTO>>()
                .AddData(severityDTOs)
                .AddInformation(searchResults.Information)
                .AddPaginationData(searchResults.PagingInformation)
                .BuildPagedResult();
        }

        /// <summary>
        /// Create a severity.
        /// </summary>
        /// <param name="createSeverityDTO">Define the severity to create.</param>
        /// <returns>The created severity.</returns>
        [HttpPost]
        [SwaggerOperation(OperationId = nameof(CreateSeverity), Summary = "Create a severity")]
        [SwaggerResponse(201, "Successfully created a severity.", typeof(CreateSeverityResponse))]
        [SwaggerUnauthorized]
        [SwaggerValidationError]
        [SwaggerUnauthenticated]
        public async Task<IActionResult> Create([FromBody][SwaggerRequestBody("Define the severity to create.", Required = true)] CreateSeverityDTO createSeverityDTO)
        {
            var userIds = _userIdsFactory.Create(User.GetCurrentUserId());
            // The create DTO becomes the domain CreateSeverity. The response is built from the
            // interactor's returned Data, not from the request, so it reflects the severity as the
            // interactor reports it.
            var createSeverity = _mapper.Map<CreateSeverity>(createSeverityDTO);
            var createResult = await _severityInteractor.Create(createSeverity, userIds);
            var severityDTO = _mapper.Map<SeverityDTO>(createResult.Data);

            // ForCreate marks this as a creation response, matching the 201 declared in the
            // Swagger attributes.
            return _responseBuilder
                .ForCreate<SeverityDTO>()
                .AddData(severityDTO)
                .AddInformation(createResult.Information)
                .BuildResult();
        }

        /// <summary>
        /// Update a severity.
        /// </summary>
        /// <param name="iid">IID of the severity to update.</param>
        /// <param name="updateSeverityDTO">Define the desired state of the severity.</param>
        /// <returns>The updated severity.</returns>
        [HttpPut("{iid}")]
        [SwaggerOperation(OperationId = nameof(UpdateSeverity), Summary = "Update a severity")]
        [SwaggerResponse(201, "Successfully updated a severity.", typeof(UpdateSeverityResponse))]
        [SwaggerUnauthorized]
        [SwaggerValidationError]
        [SwaggerNotFound]
        [SwaggerUnauthenticated]
        public async Task<IActionResult> Update([FromRoute][SwaggerParameter("IID of the severity to update.", Required = true)] int iid, [FromBody][SwaggerRequestBody("Define the desired state of the severity.", Required = true)] UpdateSeverityDTO updateSeverityDTO)
        {
            var userIds = _userIdsFactory.Create(User.GetCurrentUserId());
            // The body is mapped first because the mapping creates the UpdateSeverity object; only
            // then can its Id be set.
            var updateSeverity = _mapper.Map<UpdateSeverity>(updateSeverityDTO);
            // The route IID overwrites any Id the mapping produced, so the path alone decides
            // which severity is updated. For example, PUT /Severities/7 with a body carrying
            // another Id still updates 7.
            updateSeverity.Id = iid;  // Map parameter id to updateSeverity id.
            var updateResult = await _severityInteractor.Update(updateSeverity, userIds);
            // As with create, the response shows the interactor's returned Data rather than the
            // submitted DTO.
            var severityDTO = _mapper.Map<SeverityDTO>(updateResult.Data);

            return _responseBuilder
                .ForUpdate<SeverityDTO>()
                .AddData(severityDTO)
                .AddInformation(updateResult.Information)
                .BuildResult();
        }

        /// <summary>
        /// Delete a severity.
        /// </summary>
        /// <param name="iid">IID of the severity to delete.</param>
        /// <returns>The deleted severity.</returns>
        [HttpDelete("{iid}")]
        [BlockWhenNotInDevelopment]
        [SwaggerOperation(OperationId = "DeleteSeverity", Summary = "Delete a severity")]
        [SwaggerResponse(200, "Delete was successful.", typeof(DeleteSeverityResponse))]
        [SwaggerUnauthorized]
        [SwaggerUnauthenticated]
        [SwaggerValidationError]
        [SwaggerNotFound]
        public async Task<IActionResult> Delete([FromRoute] int iid)
        {
            var userIds = _userIdsFactory.Create(User.GetCurrentUserId());
            // Only the IID and the user IDs are sent; the interactor's Data is not used, and only
            // its Information is read below.
            var result = await _severityInteractor.Delete(iid, userIds);

            // The response data is the requested IID echoed back. Any detail about the outcome
            // reaches the caller only through the interactor's Information.
            return _responseBuilder
                .ForDelete<int>()
                .AddData(iid)
                .AddInformation(result.Information)
                .BuildResult();
        }
    }
}
