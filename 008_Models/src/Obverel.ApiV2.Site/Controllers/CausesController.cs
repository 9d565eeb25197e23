/*
 * Exposes HTTP endpoints for causes. Each action builds the caller's user ids from the
 * authenticated principal, maps the incoming DTO or route value to a domain object with
 * AutoMapper, and passes both to the cause interactor. It then maps the interactor's data back to
 * CauseDTO and returns it through the response builder. Which For* method and which build method
 * are chosen decides the response shape, and the interactor's Information is passed through on
 * every action. The only state is the injected services.
 */
using AutoMapper;
using Obverel.ApiV2.Core.Authentication;
using Obverel.ApiV2.Site.Extensions.Attributes;
using Obverel.ApiV2.Site.Models;
using Obverel.ApiV2.Site.Models.DTO.Causes;
using Obverel.ApiV2.Site.Models.Interfaces;
using Obverel.Domain.Business.Causes.Interfaces;
using Obverel.Domain.Business.Users.Factories.Interfaces;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.Models.Causes;
using Obverel.Domain.Models.Filters.FieldFilters;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Controllers
{
    /// <summary>
    /// The [controller] route token resolves to the class name without the Controller suffix, so
    /// every action here sits under /Causes.
    /// </summary>
    [SwaggerTag]
    [ApiController]
    [Route("[controller]")]
    public class CausesController : Controller
    {
        private readonly IMapper _mapper;
        private readonly ICauseInteractor _causeInteractor;
        private readonly IApiResponseBuilder _responseBuilder;
        private readonly IUserIdsFactory _userIdsFactory;

        /// <summary>
        /// The dependency injection container supplies these services, and the controller only
        /// stores them for use by its actions.
        /// </summary>
        public CausesController(IMapper mapper, ICauseInteractor causeInteractor, IApiResponseBuilder responseBuilder, IUserIdsFactory userIdsFactory)
        {
            _mapper = mapper;
            _causeInteractor = causeInteractor;
            _responseBuilder = responseBuilder;
            _userIdsFactory = userIdsFactory;
        }

        [HttpGet]
        [SwaggerOperation
        (
            Summary = "Get all causes",
            OperationId = "GetCauses"
        )]
        [SwaggerResponse(StatusCodes.Status200OK, "Successfully retrieved causes.", typeof(PagedCauseResponse))]
        [SwaggerUnauthorized]
        [SwaggerValidationError]
        [SwaggerUnauthenticated]
        public async Task<IActionResult> Get([FromQuery, SwaggerParameter("Specify paging and sorting behavior.")] CausePageAndSortDTO causeFilter)
        {
            // The current user's id is wrapped by the factory into the ids object that every
            // interactor call takes alongside its request.
            var userIds = _userIdsFactory.Create(this.User.GetCurrentUserId());
            // The query-string paging and sorting DTO is mapped to the same CauseFilter that POST
            // Search uses. Both endpoints therefore share one interactor path and differ only in
            // which filter fields the client can set.
            var filterToApply = _mapper.Map<CauseFilter>(causeFilter);
            var getResponse = await _causeInteractor.Search(filterToApply, userIds);

            var models = _mapper.Map<IEnumerable<CauseDTO>>(getResponse.Data); ;

            // The paged build is used so that PagingInformation from the search is included with
            // the list.
            return _responseBuilder.ForRead<IEnumerable<CauseDTO>>()
                .AddData(models)
                .AddInformation(getResponse.Information)
                .AddPaginationData(getResponse.PagingInformation)
                .BuildPagedResult();
        }

        [HttpGet("{iid}")]
        [SwaggerOperation
        (
            Summary = "Get a cause by IID",
            OperationId = "GetCause"
        )]
        [SwaggerResponse(StatusCodes.Status200OK, "Successfully retrieved the cause.", typeof(SingleCauseResponse))]
        [SwaggerUnauthorized]
        [SwaggerValidationError]
        [SwaggerNotFound]
        [SwaggerUnauthenticated]
        public async Task<IActionResult> GetByIid([FromRoute, SwaggerParameter("IID of the cause to retrieve.")] int iid)
        {
            var userIds = _userIdsFactory.Create(this.User.GetCurrentUserId());
            // A single-item lookup is expressed as a search. For example, GET /Causes/42 becomes
            // Id InList [42] with PageNumber 1, so it goes through the same interactor Search as
            // the list endpoints.
            var filterToApply = new CauseFilter()
            {
                Id = new IntFilter { Type = IntMatchType.InList, Values = new List<int> { iid } },
                PageNumber = 1
            };
            var getResponse = await _causeInteractor.Search(filterToApply, userIds);
            // A null or empty result leaves model null rather than throwing. Otherwise the first
            // match is mapped and any further matches are ignored.
            var model = getResponse.Data.IsNullOrEmpty() ? null : _mapper.Map<CauseDTO>(getResponse.Data.FirstOrDefault());

            // The non-paged build is used here, so the paging data returned by the search is not
            // added to the response.
            return _responseBuilder.ForRead<CauseDTO>()
                .AddData(model)
                .AddInformation(getResponse.Information)
                .BuildResult();
        }

        [HttpPost("Search")]
        [SwaggerOperation
        (
            Summary = "Search for causes using a CauseFilter",
            OperationId = "SearchForCauses"
        )]
        [SwaggerResponse(StatusCodes.Status200OK, "Successfully retrieved causes.", typeof(PagedCauseResponse))]
        [SwaggerUnauthorized]
        [SwaggerValidationError]
        [SwaggerUnauthenticated]
        public async Task<IActionResult> Search([FromBody, SwaggerRequestBody("Specify filtering, paging, and sorting behavior.", Required = true)] CauseFilterDTO causeFilter)
        {
            var userIds = _userIdsFactory.Create(this.User.GetCurrentUserId());
            // Unlike GET, the body DTO can carry filter criteria as well as paging and sorting,
            // and it is mapped to the same CauseFilter before searching.
            var filterToApply = _mapper.Map<CauseFilter>(causeFilter);
            var getResponse = await _causeInteractor.Search(filterToApply, userIds);

            var models = _mapper.Map<IEnumerable<CauseDTO>>(getResponse.Data);

            return _responseBuilder.ForRead<IEnumerable<CauseDTO>>()
                .AddData(models)
                .AddInformation(getResponse.Information)
                .AddPaginationData(getResponse.PagingInformation)
                .BuildPagedResult();
        }

        [HttpPost]
        [SwaggerOperation
        (
            Summary = "Create a cause",
            OperationId = "CreateCause"
        )]
        [SwaggerResponse(StatusCodes.Status201Created, "Successfully created a cause.", typeof(CreateCauseResponse))]
        [SwaggerUnauthorized]
        [SwaggerValidationError]
        [SwaggerUnauthenticated]
        public async Task<IActionResult> Create([FromBody, SwaggerRequestBody("Define the cause to create.", Required = true)] CreateCauseDTO createCauseDTO)
        {
            var userIds = _userIdsFactory.Create(this.User.GetCurrentUserId());
            // The create DTO is mapped to the domain CreateCause, and no id is taken from the
            // request.
            var createCause = _mapper.Map<CreateCause>(createCauseDTO);

            var createResponse = await _causeInteractor.Create(createCause, userIds);

            // The response carries the entity the interactor returns, mapped back to CauseDTO,
            // rather than echoing the request body.
            return _responseBuilder.ForCreate<CauseDTO>()
                .AddData(_mapper.Map<CauseDTO>(createResponse.Data))
                .AddInformation(createResponse.Information)
                .BuildResult();
        }

        [HttpPut("{iid}")]
        [SwaggerOperation
        (
            Summary = "Update a cause",
            OperationId = "UpdateCause"
        )]
        [SwaggerResponse(StatusCodes.Status201Created, "Successfully updated a cause.", typeof(UpdateCauseResponse))]
        [SwaggerUnauthorized]
        [SwaggerValidationError]
        [SwaggerNotFound]
        [SwaggerUnauthenticated]
        public async Task<IActionResult> Update
        (
            [FromRoute, SwaggerParameter("IID of the cause to update.", Required = true)] int iid,
            [FromBody, SwaggerRequestBody("Define the desired state of the cause.", Required = true)] UpdateCauseDTO updateCauseDTO
        )
        {
            var userIds = _userIdsFactory.Create(this.User.GetCurrentUserId());
            // The route iid is assigned after mapping, so it is the id the interactor sees
            // whatever the mapping produced.
            var updateProject = _mapper.Map<UpdateCause>(updateCauseDTO);
            updateProject.Id = iid;

            var updateResponse = await _causeInteractor.Update(updateProject, userIds);

            // As with create, the returned data is the interactor's result mapped to CauseDTO, not
            // the submitted DTO.
            return _responseBuilder.ForUpdate<CauseDTO>()
                .AddData(_mapper.Map<CauseDTO>(updateResponse.Data))
                .AddInformation(updateResponse.Information)
                .BuildResult();
        }

        [HttpDelete("{iid}")]
        [BlockWhenNotInDevelopment]
        [SwaggerOperation
        (
            Summary = "Delete a cause",
            OperationId = "DeleteCause"
        )]
        [SwaggerResponse(StatusCodes.Status200OK, "Delete was successful.", typeof(DeleteCauseResponse))]
        [SwaggerUnauthorized]
        [SwaggerUnauthenticated]
        [SwaggerValidationError]
        [SwaggerNotFound]
        public async Task<IActionResult> Delete(
            [FromRoute] int iid
        )
        {
            var userIds = _userIdsFactory.Create(this.User.GetCurrentUserId());

            // Only Information is taken from the delete response. The data sent back is the
            // requested iid itself, e.g. DELETE /Causes/7 returns 7 as its data.
            var deleteResponse = await _causeInteractor.Delete(iid, userIds);

            return _responseBuilder.ForDelete<int>()
                .AddData(iid)
                .AddInformation(deleteResponse.Information)
                .BuildResult();
        }
    }
}
