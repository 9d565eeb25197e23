/*
 * Exposes HTTP endpoints for listing, looking up, searching, creating, updating and deleting
 * groups. Each action reads the caller's id from the request principal and, except in Delete,
 * wraps it with the user ids factory. It then maps the incoming DTO to a domain filter or command
 * through AutoMapper and calls one of the group interactors. The result is mapped back to GroupDTO
 * and passed to the response builder, together with the interactor's Information and, for lists,
 * its paging data. All three read actions share one interactor call, GetAllGroups, and differ only
 * in how they build the GroupFilter.
 */
using AutoMapper;
using Obverel.ApiV2.Core.Authentication;
using Obverel.ApiV2.Site.Extensions;
using Obverel.ApiV2.Site.Extensions.Attributes;
using Obverel.ApiV2.Site.Models;
using Obverel.ApiV2.Site.Models.DTO.Groups;
using Obverel.ApiV2.Site.Models.Interfaces;
using Obverel.Domain.Business.Groups.Interfaces;
using Obverel.Domain.Business.Users.Factories.Interfaces;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Group;
using Obverel.Domain.Models.Filters.FieldFilters;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Obverel.ApiV2.Site.Controllers
{
    /// <summary>
    /// The [controller] token resolves to "Groups", so every action below is routed under that
    /// prefix; [ApiController] makes model binding and validation failures return 400 before an
    /// action body runs.
    /// </summary>
    [SwaggerTag]
    [ApiController]
    [Route("[controller]")]
    public class GroupsController : ControllerBase
    {
        /// <summary>
        /// Used by Get, GetByIid and Search, which all go through GetAllGroups with a GroupFilter.
        /// </summary>
        private readonly IGroupInteractor _groupsInteractor;
        private readonly IDeleteGroupInteractor _deleteGroupInteractor;
        private readonly IAddGroupInteractor _addGroupInteractor;
        private readonly IEditGroupInteractor _updateGroupInteractor;
        private readonly IMapper _mapper;
        private readonly IApiResponseBuilder _responseBuilder;
        /// <summary>
        /// Turns the raw current user id into the user ids object that the read, add and edit
        /// interactors take; Delete bypasses it and passes the raw id.
        /// </summary>
        private readonly IUserIdsFactory _userIdsFactory;

        /// <summary>
        /// All dependencies come from the DI container and are only stored; no action mutates these
        /// fields.
        /// </summary>
        public GroupsController(IGroupInteractor groupsInteractor, IMapper mapper,
                IDeleteGroupInteractor deleteGroupInteractor, IAddGroupInteractor addGroupInteractor,
                IEditGroupInteractor updateGroupInteractor, IApiResponseBuilder responseBuilder,
                IUserIdsFactory userIdsFactory)
        {
            _groupsInteractor = groupsInteractor;
            _mapper = mapper;
            _deleteGroupInteractor = deleteGroupInteractor;
            _addGroupInteractor = addGroupInteractor;
            _updateGroupInteractor = updateGroupInteractor;
            _responseBuilder = responseBuilder;
            _userIdsFactory = userIdsFactory;
        }

        [HttpGet]
        [SwaggerOperation(
         Summary = "Get all groups",
         OperationId = "GetGroups")]
        [SwaggerResponse(StatusCodes.Status200OK, "Successfully retrieved groups.", typeof(PagedGroupResponse))]
        [SwaggerUnauthorized]
        [SwaggerValidationError]
        [SwaggerUnauthenticated]
        public async Task<IActionResult> Get([FromQuery][SwaggerParameter("Specify paging and sorting behavior.")] GroupPageAndSortDTO groupFilter)
        {
            // The query-string DTO maps to the same GroupFilter type that Search builds from a
            // request body, so paging and sorting follow one path in the interactor.
            var userIds = _userIdsFactory.Create(User.GetCurrentUserId());
            var exStatus = await _groupsInteractor.GetAllGroups(userIds, _mapper.Map<GroupFilter>(groupFilter));
            return _responseBuilder.ForRead<IEnumerable<GroupDTO>>()
                .AddData(!exStatus.Data.IsNullOrEmpty() ? exStatus.Data.Select(g => _mapper.Map<GroupDTO>(g)) : new List<GroupDTO>())
                .AddInformation(exStatus.Information)
                .AddPaginationData(exStatus.PagingInformation)
                .BuildPagedResult();
        }

        [HttpGet("{iid}")]
        [SwaggerOperation(
         Summary = "Get a group by IID",
         OperationId = "GetGroup")]
        [SwaggerResponse(StatusCodes.Status200OK, "Successfully retrieved the group.", typeof(SingleGroupResponse))]
        [SwaggerUnauthorized]
        [SwaggerValidationError]
        [SwaggerNotFound]
        [SwaggerUnauthenticated]
        public async Task<IActionResult> GetByIid([FromRoute][SwaggerParameter("IID of the group to retrieve.", Required = true)] int iid)
        {
            var currentUserId = _userIdsFactory.Create(User.GetCurrentUserId());
            // A single-item lookup is expressed as a list query: for iid 42, this builds an Equal
            // filter with Values {42} on page 1, so at most the matching group is expected back.
            var filter = new GroupFilter { GroupNumber = new IntFilter { Type = IntMatchType.Equal, Values = new List<int> { iid } }, PageNumber = 1 };
            var exStatus = await _groupsInteractor.GetAllGroups(currentUserId, filter);
            return _responseBuilder.ForRead<GroupDTO>()
                .AddData(exStatus.Data.IsNullOrEmpty() ? null : _mapper.Map<GroupDTO>(exStatus.Data.FirstOrDefault()))
                .AddInformation(exStatus.Information)
                .BuildResult();
        }

        [HttpPost("Search")]
        [SwaggerOperation(
         Summary = "Search for groups using a GroupFilter",
         OperationId = "SearchForGroups")]
        [SwaggerResponse(StatusCodes.Status200OK, "Successfully retrieved groups.", typeof(PagedGroupResponse))]
        [SwaggerUnauthorized]
        [SwaggerValidationError]
        [SwaggerUnauthenticated]
        public async Task<IActionResult> Search([FromBody][SwaggerParameter("Specify filtering, paging, and sorting behavior.")] GroupFilterDTO groupFilter)
        {
            // Search takes its filter from the POST body, which can carry field filters that the
            // query-string DTO in Get does not.
            var userIds = _userIdsFactory.Create(User.GetCurrentUserId());
            var exStatus = await _groupsInteractor.GetAllGroups(userIds, _mapper.Map<GroupFilter>(groupFilter));
            return _responseBuilder.ForRead<IEnumerable<GroupDTO>>()
                .AddData(!exStatus.Data.IsNullOrEmpty() ? exStatus.Data.Select(g => _mapper.Map<GroupDTO>(g)) : new List<GroupDTO>())
                .AddInformation(exStatus.Information)
                .AddPaginationData(exStatus.PagingInformation)
                .BuildPagedResult();
        }

        [HttpDelete("{iid}")]
        [BlockWhenNotInDevelopment]
        [SwaggerOperation(
         Summary = "Delete a group",
         OperationId = "DeleteGroup")]
        [SwaggerResponse(StatusCodes.Status200OK, "Delete was successful", typeof(DeleteGroupResponse))]
        [SwaggerUnauthorized]
        [SwaggerUnauthenticated]
        [SwaggerValidationError]
        [SwaggerNotFound]
        public async Task<IActionResult> Delete([FromRoute] int iid)
        {
            // The interactor receives the raw user id, unlike the other actions that use the
            // factory-built object.
            var status = await _deleteGroupInteractor.Delete(iid, User.GetCurrentUserId());
            return _responseBuilder.ForDelete<int>()
                .AddData(iid)
                .AddInformation(status.Information)
                .BuildResult();
        }

        [HttpPost]
        [SwaggerOperation(
         Summary = "Create a group",
         OperationId = "CreateGroup")]
        [SwaggerResponse(StatusCodes.Status201Created, "Successfully created a group.", typeof(CreateGroupResponse))]
        [SwaggerUnauthorized]
        [SwaggerValidationError]
        [SwaggerUnauthenticated]
        public async Task<IActionResult> Create([FromBody][SwaggerRequestBody("Define the group to create.", Required = true)] CreateGroupDTO groupDto)
        {
            var currentUserId = _userIdsFactory.Create(User.GetCurrentUserId());
            // The create DTO is mapped to the AddGroup command, and the interactor's returned
            // group, not the request, is what gets mapped back into the response.
            var group = _mapper.Map<AddGroup>(groupDto);
            var exStatus = await _addGroupInteractor.Add(group, currentUserId);
            // ForCreate matches the 201 response declared for this action, whereas update and the
            // reads declare 200.
            return _responseBuilder.ForCreate<GroupDTO>()
                .AddData(_mapper.Map<GroupDTO>(exStatus.Data))
                .AddInformation(exStatus.Information)
                .BuildResult();
        }

        [HttpPut("{iid}")]
        [SwaggerOperation(
         Summary = "Update a group",
         OperationId = "UpdateGroup")]
        [SwaggerResponse(StatusCodes.Status200OK, "Successfully updated the group.", typeof(SingleGroupResponse))]
        [SwaggerUnauthorized]
        [SwaggerValidationError]
        [SwaggerNotFound]
        [SwaggerUnauthenticated]
        public async Task<IActionResult> UpdateGroup([FromRoute][SwaggerParameter("IID of the group to update.", Required = true)] int iid,
                                                [FromBody][SwaggerRequestBody("Define the desired state of the group.", Required = true)] UpdateGroupDTO updateGroupDTO)
        {
            var currentUserId = _userIdsFactory.Create(User.GetCurrentUserId());
            var update = _mapper.Map<UpdateGroup>(updateGroupDTO);
            // Set after mapping so the route iid always overrides any group number the body
            // mapping may have produced; reversing the order would let the body choose which group
            // is edited.
            update.GroupNumber = iid;
            var exStatus = await _updateGroupInteractor.Update(update, currentUserId);
            // The response shows the group as the interactor returned it after the update, mapped
            // to GroupDTO.
            return _responseBuilder.ForUpdate<GroupDTO>()
               .AddData(_mapper.Map<GroupDTO>(exStatus.Data))
               .AddInformation(exStatus.Information)
               .BuildResult();
        }
    }
}
