/*
 * Exposes HTTP endpoints to list, search, fetch, create, update and delete level-3 subtypes. Every
 * action follows the same order. It first turns the current user's id into a user-ids object, then
 * maps the request data into a domain object with AutoMapper. It then calls the shared subtype
 * interactor with the level fixed to Level3 and passes the result into the response builder. The
 * injected dependencies are the only shared state and are set once in the constructor, so every
 * request goes through the same path to the same interactor.
 */
using AutoMapper;
using Obverel.ApiV2.Core.Authentication;
using Obverel.ApiV2.Site.Extensions.Attributes;
using Obverel.ApiV2.Site.Models;
using Obverel.ApiV2.Site.Models.DTO.Subtypes;
using Obverel.ApiV2.Site.Models.Interfaces;
using Obverel.Domain.Business.Subtypes.Interfaces;
using Obverel.Domain.Business.Users.Factories.Interfaces;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.Models.Subtypes;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Controllers;

/// <summary>
/// The [controller] token resolves to "Subtypes3", so the routes are GET and POST on /Subtypes3,
/// GET, PUT and DELETE on /Subtypes3/{iid}, and POST on /Subtypes3/Search.
/// </summary>
[SwaggerTag]
[ApiController]
[Route("[controller]")]
public class Subtypes3Controller : Controller
{
    private readonly IMapper _mapper;
    /// <summary>
    /// The interactor is not tied to one level; every call here names Level3, either as an argument
    /// or on the object passed in, which is what keeps this controller limited to level-3 subtypes.
    /// </summary>
    private readonly ISubtypeInteractor _subtype3Interactor;
    private readonly IApiResponseBuilder _responseBuilder;
    /// <summary>
    /// Turns the authenticated user's id into the user-ids object that every interactor call takes.
    /// </summary>
    private readonly IUserIdsFactory _userIdsFactory;

    public Subtypes3Controller(IMapper mapper, ISubtypeInteractor subtype3Interactor, IApiResponseBuilder responseBuilder, IUserIdsFactory userIdsFactory)
    {
        _mapper = mapper;
        _subtype3Interactor = subtype3Interactor;
        _responseBuilder = responseBuilder;
        _userIdsFactory = userIdsFactory;
    }

    /// <summary>
    /// Get all Subtypes3.
    /// </summary>
    /// <param name="subtype3Filter">Specify paging and sorting behavior.</param>
    /// <response code="200">Successfully retrieved Subtypes3.</response>
    [HttpGet]
    [SwaggerOperation(Summary = "Get all Subtypes3", OperationId = "GetSubtypes3")]
    [SwaggerResponse(StatusCodes.Status200OK, "Successfully retrieved Subtypes3.", typeof(PagedSubtypeResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerUnauthenticated]
    public async Task<IActionResult> Get([FromQuery][SwaggerParameter("Specify paging and sorting behavior.")] SubtypePageAndSortDTO subtype3Filter)
    {
        // The user-ids object is built before any mapping or service call, so each interactor call
        // receives the identity of the caller.
        var userIds = _userIdsFactory.Create(User.GetCurrentUserId());
        // Only paging and sorting come from the query string here. They are mapped into the same
        // root filter type that Search builds from its body, so both endpoints reach the
        // interactor through the same Search call.
        var filter = _mapper.Map<SubtypeRootFilter>(subtype3Filter);
        var serviceResult = await _subtype3Interactor.Search(filter, SubtypeLevel.Level3, userIds);

        var dtos = _mapper.Map<IEnumerable<SubtypeDTO>>(serviceResult.Data);

        // Unlike GetByIid, this response is built with BuildPagedResult and carries the service's
        // paging information alongside the items and messages.
        return _responseBuilder.ForRead<IEnumerable<SubtypeDTO>>()
                               .AddData(dtos)
                               .AddInformation(serviceResult.Information)
                               .AddPaginationData(serviceResult.PagingInformation)
                               .BuildPagedResult();
    }

    /// <summary>
    /// Get a subtype3 by IID.
    /// </summary>
    /// <param name="iid">IID of the subtype3 to retrieve.</param>
    /// <response code="200">Successfully retrieved the subtype3.</response>
    [HttpGet("{iid}")]
    [SwaggerOperation(Summary = "Get a subtype3 by IID", OperationId = "GetSubtype3")]
    [SwaggerResponse(StatusCodes.Status200OK, "Successfully retrieved the subtype3.", typeof(SingleSubtypeResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerNotFound]
    [SwaggerUnauthenticated]
    public async Task<IActionResult> GetByIid([FromRoute][SwaggerParameter("IID of the subtype3 to retrieve.")] int iid)
    {
        var userIds = _userIdsFactory.Create(User.GetCurrentUserId());
        // A single lookup reuses the search path instead of a dedicated fetch. For example, iid 42
        // becomes an Iid filter of type Equals with the one value 42, asking for page 1.
        var filter = new SubtypeRootFilter
        {
            Filter = new SubtypeFilter
            {
                Iid = new() { Type = Domain.Models.Filters.FieldFilters.IntMatchType.Equals, Values = [iid] }
            },
            PageNumber = 1
        };

        var serviceResult = await _subtype3Interactor.Search(filter, SubtypeLevel.Level3, userIds);

        // When the search finds no items, dto stays null instead of mapping a missing element.
        // When it finds several, only the first is mapped and returned.
        var dto = serviceResult.Data.IsNullOrEmpty()
            ? null
            : _mapper.Map<SubtypeDTO>(serviceResult.Data.FirstOrDefault());

        // The service messages are still attached when dto is null, so the builder receives
        // whatever the search reported.
        return _responseBuilder.ForRead<SubtypeDTO>()
                               .AddData(dto)
                               .AddInformation(serviceResult.Information)
                               .BuildResult();
    }

    /// <summary>
    /// Search for Subtypes3 using a subtype3Filter.
    /// </summary>
    /// <param name="subtype3Filter">Specify filtering, paging, and sorting behavior.</param>
    /// <response code="200">Successfully retrieved Subtypes3.</response>
    [HttpPost("Search")]
    [SwaggerOperation(Summary = "Search for Subtypes3 using a subtype3Filter", OperationId = "SearchForSubtypes3")]
    [SwaggerResponse(StatusCodes.Status200OK, "Successfully retrieved Subtypes3.", typeof(PagedSubtypeResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerUnauthenticated]
    public async Task<IActionResult> Search([FromBody][SwaggerRequestBody(Required = true, Description = "Specify filtering, paging, and sorting behavior.")] SubtypeFilterDTO subtype3Filter)
    {
        var userIds = _userIdsFactory.Create(User.GetCurrentUserId());
        // The body filter may carry criteria as well as paging and sorting. Its mapped root filter
        // goes to the same interactor Search that Get and GetByIid use.
        var filter = _mapper.Map<SubtypeRootFilter>(subtype3Filter);
        var serviceResult = await _subtype3Interactor.Search(filter, SubtypeLevel.Level3, userIds);

        var dtos = _mapper.Map<IEnumerable<SubtypeDTO>>(serviceResult.Data);

        return _responseBuilder.ForRead<IEnumerable<SubtypeDTO>>()
                               .AddData(dtos)
                               .AddInformation(serviceResult.Information)
                               .AddPaginationData(serviceResult.PagingInformation)
                               .BuildPagedResult();
    }

    /// <summary>
    /// Create a subtype3.
    /// </summary>
    /// <param name="createSubtypeDTO">Define the subtype3 to create.</param>
    /// <response code="201">Successfully created a subtype3.</response>
    [HttpPost]
    [SwaggerOperation(Summary = "Create a subtype3", OperationId = "CreateSubtype3")]
    [SwaggerResponse(StatusCodes.Status201Created, "Successfully created a subtype3.", typeof(CreateSubtypeResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerUnauthenticated]
    public async Task<IActionResult> Create([FromBody][SwaggerRequestBody(Required = true, Description = "Define the subtype3 to create.")] CreateSubtypeDTO createSubtypeDTO)
    {
        var userIds = _userIdsFactory.Create(User.GetCurrentUserId());
        // Level is assigned after mapping, so whatever the DTO mapping produced, the object sent
        // to the interactor always asks for Level3.
        var create = _mapper.Map<CreateSubType>(createSubtypeDTO);
        create.Level = SubtypeLevel.Level3;

        // The response data is the mapped Data of the service result, and any messages from the
        // interactor are passed on through AddInformation.
        var serviceResult = await _subtype3Interactor.Create(create, userIds);

        return _responseBuilder.ForCreate<SubtypeDTO>()
                               .AddData(_mapper.Map<SubtypeDTO>(serviceResult.Data))
                               .AddInformation(serviceResult.Information)
                               .BuildResult();
    }

    /// <summary>
    /// Update a subtype3.
    /// </summary>
    /// <param name="iid">IID of the subtype3 to update.</param>
    /// <param name="updateSubtypeDTO">Define the desired state of the subtype3.</param>
    /// <response code="201">Successfully updated a subtype3.</response>
    [HttpPut("{iid}")]
    [SwaggerOperation(Summary = "Update a subtype3", OperationId = "UpdateSubtype3")]
    [SwaggerResponse(StatusCodes.Status201Created, "Successfully updated a subtype3.", typeof(UpdateSubtypeResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerNotFound]
    [SwaggerUnauthenticated]
    public async Task<IActionResult> Update(
        [FromRoute][SwaggerParameter("IID of the subtype3 to update.", Required = true)] int iid,
        [FromBody][SwaggerRequestBody(Required = true, Description = "Define the desired state of the subtype3.")] UpdateSubtypeDTO updateSubtypeDTO)
    {
        // Update builds the user ids the same way as the read endpoints, before the DTO is
        // touched.
        var userIds = _userIdsFactory.Create(User.GetCurrentUserId());
        // The id and level are written after mapping. The route iid therefore overrides any id the
        // DTO mapping may set, and the update is always requested at Level3.
        var update = _mapper.Map<UpdateSubtype>(updateSubtypeDTO);
        update.Id = iid;
        update.Level = SubtypeLevel.Level3;

        var serviceResult = await _subtype3Interactor.Update(update, userIds);

        return _responseBuilder.ForUpdate<SubtypeDTO>()
                               .AddData(_mapper.Map<SubtypeDTO>(serviceResult.Data))
                               .AddInformation(serviceResult.Information)
                               .BuildResult();
    }

    /// <summary>
    /// Delete a subtype3.
    /// </summary>
    /// <param name="iid">IID of the subtype3 to delete.</param>
    /// <response code="200">Delete was successful.</response>
    [BlockWhenNotInDevelopment]
    [HttpDelete("{iid}")]
    [SwaggerOperation(Summary = "Delete a subtype3", OperationId = "DeleteSubtype3")]
    [SwaggerResponse(StatusCodes.Status200OK, "Delete was successful.", typeof(DeleteSubtypeResponse))]
    [SwaggerUnauthorized]
    [SwaggerUnauthenticated]
    [SwaggerValidationError]
    [SwaggerNotFound]
    public async Task<IActionResult> Delete(
        [FromRoute] int iid)
    {
        // The interactor receives the level as a separate argument, alongside the iid from the
        // route and the caller's user ids.
        var userIds = _userIdsFactory.Create(User.GetCurrentUserId());
        var serviceResult = await _subtype3Interactor.Delete(iid, SubtypeLevel.Level3, userIds);

        // The response data is the iid from the route echoed back, not a value returned by the
        // service; only the service's messages are taken from its result.
        return _responseBuilder.ForDelete<int>().AddData(iid).AddInformation(serviceResult.Information).BuildResult();
    }
}
