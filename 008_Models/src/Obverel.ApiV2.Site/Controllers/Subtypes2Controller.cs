/*
 * Exposes HTTP endpoints that read, search, create, update and delete subtypes, with every
 * operation pinned to SubtypeLevel.Level2. Each action follows the same path. It builds a user-ids
 * object from the authenticated caller and maps the incoming DTO to a domain model with
 * AutoMapper. It then calls ISubtypeInteractor with Level2, maps the domain result back to
 * SubtypeDTO, and passes the data and the interactor's Information to IApiResponseBuilder, which
 * produces the IActionResult. The level always comes from the controller code, never from the
 * request. The controller keeps no state of its own beyond the injected services.
 */
using AutoMapper;
using Obverel.ApiV2.Core.Authentication;
using Obverel.ApiV2.Site.Extensions.Attributes;
using Obverel.ApiV2.Site.Models;
using Obverel.ApiV2.Site.Models.DTO.Subtypes;
using Obverel.ApiV2.Site.Models.Interfaces;
using Obverel.Domain.Business.Subtypes.Interfaces;
using Obverel.Domain.Business.Users.Factories.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Subtypes;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Controllers
{
    /// <summary>
    /// Manage the system or workflow types. Referred to as "Subtype2" in the API.
    /// </summary>
    [SwaggerTag]
    [ApiController]
    [Route("[controller]")]
    public class Subtypes2Controller : Controller
    {
        private readonly IMapper _mapper;
        /// <summary>
        /// Shared by every action; Search and Delete receive SubtypeLevel.Level2 as an argument,
        /// while Create and Update get it through the model's Level property.
        /// </summary>
        private readonly ISubtypeInteractor _subtype2Interactor;
        private readonly IApiResponseBuilder _responseBuilder;
        private readonly IUserIdsFactory _userIdsFactory;

        public Subtypes2Controller(IMapper mapper, ISubtypeInteractor subtype2Interactor, IApiResponseBuilder responseBuilder, IUserIdsFactory userIdsFactory)
        {
            this._mapper = mapper;
            this._subtype2Interactor = subtype2Interactor;
            this._responseBuilder = responseBuilder;
            this._userIdsFactory = userIdsFactory;
        }

        /// <summary>
        /// Retrieve a paged list of subtype2s. Fields can be filtered, and sorting options are available.
        /// </summary>
        [HttpGet]
        [SwaggerOperation(Summary = "Get all Subtypes2", OperationId = "GetSubtypes2")]
        [SwaggerResponse(StatusCodes.Status200OK, "Successfully retrieved Subtypes2.", typeof(PagedSubtypeResponse))]
        [SwaggerUnauthorized, SwaggerValidationError, SwaggerUnauthenticated]
        public async Task<IActionResult> Get([FromQuery, SwaggerParameter("Specify paging and sorting behavior.")] SubtypePageAndSortDTO subtype2Filter)
        {
            // Turns the current user's id from the request principal into the user-ids object that
            // is passed to every interactor call in this controller.
            var userIds = _userIdsFactory.Create(User.GetCurrentUserId());
            // Query-string paging and sorting values are mapped onto the same SubtypeRootFilter
            // type that Search builds from a JSON body, so both endpoints end in an identical
            // interactor call.
            var subtypeFilter = _mapper.Map<SubtypeRootFilter>(subtype2Filter);
            var subtypeResponse = await _subtype2Interactor.Search(subtypeFilter, SubtypeLevel.Level2, userIds);
            var subtypes = _mapper.Map<IEnumerable<SubtypeDTO>>(subtypeResponse.Data);

            // BuildPagedResult is used here instead of BuildResult because the list response also
            // carries the interactor's PagingInformation.
            return _responseBuilder.ForRead<IEnumerable<SubtypeDTO>>()
                .AddData(subtypes)
                .AddInformation(subtypeResponse.Information)
                .AddPaginationData(subtypeResponse.PagingInformation)
                .BuildPagedResult();
        }

        /// <summary>
        /// Retrieve a subtype2 by iid.
        /// </summary>
        [HttpGet("{iid}")]
        [SwaggerOperation(Summary = "Get a subtype2 by IID", OperationId = "GetSubtype2")]
        [SwaggerResponse(StatusCodes.Status200OK, "Successfully retrieved the subtype2.", typeof(SingleSubtypeResponse))]
        [SwaggerUnauthorized, SwaggerValidationError, SwaggerNotFound, SwaggerUnauthenticated]
        public async Task<IActionResult> GetByIid([FromRoute, SwaggerParameter("IID of the subtype2 to retrieve.")] int iid)
        {
            var userIds = _userIdsFactory.Create(User.GetCurrentUserId());
            // Looks up a single record through the general Search call by matching the IID with a
            // one-value OneOf list on page 1. For example, GET /Subtypes2/42 produces Iid OneOf
            // [42].
            var filter = new SubtypeRootFilter
            {
                Filter = new SubtypeFilter
                {
                    Iid = new IntFilter
                    {
                        Type = IntMatchType.OneOf,
                        Values = new List<int> { iid },
                    }
                },
                PageNumber = 1
            };
            var subtypeResponse = await _subtype2Interactor.Search(filter, SubtypeLevel.Level2, userIds);
            // A null or empty result gives a null subtype instead of throwing, and the null still
            // goes to the response builder. If several rows match, only the first is mapped.
            var subtype = subtypeResponse.Data.IsNullOrEmpty()
                ? null
                : _mapper.Map<SubtypeDTO>(subtypeResponse.Data.FirstOrDefault());

            return _responseBuilder.ForRead<SubtypeDTO>()
                .AddData(subtype)
                .AddInformation(subtypeResponse.Information)
                .BuildResult();
        }

        /// <summary>
        /// Uses POST under the "Search" route so that full field filters can travel in the request
        /// body. Apart from the DTO type, the flow is the same as Get.
        /// </summary>
        [HttpPost("Search")]
        [SwaggerOperation(Summary = "Search for Subtypes2 using a subtype2Filter", OperationId = "SearchForSubtypes2")]
        [SwaggerResponse(StatusCodes.Status200OK, "Successfully retrieved Subtypes2.", typeof(PagedSubtypeResponse))]
        [SwaggerUnauthorized, SwaggerValidationError, SwaggerUnauthenticated]
        public async Task<IActionResult> Search([FromBody, SwaggerRequestBody("Specify filtering, paging, and sorting behavior.", Required = true)] SubtypeFilterDTO subtype2Filter)
        {
            var userIds = _userIdsFactory.Create(User.GetCurrentUserId());
            var subtypeFilter = _mapper.Map<SubtypeRootFilter>(subtype2Filter);
            var subtypeResponse = await _subtype2Interactor.Search(subtypeFilter, SubtypeLevel.Level2, userIds);
            var subtypes = _mapper.Map<IEnumerable<SubtypeDTO>>(subtypeResponse.Data);

            return _responseBuilder.ForRead<IEnumerable<SubtypeDTO>>()
                .AddData(subtypes)
                .AddInformation(subtypeResponse.Information)
                .AddPaginationData(subtypeResponse.PagingInformation)
                .BuildPagedResult();
        }

        /// <summary>
        /// Create a new subtype2. All required fields must be present in the body.
        /// </summary>
        [HttpPost]
        [SwaggerOperation(Summary = "Create a subtype2", OperationId = "CreateSubtype2")]
        [SwaggerResponse(StatusCodes.Status201Created, "Successfully created a subtype2.", typeof(CreateSubtypeResponse))]
        [SwaggerUnauthorized, SwaggerValidationError, SwaggerUnauthenticated]
        public async Task<IActionResult> Create(
            [FromBody, SwaggerRequestBody("Define the subtype2 to create.", Required = true)] CreateSubtypeDTO createSubtypeDTO)
        {
            var userIds = _userIdsFactory.Create(User.GetCurrentUserId());
            // The mapped model's Level is overwritten on the next line. Any level value the
            // mapping produced is replaced, so this endpoint can only create Level2 subtypes.
            var createSubType = _mapper.Map<Domain.Models.Subtypes.CreateSubType>(createSubtypeDTO);
            createSubType.Level = SubtypeLevel.Level2;
            var subtypeResponse = await _subtype2Interactor.Create(createSubType, userIds);

            return _responseBuilder.ForCreate<SubtypeDTO>()
                .AddData(_mapper.Map<SubtypeDTO>(subtypeResponse.Data))
                .AddInformation(subtypeResponse.Information)
                .BuildResult();
        }

        /// <summary>
        /// Update a subtype2 with new field values. All required fields must be present in the body.
        /// </summary>
        [HttpPut("{iid}")]
        [SwaggerOperation(Summary = "Update a subtype2", OperationId = "UpdateSubtype2")]
        [SwaggerResponse(StatusCodes.Status201Created, "Successfully updated a subtype2.", typeof(UpdateSubtypeResponse))]
        [SwaggerUnauthorized, SwaggerValidationError, SwaggerNotFound, SwaggerUnauthenticated]
        public async Task<IActionResult> Update(
            [FromRoute, SwaggerParameter("IID of the subtype2 to update.", Required = true)] int iid,
            [FromBody, SwaggerRequestBody("Define the desired state of the subtype2.", Required = true)] UpdateSubtypeDTO updateSubtypeDTO)
        {
            var userIds = _userIdsFactory.Create(User.GetCurrentUserId());
            // Mapper.Map creates the model, so the Id and Level assignments below must follow it
            // to take effect.
            var updateSubType = _mapper.Map<Domain.Models.Subtypes.UpdateSubtype>(updateSubtypeDTO);
            // The IID from the route replaces any id the body mapping set. For PUT /Subtypes2/7
            // the model always targets 7, whatever the body holds.
            updateSubType.Id = iid;
            updateSubType.Level = SubtypeLevel.Level2;
            // The interactor receives the id and level only through the model, not as separate
            // arguments as in Delete.
            var subtypeResponse = await _subtype2Interactor.Update(updateSubType, userIds);

            // The updated domain object returned by the interactor is mapped back to SubtypeDTO,
            // so the response reflects the stored state, not the request body.
            return _responseBuilder.ForUpdate<SubtypeDTO>()
                .AddData(_mapper.Map<SubtypeDTO>(subtypeResponse.Data))
                .AddInformation(subtypeResponse.Information)
                .BuildResult();
        }

        /// <summary>
        /// Delete a subtype2 by given IID.
        /// </summary>
        [HttpDelete("{iid}")]
        [BlockWhenNotInDevelopment]
        [SwaggerOperation(Summary = "Delete a subtype2", OperationId = "DeleteSubtype2")]
        [SwaggerResponse(StatusCodes.Status200OK, "Delete was successful.", typeof(DeleteSubtypeResponse))]
        [SwaggerUnauthorized, SwaggerUnauthenticated, SwaggerValidationError, SwaggerNotFound]
        public async Task<IActionResult> Delete([FromRoute] int iid)
        {
            var userIds = _userIdsFactory.Create(User.GetCurrentUserId());
            // Delete takes the IID and level directly, because there is no body to map.
            var response = await _subtype2Interactor.Delete(iid, SubtypeLevel.Level2, userIds);

            // The response data is the IID from the request, not a value returned by the
            // interactor; only Information comes from the delete result.
            return _responseBuilder.ForDelete<int>()
                .AddData(iid)
                .AddInformation(response.Information)
                .BuildResult();
        }
    }
}
