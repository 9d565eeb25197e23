/*
 * Exposes HTTP endpoints that list, fetch, search, create, update and delete subtypes, each pinned
 * to SubtypeLevel.SubType1. Every action takes the same path: build the caller's id set from the
 * authenticated user, use AutoMapper to turn the request DTO or route value into a domain model or
 * SubtypeRootFilter, call the matching ISubtypeInteractor method, then map the result back to
 * SubtypeDTO. The result and the service's information messages go to the fluent
 * IApiResponseBuilder. The interactor takes a level argument, so passing SubType1 on each call is
 * what limits this controller to that level. List endpoints add paging data and finish with
 * BuildPagedResult; single-item endpoints finish with BuildResult.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Obverel.ApiV2.Core.Authentication;
using Obverel.ApiV2.Site.Extensions.Attributes;
using Obverel.ApiV2.Site.Models;
using Obverel.ApiV2.Site.Models.DTO.Subtypes;
using Obverel.ApiV2.Site.Models.Interfaces;
using Obverel.Domain.Business.Subtypes.Interfaces;
using Obverel.Domain.Business.Users.Factories.Interfaces;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Subtypes;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Controllers
{
    /// <summary>
    /// Routed at the controller name, so every action below hangs off the "Subtypes1" path;
    /// ApiController enables automatic model-state validation and binding-source inference.
    /// </summary>
    [ApiController]
	[Route("[controller]")]
	[SwaggerTag]
    public class Subtypes1Controller : Controller
    {
        /// <summary>
        /// Converts between the API DTOs and the domain models and filters, in both directions.
        /// </summary>
        private readonly IMapper _mapper;
        /// <summary>
        /// The level-agnostic service that does the actual search, create, update and delete work.
        /// </summary>
        private readonly ISubtypeInteractor _subtype1Interactor;
        /// <summary>
        /// Builds the HTTP result for each action, choosing read, create, update or delete handling
        /// through its For... methods.
        /// </summary>
        private readonly IApiResponseBuilder _responseBuilder;
        /// <summary>
        /// Turns the authenticated user's id into the id set that every interactor call requires.
        /// </summary>
        private readonly IUserIdsFactory _userIdsFactory;


        /// <summary>
        /// All four dependencies come from dependency injection and are stored without any checks.
        /// </summary>
        public Subtypes1Controller(
            IMapper mapper,
            ISubtypeInteractor subtype1Interactor,
            IApiResponseBuilder responseBuilder,
            IUserIdsFactory userIdsFactory)
        {
            _mapper = mapper;
            _subtype1Interactor = subtype1Interactor;
            _responseBuilder = responseBuilder;
            _userIdsFactory = userIdsFactory;
        }

        /// <summary>
        /// Get all Subtypes1.
        /// </summary>
        /// <param name="subtype1Filter">Specify paging and sorting behavior.</param>
        /// <returns>Subtype1 array.</returns>
        [HttpGet]
        [SwaggerOperation(
            Summary = "Get all Subtypes1",
            OperationId = "GetSubtypes1")]
        [SwaggerResponse(StatusCodes.Status200OK, "Successfully retrieved Subtypes1.", typeof(PagedSubtypeResponse))]
        [SwaggerUnauthorized]
        [SwaggerValidationError]
        [SwaggerUnauthenticated]
        public async Task<IActionResult> Get(
            [FromQuery][SwaggerParameter("Specify paging and sorting behavior.")] SubtypePageAndSortDTO subtype1Filter)
        {
            // Resolved first because every interactor call needs the caller's identity.
            var currentUserIds = _userIdsFactory.Create(User.GetCurrentUserId());
            // Query-string paging and sorting become the domain root filter; no field filter is
            // added here, so only the level narrows the results.
            var serviceLayerFilter = _mapper.Map<SubtypeRootFilter>(subtype1Filter);

            // The level argument keeps this shared search to SubType1 records.
            var serviceLayerResponse = await _subtype1Interactor.Search(
                serviceLayerFilter,
                SubtypeLevel.SubType1,
                currentUserIds);

            // Maps the whole page of domain results to DTOs in one call.
            var subtype1DTOs = _mapper.Map<IEnumerable<SubtypeDTO>>(serviceLayerResponse.Data);

            // Paging information from the service is passed through so the caller can request
            // further pages.
            return _responseBuilder
                .ForRead<IEnumerable<SubtypeDTO>>()
                .AddData(subtype1DTOs)
                .AddInformation(serviceLayerResponse.Information)
                .AddPaginationData(serviceLayerResponse.PagingInformation)
                .BuildPagedResult();
        }

        /// <summary>
        /// Get a subtype1 by IID
        /// </summary>
        /// <param name="iid">
        /// IID of the subtype1 to retrieve.
        /// </param>
        /// <returns>
        /// A Subtype DTO.
        /// </returns>
        [HttpGet("{iid}")]
        [SwaggerOperation(
            Summary = "Get a subtype1 by IID",
            OperationId = "GetSubtype1")]
        [SwaggerResponse(StatusCodes.Status200OK, "Successfully retrieved the subtype1.", typeof(SingleSubtypeResponse))]
        [SwaggerUnauthorized]
        [SwaggerValidationError]
        [SwaggerNotFound]
        [SwaggerUnauthenticated]
        public async Task<IActionResult> GetByIid(
            [FromRoute][SwaggerParameter("IID of the subtype1 to retrieve.")] int iid)
        {
            // Same identity step as the list endpoints.
            var currentUserIds = _userIdsFactory.Create(User.GetCurrentUserId());
            // Reuses the general search with an include filter on one id. For example, iid 7
            // yields a filter matching only 7, asking for page 1.
            var serviceLayerFilter = new SubtypeRootFilter()
            {
                Filter = new SubtypeFilter
                {
                    Iid = new IntFilter
                    {
                        Type = IntMatchType.Include,
                        Values = new List<int>() { iid },
                    },
                },
                PageNumber = 1,
            };

            var serviceLayerResponse = await _subtype1Interactor.Search(
                serviceLayerFilter,
                SubtypeLevel.SubType1,
                currentUserIds);

            // An empty or null Data gives a null DTO; otherwise only the first match is mapped,
            // because an include filter on a single id should match at most one record.
            var subtype1DTO = serviceLayerResponse.Data.IsNullOrEmpty()
                ? null
                : _mapper.Map<SubtypeDTO>(serviceLayerResponse.Data.FirstOrDefault());

            // Single-item read: no paging data is added, and a null DTO is handed to the builder
            // unchanged.
            return _responseBuilder
                .ForRead<SubtypeDTO>()
                .AddData(subtype1DTO)
                .AddInformation(serviceLayerResponse.Information)
                .BuildResult();
        }

        /// <summary>
        /// Search for Subtypes1 using a subtype1Filter
        /// </summary>
        /// <param name="subtype1Filter">Specify filtering, paging, and sorting behavior.</param>
        /// <returns>Subtype1 array.</returns>
        [HttpPost("Search")]
        [SwaggerOperation(
            Summary = "Search for Subtypes1 using a subtype1Filter",
            OperationId = "SearchForSubtypes1")]
        [SwaggerResponse(StatusCodes.Status200OK, "Successfully retrieved Subtypes1.", typeof(PagedSubtypeResponse))]
        [SwaggerUnauthorized]
        [SwaggerValidationError]
        [SwaggerUnauthenticated]
        public async Task<IActionResult> Search(
            [FromBody][SwaggerRequestBody(Description = "Specify filtering, paging, and sorting behavior.", Required = true)] SubtypeFilterDTO subtype1Filter)
        {
            var currentUserIds = _userIdsFactory.Create(User.GetCurrentUserId());

            // Unlike Get, this filter comes from the request body and can carry field filters as
            // well as paging and sorting.
            var serviceLayerFilter = _mapper.Map<SubtypeRootFilter>(subtype1Filter);

            // The body filter is combined with the fixed SubType1 level, so a client cannot use
            // this endpoint to reach other levels.
            var serviceLayerResponse = await _subtype1Interactor.Search(
                serviceLayerFilter,
                SubtypeLevel.SubType1,
                currentUserIds);

            var subtype1DTOs = _mapper.Map<IEnumerable<SubtypeDTO>>(serviceLayerResponse.Data);

            // Same paged response shape as Get, so both list endpoints return identical envelopes.
            return _responseBuilder
                .ForRead<IEnumerable<SubtypeDTO>>()
                .AddData(subtype1DTOs)
                .AddInformation(serviceLayerResponse.Information)
                .AddPaginationData(serviceLayerResponse.PagingInformation)
                .BuildPagedResult();
        }

        /// <summary>
        /// Create a subtype1
        /// </summary>
        /// <param name="createSubtypeDTO">
        /// Define the subtype1 to create.
        /// </param>
        [HttpPost]
        [SwaggerOperation(
            Summary = "Create a subtype1",
            OperationId = "CreateSubtype1")]
        [SwaggerResponse(StatusCodes.Status201Created, "Successfully created a subtype1.", typeof(CreateSubtypeResponse))]
        [SwaggerUnauthorized]
        [SwaggerValidationError]
        [SwaggerUnauthenticated]
        public async Task<IActionResult> Create(
            [FromBody][SwaggerRequestBody(Description = "Define the subtype1 to create.", Required = true)] CreateSubtypeDTO createSubtypeDTO)
        {
            var currentUserIds = _userIdsFactory.Create(User.GetCurrentUserId());
            // The fully qualified name picks the domain CreateSubType model as the mapping target.
            var serviceLayerModel = _mapper.Map<global::Obverel.Domain.Models.Subtypes.CreateSubType>(createSubtypeDTO);
            // Set after mapping so the level is always SubType1, whatever the mapped DTO
            // contained.
            serviceLayerModel.Level = SubtypeLevel.SubType1;
            // The interactor receives the caller's ids along with the model.
            var serviceLayerResponse = await _subtype1Interactor.Create(serviceLayerModel, currentUserIds);

            // The created domain object is mapped back to SubtypeDTO for the create response.
            return _responseBuilder
                .ForCreate<SubtypeDTO>()
                .AddData(_mapper.Map<SubtypeDTO>(serviceLayerResponse.Data))
                .AddInformation(serviceLayerResponse.Information)
                .BuildResult();
        }

        /// <summary>
        /// Update a subtype1
        /// </summary>
        /// <param name="iid">
        /// IID of the subtype1 to update.
        /// </param>
        /// <param name="updateSubtypeDTO">
        /// Define the desired state of the subtype1.
        /// </param>
        [HttpPut("{iid}")]
        [SwaggerOperation(
            Summary = "Update a subtype1",
            OperationId = "UpdateSubtype1")]
        [SwaggerResponse(StatusCodes.Status201Created, "Successfully updated a subtype1.", typeof(UpdateSubtypeResponse))]
        [SwaggerUnauthorized]
        [SwaggerValidationError]
        [SwaggerNotFound]
        [SwaggerUnauthenticated]
        public async Task<IActionResult> Update(
            [FromRoute][SwaggerParameter("IID of the subtype1 to update.", Required = true)] int iid,
            [FromBody][SwaggerRequestBody(Description = "Define the desired state of the subtype1.", Required = true)] UpdateSubtypeDTO updateSubtypeDTO)
        {
            var currentUserIds = _userIdsFactory.Create(User.GetCurrentUserId());
            // Maps the body to the domain update model before the route-bound values are applied.
            var serviceLayerModel = _mapper.Map<global::Obverel.Domain.Models.Subtypes.UpdateSubtype>(updateSubtypeDTO);
            // The route iid overrides any id the mapping produced, so the URL decides which record
            // is updated.
            serviceLayerModel.Id = iid;
            // As in Create, the level is forced after mapping.
            serviceLayerModel.Level = SubtypeLevel.SubType1;
            var serviceLayerResponse = await _subtype1Interactor.Update(serviceLayerModel, currentUserIds);

            // Returns the updated state mapped back to SubtypeDTO.
            return _responseBuilder
                .ForUpdate<SubtypeDTO>()
                .AddData(_mapper.Map<SubtypeDTO>(serviceLayerResponse.Data))
                .AddInformation(serviceLayerResponse.Information)
                .BuildResult();
        }


        /// <summary>
        /// Delete a subtype1
        /// </summary>
        /// <param name="iid">
        /// Iid of the subtype1 to delete
        /// </param>
        /// <returns>
        /// Returns generic information about the performed operation
        /// </returns>
        [HttpDelete("{iid}")]
		[BlockWhenNotInDevelopment]
        [SwaggerOperation(
            Summary = "Delete a subtype1",
            OperationId = "DeleteSubtype1")]
        [SwaggerResponse(StatusCodes.Status200OK, "Delete was successful.", typeof(DeleteSubtypeResponse))]
        [SwaggerUnauthorized]
        [SwaggerUnauthenticated]
        [SwaggerValidationError]
        [SwaggerNotFound]
        public async Task<IActionResult> Delete([FromRoute] int iid)
        {
            var currentUserIds = _userIdsFactory.Create(User.GetCurrentUserId());

            // Deletes by id and level together, so the call is scoped to SubType1.
            var serviceLayerResponse = await _subtype1Interactor.Delete(iid, SubtypeLevel.SubType1, currentUserIds);

			// The response data is the requested iid echoed back rather than anything taken from
			// the service's Data; only the information messages come from the service.
			return _responseBuilder
				.ForDelete<int>()
				.AddData(iid)
                .AddInformation(serviceLayerResponse.Information)
                .BuildResult();
		}
    }
}
