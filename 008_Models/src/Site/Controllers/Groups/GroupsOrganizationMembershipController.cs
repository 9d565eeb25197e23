/*
 * Exposes HTTP endpoints that read, add, update and remove the organizations a group belongs to,
 * with the group chosen by the integer iid in the route. Each action builds user ids from the
 * current caller, maps the request DTOs with AutoMapper into a domain filter or
 * OrganizationMembership objects, and hands them with the group iid to an interactor. The read
 * goes through the get interactor, while add, update and remove all go through the other one. Each
 * action copies the interactor's Information into a result made by the response builder, and only
 * the read also adds data and paging.
 */
using AutoMapper;
using Obverel.ApiV2.Core.Authentication;
using Obverel.ApiV2.Site.Extensions.Attributes;
using Obverel.ApiV2.Site.Models;
using Obverel.ApiV2.Site.Models.DTO.Groups;
using Obverel.ApiV2.Site.Models.DTO.Memberships;
using Obverel.ApiV2.Site.Models.Interfaces;
using Obverel.Domain.Business.Groups.Interfaces;
using Obverel.Domain.Business.Users.Factories.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models.Organization;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Controllers
{
    /// <summary>
    /// Controller for managing group organization memberships.
    /// </summary>
    [SwaggerTag]
    [ApiController]
    [Route("Groups/{iid:int}/Memberships/Organizations")]
    public class GroupsOrganizationsMembershipController : Controller
    {
        /// <summary>
        /// Used only by the add, update and remove actions; the read action goes through the get
        /// interactor on the next line instead.
        /// </summary>
        private readonly IGroupOrganizationMembershipsInteractor _organizationMembershipInteractor;
        private readonly IGetGroupOrganizationMembershipsInteractor _getOrganizationMembershipInteractor;
        private readonly IMapper _mapper;
        private readonly IApiResponseBuilder _responseBuilder;
        private readonly IUserIdsFactory _userIdsFactory;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="organizationMembershipInteractor">Interactor to modify organization memberships</param>
        /// <param name="mapper">AutoMapper singleton</param>
        /// <param name="getOrganizationMembershipInteractor">Interactor to get organization memberships</param>
        /// <param name="responseBuilder">ApiResponseBuilder to build response objects</param>
        /// <param name="userIdsFactory">UserIdsFactory to build user ids</param>
        public GroupsOrganizationsMembershipController(
            IGroupOrganizationMembershipsInteractor organizationMembershipInteractor,
            IMapper mapper,
            IGetGroupOrganizationMembershipsInteractor getOrganizationMembershipInteractor,
            IApiResponseBuilder responseBuilder,
            IUserIdsFactory userIdsFactory)
        {
            _organizationMembershipInteractor = organizationMembershipInteractor;
            _mapper = mapper;
            _getOrganizationMembershipInteractor = getOrganizationMembershipInteractor;
            _responseBuilder = responseBuilder;
            _userIdsFactory = userIdsFactory;
        }

        /// <summary>
        /// Get a group's organization memberships
        /// </summary>
        /// <param name="iid"></param>
        /// <param name="filterDto"></param>
        [HttpGet]
        [SwaggerOperation(
            Summary = "Get a groups organization memberships.",
            OperationId = "GetGroupOrganizationMemberships"
        )]
        [SwaggerResponse(200, "Successfully retrieved the groups's organization memberships.", typeof(MultipleOrganizationMembershipsResponse))]
        [SwaggerUnauthorized]
        [SwaggerValidationError]
        [SwaggerNotFound]
        [SwaggerUnauthenticated]
        public async Task<IActionResult> GetOrganizationMembership(
            [FromRoute, SwaggerParameter("IID of the group whose organization memberships should be returned.", Required = true)] int iid,
            [FromQuery, SwaggerParameter("Specify paging and sorting behavior.")] GroupOrganizationMembershipPageAndSortDTO? filterDto)
        {
            // User ids come from the authenticated caller on every request and travel with each
            // interactor call, so the interactor gets both who is acting and what is asked.
            var userIds = _userIdsFactory.Create(User.GetCurrentUserId());
            // The tuple pairs the optional query paging and sorting with the route iid, so a
            // single mapping yields a filter scoped to this group; the AutoMapper configuration
            // has to accept this exact tuple type, a nullable
            // GroupOrganizationMembershipPageAndSortDTO and an int.
            var organizationMembershipFilter = _mapper.Map<OrganizationMembershipFilter>((filterDto, iid));
            var response = await _getOrganizationMembershipInteractor.Get(organizationMembershipFilter, userIds);

            // A read builder typed to the DTO sequence; data, pagination and information from the
            // interactor result are attached before the paged result is built.
            var responseObject = _responseBuilder.ForRead<IEnumerable<OrganizationMembershipDTO>>();
            // Domain memberships in response.Data become DTOs here, so the response carries DTOs
            // and not the interactor's domain objects.
            var data = _mapper.Map<IEnumerable<OrganizationMembershipDTO>>(response.Data);
            responseObject
                .AddData(data)
                .AddPaginationData(response.PagingInformation)
                .AddInformation(response.Information);

            return responseObject.BuildPagedResult();
        }

        /// <summary>
        /// Assign an organization to a group
        /// </summary>
        /// <param name="iid"></param>
        /// <param name="membershipRequest"></param>
        [HttpPost]
        [SwaggerOperation(
            Summary = "Add organization memberships to a group",
            OperationId = "AddGroupOrganizationMemberships"
        )]
        [SwaggerResponse(201, "Successfully added organization memberships to the group.", typeof(ApiResponseTraceId))]
        [SwaggerUnauthorized]
        [SwaggerValidationError]
        [SwaggerNotFound]
        [SwaggerUnauthenticated]
        public async Task<IActionResult> AddOrganizationMembership(
            [FromRoute, SwaggerParameter("IID of the group to add organization memberships to.", Required = true)] int iid,
            [FromBody, SwaggerRequestBody("Define the organization memberships to add to the group.", Required = true)] ICollection<CreateOrganizationMembershipDTO> membershipRequest)
        {
            // The whole body collection maps to OrganizationMembership objects in one call; an
            // empty body array reaches Add as an empty sequence.
            var userIds = _userIdsFactory.Create(User.GetCurrentUserId());
            var organizationMemberships = _mapper.Map<IEnumerable<OrganizationMembership>>(membershipRequest);
            // The target group comes from the route iid, not from the body, so the URL fixes which
            // group is changed.
            var response = await _organizationMembershipInteractor.Add(iid, organizationMemberships, userIds);

            // Nothing is returned as data on success; the empty create result carries only the
            // interactor's Information.
            return _responseBuilder.ForCreate<object>()
                .AddInformation(response.Information)
                .BuildEmptyResult();
        }

        /// <summary>
        /// Update a goup's organization memberships
        /// </summary>
        /// <param name="iid"></param>
        /// <param name="membershipRequest"></param>
        [HttpPut]
        [SwaggerOperation(
            Summary = "Update properties of a group's organization memberships",
            OperationId = "SetGroupOrganizationMemberships"
        )]
        [SwaggerResponse(201, "Successfully updated the properties of the groups's organization memberships.", typeof(ApiResponseTraceId))]
        [SwaggerUnauthorized]
        [SwaggerValidationError]
        [SwaggerNotFound]
        [SwaggerUnauthenticated]
        public async Task<IActionResult> UpdateOrganizationMembership(
            [FromRoute, SwaggerParameter("IID of the group whose organization memberships should be updated.", Required = true)] int iid,
            [FromBody, SwaggerRequestBody("Define the desired state of the groups's organization memberships.", Required = true)] ICollection<UpdateOrganizationMembershipDTO> membershipRequest)
        {
            var userIds = _userIdsFactory.Create(User.GetCurrentUserId());
            // Update DTOs map to the same OrganizationMembership type that Add uses, and the group
            // iid again comes only from the route.
            var organizationMemberships = _mapper.Map<IEnumerable<OrganizationMembership>>(membershipRequest);
            var response = await _organizationMembershipInteractor.Update(iid, organizationMemberships, userIds);

            // The update builder yields an empty body with just the interactor's Information, as
            // the add and delete actions do.
            return _responseBuilder.ForUpdateEmptyResponse<object>()
                .AddInformation(response.Information)
                .BuildEmptyResult();
        }

        /// <summary>
        /// Remove organization assignments from a group 
        /// </summary>
        /// <param name="iid"></param>
        /// <param name="organizations"></param>
        [HttpDelete]
        [SwaggerOperation(
            Summary = "Remove organization memberships from a group",
            OperationId = "RemoveGroupOrganizationMemberships"
        )]
        [SwaggerResponse(200, "Successfully removed organization memberships from the group.", typeof(ApiResponseTraceId))]
        [SwaggerUnauthorized]
        [SwaggerValidationError]
        [SwaggerNotFound]
        [SwaggerUnauthenticated]
        public async Task<IActionResult> DeleteOrganizationMembership(
            [FromRoute, SwaggerParameter("IID of the group whose organization memberships should be removed.", Required = true)] int iid,
            [FromBody, SwaggerRequestBody("IIDs of the organizations that should be removed from the group's memberships.", Required = true)] ICollection<RemoveOrganizationMembershipDTO> organizations)
        {
            var userIds = _userIdsFactory.Create(User.GetCurrentUserId());
            // Removal needs only organization ids: each DTO becomes an OrganizationMembership
            // whose Id is its OrganizationIid, with all other properties left at their defaults.
            // The Select is deferred, so this projection runs when Remove enumerates the sequence.
            var response = await _organizationMembershipInteractor.Remove(
                iid,
                organizations.Select(o => new OrganizationMembership { Id = o.OrganizationIid }),
                userIds
            );

            // The delete builder takes the place of the create or update one; the result again
            // holds only the Information.
            return _responseBuilder.ForDelete<object>()
                .AddInformation(response.Information)
                .BuildEmptyResult();
        }
    }
}
