/*
 * Serves HTTP endpoints that list, fetch, search, create, update and delete substatuses. Each
 * action follows the same path. It builds a user-id object from the caller's claims, maps the
 * request DTO to a domain model with AutoMapper, and calls the substatus interactor. It then maps
 * the returned data back to SubstatusDTO. The response builder wraps that data together with the
 * interactor's Information. The list and search actions also attach paging data and produce a
 * paged result. The single-item actions produce a plain result. No request state lives on the
 * controller beyond the injected services.
 */
using AutoMapper;
using Obverel.ApiV2.Core.Authentication;
using Obverel.ApiV2.Site.Extensions.Attributes;
using Obverel.ApiV2.Site.Models;
using Obverel.ApiV2.Site.Models.Interfaces;
using Obverel.ApiV2.Site.Models.DTO.SubStatus;
using Obverel.Domain.Business.Substatuses.Interfaces;
using Obverel.Domain.Business.Users.Factories.Interfaces;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Substatuses;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Controllers
{
    /// <summary>
    /// The "[controller]" token resolves to the class name without its Controller suffix, so every
    /// action below is rooted at /Substatuses.
    /// </summary>
    [SwaggerTag]
    [ApiController]
    [Route("[controller]")]
    public class SubstatusesController : Controller
    {
        private readonly IMapper _mapper;
        private readonly ISubstatusInteractor _substatusInteractor;
        private readonly IApiResponseBuilder _responseBuilder;
        private readonly IUserIdsFactory _userIdsFactory;

        /// <summary>
        /// All four dependencies arrive through constructor injection and are only read afterwards,
        /// so each request works with the same service instances the container supplies for this
        /// controller.
        /// </summary>
        public SubstatusesController(
            IMapper mapper,
            ISubstatusInteractor substatusInteractor,
            IApiResponseBuilder responseBuilder,
            IUserIdsFactory userIdsFactory)
        {
            _mapper = mapper;
            _substatusInteractor = substatusInteractor;
            _responseBuilder = responseBuilder;
            _userIdsFactory = userIdsFactory;
        }

        /// <summary>
        /// Takes only paging and sorting from the query string. The DTO is mapped onto the same
        /// SubstatusRootFilter that Search builds, so both list endpoints share one interactor
        /// path.
        /// </summary>
        [HttpGet]
        [SwaggerOperation(Summary = "Get all substatuses", OperationId = "GetSubstatuses")]
        [SwaggerResponse(StatusCodes.Status200OK, "Successfully retrieved substatuses.", typeof(PagedSubstatusResponse))]
        [SwaggerUnauthorized]
        [SwaggerValidationError]
        [SwaggerUnauthenticated]
        public async Task<IActionResult> Get([FromQuery][SwaggerParameter("Specify paging and sorting behavior.")] SubstatusPageAndSortDTO substatusFilter)
        {
            // The current user's id is turned into a user-id object before every interactor call.
            // The interactor receives it alongside the filter or model, so each action needs an
            // authenticated user to supply that id.
            var userIds = _userIdsFactory.Create(User.GetCurrentUserId());
            var substatusResponse = await _substatusInteractor.Search(_mapper.Map<SubstatusRootFilter>(substatusFilter), userIds);
            var substatuses = _mapper.Map<IEnumerable<SubstatusDTO>>(substatusResponse.Data);

            return _responseBuilder.ForRead<IEnumerable<SubstatusDTO>>()
                .AddData(substatuses)
                .AddInformation(substatusResponse.Information)
                .AddPaginationData(substatusResponse.PagingInformation)
                .BuildPagedResult();
        }

        [HttpGet("{iid}")]
        [SwaggerOperation(Summary = "Get a substatus by IID", OperationId = "GetSubstatus")]
        [SwaggerResponse(StatusCodes.Status200OK, "Successfully retrieved the substatus.", typeof(SingleSubstatusResponse))]
        [SwaggerUnauthorized]
        [SwaggerValidationError]
        [SwaggerNotFound]
        [SwaggerUnauthenticated]
        public async Task<IActionResult> GetByIid([FromRoute][SwaggerParameter("IID of the substatus to retrieve.")] int iid)
        {
            var userIds = _userIdsFactory.Create(User.GetCurrentUserId());

            // A single item is fetched by reusing Search rather than a dedicated lookup. The
            // filter asks for Id equal to the one route value, and the page number is pinned to 1.
            // For example, GET /Substatuses/42 searches for Id Equals [42] on page 1.
            var resourceFilter = new SubstatusRootFilter
            {
                Filter = new SubstatusFilter
                {
                    Id = new IntFilter
                    {
                        Type = Domain.Models.Filters.FieldFilters.IntMatchType.Equals,
                        Values = [iid]
                    }
                },
                PageNumber = 1
            };

            var substatusResponse = await _substatusInteractor.Search(resourceFilter, userIds);

            // An empty or null result leaves substatus null, and that null is still handed to the
            // builder together with the interactor's Information. Otherwise the first match is
            // mapped; with an exact Id filter at most one is expected.
            var substatus = substatusResponse.Data.IsNullOrEmpty()
                ? null : _mapper.Map<SubstatusDTO>(substatusResponse.Data.FirstOrDefault());

            return _responseBuilder.ForRead<SubstatusDTO>()
                .AddData(substatus)
                .AddInformation(substatusResponse.Information)
                .BuildResult();
        }

        /// <summary>
        /// Unlike GET, this takes the full filter in the body, so callers can combine field filters
        /// with paging and sorting.
        /// </summary>
        [HttpPost("Search")]
        [SwaggerOperation(Summary = "Search for substatuses using a SubstatusFilter", OperationId = "SearchForSubstatuses")]
        [SwaggerResponse(StatusCodes.Status200OK, "Successfully retrieved substatuses.", typeof(PagedSubstatusResponse))]
        [SwaggerUnauthorized]
        [SwaggerValidationError]
        [SwaggerUnauthenticated]
        public async Task<IActionResult> Search([FromBody][SwaggerRequestBody("Specify filtering, paging, and sorting behavior.", Required = true)] SubstatusFilterDTO substatusFilter)
        {
            var userIds = _userIdsFactory.Create(User.GetCurrentUserId());
            var mappedFilter = _mapper.Map<SubstatusRootFilter>(substatusFilter);
            var substatusResponse = await _substatusInteractor.Search(mappedFilter, userIds);
            var substatuses = _mapper.Map<IEnumerable<SubstatusDTO>>(substatusResponse.Data);

            return _responseBuilder.ForRead<IEnumerable<SubstatusDTO>>()
                .AddData(substatuses)
                .AddInformation(substatusResponse.Information)
                .AddPaginationData(substatusResponse.PagingInformation)
                .BuildPagedResult();
        }

        [HttpPost]
        [SwaggerOperation(Summary = "Create a substatus", OperationId = "CreateSubstatus")]
        [SwaggerResponse(StatusCodes.Status201Created, "Successfully created a substatus.", typeof(CreateSubstatusResponse))]
        [SwaggerUnauthorized]
        [SwaggerValidationError]
        [SwaggerUnauthenticated]
        public async Task<IActionResult> Create([FromBody][SwaggerRequestBody("Define the substatus to create.", Required = true)] CreateSubstatusDTO createSubstatusDTO)
        {
            var userIds = _userIdsFactory.Create(User.GetCurrentUserId());
            // The interactor works on the CreateSubstatus domain model, not the DTO. The single
            // created item in its Data is mapped back for the response.
            var createSubstatus = _mapper.Map<CreateSubstatus>(createSubstatusDTO);
            var substatuses = await _substatusInteractor.Create(createSubstatus, userIds);

            return _responseBuilder.ForCreate<SubstatusDTO>()
                .AddData(_mapper.Map<SubstatusDTO>(substatuses.Data))
                .AddInformation(substatuses.Information)
                .BuildResult();
        }

        [HttpPut("{iid}")]
        [SwaggerOperation(Summary = "Update a substatus", OperationId = "UpdateSubstatus")]
        [SwaggerResponse(StatusCodes.Status201Created, "Successfully updated a substatus.", typeof(UpdateSubstatusResponse))]
        [SwaggerUnauthorized]
        [SwaggerValidationError]
        [SwaggerNotFound]
        [SwaggerUnauthenticated]
        public async Task<IActionResult> Update(
            [FromRoute][SwaggerParameter("IID of the substatus to update.", Required = true)] int iid,
            [FromBody][SwaggerRequestBody("Define the desired state of the substatus.", Required = true)] UpdateSubstatusDTO updateSubstatusDTO)
        {
            var userIds = _userIdsFactory.Create(User.GetCurrentUserId());
            var updateSubstatus = _mapper.Map<UpdateSubstatus>(updateSubstatusDTO);
            // The route iid is written after mapping, so it overrides any Id the body mapping
            // produced. PUT /Substatuses/7 updates Id 7 whatever the body carries.
            updateSubstatus.Id = iid;
            var substatuses = await _substatusInteractor.Update(updateSubstatus, userIds);

            // ForUpdate is used here, while the Swagger attribute above declares a 201 response
            // for this action.
            return _responseBuilder.ForUpdate<SubstatusDTO>()
                .AddData(_mapper.Map<SubstatusDTO>(substatuses.Data))
                .AddInformation(substatuses.Information)
                .BuildResult();
        }

        [HttpDelete("{iid}")]
        [BlockWhenNotInDevelopment]
        [SwaggerOperation(Summary = "Delete a substatus", OperationId = "DeleteSubstatus")]
        [SwaggerResponse(StatusCodes.Status200OK, "Delete was successful.", typeof(DeleteSubstatusResponse))]
        [SwaggerUnauthorized]
        [SwaggerUnauthenticated]
        [SwaggerValidationError]
        [SwaggerNotFound]
        public async Task<IActionResult> Delete([FromRoute] int iid)
        {
            var userIds = _userIdsFactory.Create(User.GetCurrentUserId());
            // Only the Information from the delete response is used; the data returned to the
            // caller is the requested iid itself.
            var deleteResponse = await _substatusInteractor.Delete(iid, userIds);

            return _responseBuilder.ForDelete<int>()
                .AddData(iid)
                .AddInformation(deleteResponse.Information)
                .BuildResult();
        }
    }
}
