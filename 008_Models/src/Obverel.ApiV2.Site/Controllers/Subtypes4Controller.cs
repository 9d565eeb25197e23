/*
 * Exposes HTTP endpoints for listing, fetching by IID, searching, creating, updating and deleting
 * subtypes at level Subtype4. Every action first builds user ids from the caller's current user
 * id. It then calls the shared subtype interactor with the level pinned to SubtypeLevel.Subtype4,
 * either as an argument or by setting Level on the mapped object. Results are mapped back to
 * SubtypeDTO where there is data, and the interactor's Information goes through the response
 * builder. List-style actions also add paging information and build a paged result, while
 * single-item actions build a plain result.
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
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Subtypes;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Controllers;

/// <summary>
/// The [controller] token resolves to Subtypes4, so the routes are /Subtypes4, /Subtypes4/{iid} and
/// /Subtypes4/Search.
/// </summary>
[SwaggerTag]
[ApiController]
[Route("[controller]")]
public class Subtypes4Controller(
    IMapper mapper,
    ISubtypeInteractor subtype4Interactor,
    IApiResponseBuilder responseBuilder,
    IUserIdsFactory userIdsFactory)
    : Controller
{
    private readonly IMapper _mapper = mapper;
    /// <summary>
    /// The interactor type is not tied to one level. Each action tells it the level by passing or
    /// setting SubtypeLevel.Subtype4.
    /// </summary>
    private readonly ISubtypeInteractor _subtype4Interactor = subtype4Interactor;
    private readonly IApiResponseBuilder _responseBuilder = responseBuilder;
    private readonly IUserIdsFactory _userIdsFactory = userIdsFactory;

    [SwaggerOperation(Summary = "Get all Subtypes4", OperationId = "GetSubtypes4")]
    [SwaggerResponse(StatusCodes.Status200OK, "Successfully retrieved Subtypes4.", typeof(PagedSubtypeResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerUnauthenticated]
    [HttpGet]
    public async Task<IActionResult> Get(
        [FromQuery, SwaggerParameter("Specify paging and sorting behavior.")]
        SubtypePageAndSortDTO subtype4Filter)
    {
        // User ids come from the authenticated principal's current user id and go to the
        // interactor with the request. Every action in this controller starts this way.
        var userIds = _userIdsFactory.Create(this.User.GetCurrentUserId());
        // The query-string paging and sorting DTO is mapped into the same SubtypeRootFilter type
        // that Search builds from its body, so both endpoints share one interactor call shape.
        var filter = _mapper.Map<SubtypeRootFilter>(subtype4Filter);
        var subtype4Collection = await _subtype4Interactor.Search(filter, SubtypeLevel.Subtype4, userIds);
        var mappedSubtype4 = _mapper.Map<IEnumerable<SubtypeDTO>>(subtype4Collection.Data);
        // This is a paged read: the search result's data, Information and PagingInformation are
        // all added before BuildPagedResult.
        return _responseBuilder
            .ForRead<IEnumerable<SubtypeDTO>>()
            .AddData(mappedSubtype4)
            .AddInformation(subtype4Collection.Information)
            .AddPaginationData(subtype4Collection.PagingInformation)
            .BuildPagedResult();
    }


    [SwaggerOperation(Summary = "Get a subtype4 by IID", OperationId = "GetSubtype4")]
    [SwaggerResponse(StatusCodes.Status200OK, "Successfully retrieved the subtype4.", typeof(SingleSubtypeResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerNotFound]
    [SwaggerUnauthenticated]
    [HttpGet("{iid}")]
    public async Task<IActionResult> GetByIid([FromRoute, SwaggerParameter("IID of the subtype4 to retrieve.")] int iid)
    {
        var userIds = _userIdsFactory.Create(this.User.GetCurrentUserId());
        // No dedicated lookup is used; a single-item search is built instead. Iid must match the
        // one route value, and only page 1 is requested. For GET /Subtypes4/42 the filter is Iid
        // IS [42] with PageNumber 1.
        var filter = new SubtypeRootFilter
        {
            Filter = new SubtypeFilter
            {
                Iid = new IntFilter
                {
                    Type = IntMatchType.IS,
                    Values = new List<int> { iid }
                }
            },
            PageNumber = 1
        };

        var subtypesResponse = await _subtype4Interactor.Search(filter, SubtypeLevel.Subtype4, userIds);
        // When the search returns no items, null is passed as data instead of mapping a missing
        // element. Otherwise only the first match is mapped. The interactor's Information is
        // forwarded in both cases.
        var mappedSubtype = subtypesResponse.Data.IsNullOrEmpty() ? null : _mapper.Map<SubtypeDTO>(subtypesResponse.Data.FirstOrDefault());

        return _responseBuilder
            .ForRead<SubtypeDTO>()
            .AddData(mappedSubtype)
            .AddInformation(subtypesResponse.Information)
            .BuildResult();
    }

    [SwaggerOperation(Summary = "Search for Subtypes4 using a subtype4Filter", OperationId = "SearchForSubtypes4")]
    [SwaggerResponse(StatusCodes.Status200OK, "Successfully retrieved Subtypes4.", typeof(PagedSubtypeResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerUnauthenticated]
    [HttpPost("Search")]
    public async Task<IActionResult> Search(
        [FromBody,
         SwaggerRequestBody("Specify filtering, paging, and sorting behavior.", Required = true)]
        SubtypeFilterDTO subtype4Filter)
    {
        var userIds = _userIdsFactory.Create(this.User.GetCurrentUserId());
        // This follows the same flow as Get, but the DTO comes from the JSON body as a
        // SubtypeFilterDTO rather than from the query string.
        var filter = _mapper.Map<SubtypeRootFilter>(subtype4Filter);
        var subtype4Collection = await _subtype4Interactor.Search(filter, SubtypeLevel.Subtype4, userIds);
        var mappedSubtype4 = _mapper.Map<IEnumerable<SubtypeDTO>>(subtype4Collection.Data);
        return _responseBuilder
            .ForRead<IEnumerable<SubtypeDTO>>()
            .AddData(mappedSubtype4)
            .AddInformation(subtype4Collection.Information)
            .AddPaginationData(subtype4Collection.PagingInformation)
            .BuildPagedResult();
    }


    [SwaggerOperation(Summary = "Create a subtype4", OperationId = "CreateSubtype4")]
    [SwaggerResponse(StatusCodes.Status201Created, "Successfully created a subtype4.", typeof(CreateSubtypeResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerUnauthenticated]
    [HttpPost]
    public async Task<IActionResult> Create(
        [FromBody,
         SwaggerRequestBody("Define the subtype4 to create.", Required = true)]
        CreateSubtypeDTO createSubtypeDTO)
    {
        var userIds = _userIdsFactory.Create(this.User.GetCurrentUserId());
        var createSubtype = _mapper.Map<CreateSubType>(createSubtypeDTO);
        // Level is set after mapping, so the interactor receives Subtype4 whatever the mapped
        // CreateSubType held.
        createSubtype.Level = SubtypeLevel.Subtype4;
        var subtype4 = await _subtype4Interactor.Create(createSubtype, userIds);
        return _responseBuilder
            .ForCreate<SubtypeDTO>()
            .AddData(_mapper.Map<SubtypeDTO>(subtype4.Data))
            .AddInformation(subtype4.Information)
            .BuildResult();
    }

    [SwaggerOperation(Summary = "Update a subtype4", OperationId = "UpdateSubtype4")]
    [SwaggerResponse(StatusCodes.Status201Created, "Successfully updated a subtype4.", typeof(UpdateSubtypeResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerNotFound]
    [SwaggerUnauthenticated]
    [HttpPut("{iid}")]
    public async Task<IActionResult> Update(
        [FromRoute,
         SwaggerParameter("IID of the subtype4 to update.", Required = true)]
        int iid,
        [FromBody,
         SwaggerRequestBody("Define the desired state of the subtype4.", Required = true)]
        UpdateSubtypeDTO updateSubtypeDTO)
    {
        var userIds = _userIdsFactory.Create(this.User.GetCurrentUserId());
        var updatedSubtype = _mapper.Map<UpdateSubtype>(updateSubtypeDTO);
        // Id and Level are overwritten after mapping. The route iid identifies the record, not
        // anything in the body, and the level is pinned to Subtype4.
        updatedSubtype.Id = iid;
        updatedSubtype.Level = SubtypeLevel.Subtype4;
        var subtype4 = await _subtype4Interactor.Update(updatedSubtype, userIds);
        return _responseBuilder
            .ForUpdate<SubtypeDTO>()
            .AddData(_mapper.Map<SubtypeDTO>(subtype4.Data))
            .AddInformation(subtype4.Information)
            .BuildResult();
    }

    [SwaggerOperation(Summary = "Delete a subtype4", OperationId = "DeleteSubtype4")]
    [SwaggerResponse(StatusCodes.Status200OK, "Delete was successful.", typeof(DeleteSubtypeResponse))]
    [SwaggerUnauthorized]
    [SwaggerUnauthenticated]
    [SwaggerValidationError]
    [SwaggerNotFound]
    [BlockWhenNotInDevelopment]
    [HttpDelete("{iid}")]
    public async Task<IActionResult> Delete([FromRoute] int iid)
    {
        var userIds = _userIdsFactory.Create(this.User.GetCurrentUserId());
        // Delete passes the raw route iid together with the level, and no DTO is mapped.
        var subtype4DeleteResponse = await _subtype4Interactor.Delete(iid, SubtypeLevel.Subtype4, userIds);
        // The response data is the route iid echoed back, not a value from the interactor; only
        // the interactor's Information is forwarded.
        return _responseBuilder
            .ForDelete<int>()
            .AddData(iid)
            .AddInformation(subtype4DeleteResponse.Information)
            .BuildResult();
    }
}
