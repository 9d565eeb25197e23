/*
 * Exposes service levels over HTTP through list, fetch-by-IID, search, create, update and delete
 * actions. Each action reads the caller's id from the request principal and turns it into a
 * user-ids object through the factory. It then maps the incoming DTO or route value to a domain
 * filter or model with AutoMapper and passes both to the interactor. Returned domain data is
 * mapped back to ServiceLevelDTO, while the result's Information, plus paging information for list
 * reads, goes to the response builder, which produces the IActionResult. The injected services are
 * the only state the actions share.
 */
using AutoMapper;
using Obverel.ApiV2.Core.Authentication;
using Obverel.ApiV2.Site.Extensions.Attributes;
using Obverel.ApiV2.Site.Models;
using Obverel.ApiV2.Site.Models.DTO.ServiceLevels;
using Obverel.ApiV2.Site.Models.Interfaces;
using Obverel.Domain.Business.SLA.Interfaces;
using Obverel.Domain.Business.Users.Factories.Interfaces;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.SLA.ServiceLevels;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Controllers
{
    /// <summary>
    /// The route template "[controller]" resolves to "ServiceLevels" because ASP.NET Core drops the
    /// Controller suffix, and ApiController turns model-binding validation failures into automatic
    /// 400 responses before an action body runs.
    /// </summary>
    [SwaggerTag]
    [ApiController]
    [Route("[controller]")]
    public class ServiceLevelsController : Controller
    {
        /// <summary>
        /// Converts API DTOs into domain filters and models on the way in, and domain results into
        /// ServiceLevelDTO on the way out.
        /// </summary>
        private readonly IMapper _mapper;

        /// <summary>
        /// Every call to this interactor receives the caller's user-ids object along with the
        /// filter, model or id.
        /// </summary>
        private readonly IServiceLevelInteractor _serviceLevelInteractor;

        private readonly IApiResponseBuilder _responseBuilder;
        /// <summary>
        /// Builds the user-ids object from the single current user id, once per request in every
        /// action.
        /// </summary>
        private readonly IUserIdsFactory _userIdsFactory;

        public ServiceLevelsController(
            IMapper mapper,
            IServiceLevelInteractor serviceLevelInteractor,
            IApiResponseBuilder responseBuilder,
            IUserIdsFactory userIdsFactory)
        {
            this._mapper = mapper;
            this._serviceLevelInteractor = serviceLevelInteractor;
            this._responseBuilder = responseBuilder;
            this._userIdsFactory = userIdsFactory;
        }

        /// <summary>
        /// Lists service levels using only paging and sorting taken from the query string; unlike
        /// Search, no filter criteria can be given here.
        /// </summary>
        [HttpGet]
        [BlockWhenNotInDevelopment]
        [SwaggerOperation(
            Summary = "Get all Service Levels",
            OperationId = "GetServiceLevels")]
        [SwaggerResponse(StatusCodes.Status200OK,"Successfully retrieved service levels.", typeof(PagedServiceLevelResponse))]
        [SwaggerUnauthorized]
        [SwaggerValidationError]
        [SwaggerUnauthenticated]
        public async Task<IActionResult> Get(
            [FromQuery, SwaggerParameter("Specify paging and sorting behavior.")] 
        ServiceLevelPageAndSortDTO serviceLevelFilter)
        {
            // The id is read from the claims principal of the current request, so the same
            // controller instance never carries one caller's id into another call.
            var userId = User.GetCurrentUserId();
            var userIds = _userIdsFactory.Create(userId);

            var serviceLevelRootFilter = _mapper.Map<ServiceLevelRootFilter>(serviceLevelFilter);

            var results = await _serviceLevelInteractor.Search(serviceLevelRootFilter, userIds);

            // Only Data is mapped; Information and PagingInformation pass to the builder
            // unchanged.
            var serviceLevelDTOs = _mapper.Map<IEnumerable<ServiceLevelDTO>>(results.Data);

            // BuildPagedResult is used here because pagination data was added; single-item actions
            // call BuildResult instead.
            return _responseBuilder
                .ForRead<IEnumerable<ServiceLevelDTO>>()
                .AddData(serviceLevelDTOs)
                .AddInformation(results.Information)
                .AddPaginationData(results.PagingInformation)
                .BuildPagedResult();
        }

        /// <summary>
        /// Fetches one service level by reusing the interactor's Search rather than a separate
        /// lookup method.
        /// </summary>
        [HttpGet("{iid}")]
        [BlockWhenNotInDevelopment]
        [SwaggerOperation(
            Summary = "Get a service level by IID",
            OperationId = "GetServiceLevel")]
        [SwaggerResponse(StatusCodes.Status200OK,"Successfully retrieved the service level.", typeof(SingleServiceLevelResponse))]
        [SwaggerUnauthorized]
        [SwaggerValidationError]
        [SwaggerNotFound]
        [SwaggerUnauthenticated]
        public async Task<IActionResult> GetByIid(
            [FromRoute, SwaggerParameter("IID of the Service Level to retrieve.")] 
        int iid)
        {
            var userId = User.GetCurrentUserId();
            var userIds = _userIdsFactory.Create(userId);

            // The filter is built by hand to match exactly one id: for iid 42, the Id filter is
            // type One with Values {42}, and PageNumber 1 makes the match land on the first page
            // of results.
            var serviceLevelFilter = new ServiceLevelRootFilter
            {
                Filter = new ServiceLevelFilter()
                {
                    Id = new IntFilter()
                    {
                        Type = IntMatchType.One,
                        Values = new List<int> { iid }
                    },
                },
                PageNumber = 1
            };

            // The interactor's paging information is not passed on, because this action returns a
            // single item.
            var result = await _serviceLevelInteractor.Search(serviceLevelFilter, userIds);

            // When the search returns null or an empty set, the data becomes null and the builder
            // decides the response; if several items came back, only the first would be mapped.
            ServiceLevelDTO? serviceLevelDTO = !result.Data.IsNullOrEmpty()
                ? _mapper.Map<ServiceLevelDTO>(result.Data.FirstOrDefault())
                : null;

            return _responseBuilder
                .ForRead<ServiceLevelDTO>()
                .AddData(serviceLevelDTO)
                .AddInformation(result.Information)
                .BuildResult();
        }

        /// <summary>
        /// Same pipeline as the GET list, but the body can carry filtering criteria as well as
        /// paging and sorting, which is why it is a POST.
        /// </summary>
        [HttpPost("Search")]
        [BlockWhenNotInDevelopment]
        [SwaggerOperation(
            Summary = "Search for service levels using a ServiceLevelFilter",
            OperationId = "SearchForServiceLevels")]
        [SwaggerResponse(
            StatusCodes.Status200OK, 
            "Successfully retrieved service levels.", 
            typeof(PagedServiceLevelResponse))]
        [SwaggerUnauthorized]
        [SwaggerValidationError]
        [SwaggerUnauthenticated]
        public async Task<IActionResult> Search(
            [FromBody,
                SwaggerRequestBody(Required = true, Description = "Specify filtering, paging, and sorting behavior.")]
            ServiceLevelFilterDTO serviceLevelFilter)
        {
            var userId = User.GetCurrentUserId();
            var userIds = _userIdsFactory.Create(userId);

            var serviceLevelRootFilter = _mapper.Map<ServiceLevelRootFilter>(serviceLevelFilter);

            var results = await _serviceLevelInteractor.Search(serviceLevelRootFilter, userIds);

            var serviceLevelDTOs = _mapper.Map<IEnumerable<ServiceLevelDTO>>(results.Data);

            return _responseBuilder
                .ForRead<IEnumerable<ServiceLevelDTO>>()
                .AddData(serviceLevelDTOs)
                .AddInformation(results.Information)
                .AddPaginationData(results.PagingInformation)
                .BuildPagedResult();
        }

        /// <summary>
        /// Creates a service level; the documented success status is 201.
        /// </summary>
        [HttpPost]
        [BlockWhenNotInDevelopment]
        [SwaggerOperation(
            Summary = "Create a Service Level",
            OperationId = "CreateServiceLevel")]
        [SwaggerResponse(StatusCodes.Status201Created, "Successfully created the service level.", typeof(CreateServiceLevelResponse))]
        [SwaggerUnauthorized]
        [SwaggerValidationError]
        [SwaggerUnauthenticated]
        public async Task<IActionResult> Create(
            [FromBody, 
                SwaggerRequestBody(Required = true, Description = "Define the Service Level to create.")] 
        CreateServiceLevelDTO createServiceLevel)
        {
            var userId = User.GetCurrentUserId();
            var userIds = _userIdsFactory.Create(userId);

            // The create DTO is mapped to ServiceLevelBase, the type the interactor's Create
            // takes.
            var serviceLevelBase = _mapper.Map<ServiceLevelBase>(createServiceLevel);

            var result = await _serviceLevelInteractor.Create(serviceLevelBase, userIds);

            // The interactor's returned entity, not the request body, is mapped into the response,
            // so values filled in during creation reach the client.
            return _responseBuilder
                .ForCreate<ServiceLevelDTO>()
                .AddData(_mapper.Map<ServiceLevelDTO>(result.Data))
                .AddInformation(result.Information)
                .BuildResult();
        }

        /// <summary>
        /// Updates the service level named in the route with the fields in the body.
        /// </summary>
        [HttpPut("{iid}")]
        [BlockWhenNotInDevelopment]
        [SwaggerOperation(
            Summary = "Update a Service Level",
            OperationId = "UpdateServiceLevel")]
        [SwaggerResponse(StatusCodes.Status201Created, "Successfully updated the service level.", typeof(UpdateServiceLevelResponse))]
        [SwaggerUnauthorized]
        [SwaggerValidationError]
        [SwaggerNotFound]
        [SwaggerUnauthenticated]
        public async Task<IActionResult> Update(
            [FromRoute, SwaggerParameter("IID of the Service Level to update.")] 
            int iid,
            [FromBody, 
                SwaggerRequestBody(Required = true, Description = "Service Level to update.")] 
            UpdateServiceLevelDTO updateServiceLevel)
        {
            var userId = User.GetCurrentUserId();
            var userIds = _userIdsFactory.Create(userId);

            var updateServiceLevelItem = _mapper.Map<UpdateServiceLevel>(updateServiceLevel);
            // The route value overwrites any Id the mapper produced, so the URL alone picks the
            // record: PUT /ServiceLevels/7 updates id 7 whatever the body holds.
            updateServiceLevelItem.Id = iid;

            var result = await _serviceLevelInteractor.Update(updateServiceLevelItem, userIds);

            // The response carries the interactor's updated entity mapped to ServiceLevelDTO.
            return _responseBuilder
                .ForUpdate<ServiceLevelDTO>()
                .AddData(_mapper.Map<ServiceLevelDTO>(result.Data))
                .AddInformation(result.Information)
                .BuildResult();
        }

        /// <summary>
        /// Deletes by route IID and reports the outcome through the interactor's Information.
        /// </summary>
        [HttpDelete("{iid}")]
        [BlockWhenNotInDevelopment]
        [SwaggerOperation(
            Summary = "Delete a Service Level",
            OperationId = "DeleteServiceLevel")]
        [SwaggerResponse(StatusCodes.Status200OK, "Delete was successful.", typeof(DeleteServiceLevelResponse))]
        [SwaggerUnauthorized]
        [SwaggerUnauthenticated]
        [SwaggerValidationError]
        [SwaggerNotFound]
        public async Task<IActionResult> Delete([FromRoute] int iid)
        {
            var userId = User.GetCurrentUserId();
            var userIds = _userIdsFactory.Create(userId);

            // Only the result's Information is used; its Data is not read.
            var result = await _serviceLevelInteractor.Delete(iid, userIds);

            // The response data is the route iid itself, echoed back as an int rather than a
            // mapped DTO.
            return _responseBuilder
                .ForDelete<int>()
                .AddData(iid)
                .AddInformation(result.Information)
                .BuildResult();
        }
    }
}
