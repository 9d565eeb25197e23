/*
 * Exposes HTTP endpoints to list, search, read, create, update and delete users, and to read the
 * definitions of user-defined fields for users. Each action maps request DTOs into domain models
 * with AutoMapper, passes them to the user interactor together with the caller's identity, maps
 * the result back to DTOs, and wraps data and information in a response from the response builder.
 * Create and update also adjust the permission flags to fit the chosen home page. Update first
 * loads the stored user, so that its Id and existing permissions carry over into the update.
 */
using Obverel.Domain.Business.Users.Factories.Interfaces;
using Microsoft.AspNetCore.Mvc;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.User;
using Swashbuckle.AspNetCore.Annotations;
using Obverel.ApiV2.Site.Extensions.Attributes;
using Obverel.ApiV2.Site.Models.DTO.Users;
using AutoMapper;
using Obverel.ApiV2.Site.Models;
using Obverel.ApiV2.Site.Models.DTO.Users.Udfs;
using Obverel.ApiV2.Site.Models.Interfaces;
using Obverel.ApiV2.Core.Authentication;

namespace Obverel.ApiV2.Site.Controllers;

[SwaggerTag]
[ApiController]
[Route("[controller]")]
public class UsersController : ControllerBase
{
    private readonly IMapper _mapper;
    private readonly IUserInteractor _userInteractor;
    private readonly IApiResponseBuilder _responseBuilder;
    /// <summary>
    /// Turns the current user's id into the IUserIds value that every action except Delete passes
    /// to the interactor.
    /// </summary>
    private readonly IUserIdsFactory _userIdsFactory;

    public UsersController(IMapper mapper, IUserInteractor userInteractor, IApiResponseBuilder responseBuilder,
        IUserIdsFactory userIdsFactory)
    {
        _mapper = mapper;
        _userInteractor = userInteractor;
        _responseBuilder = responseBuilder;
        _userIdsFactory = userIdsFactory;
    }

    /// <summary>
    /// Binds paging and sorting from the query string, maps it to a UserFilter and returns one page
    /// of users together with paging data.
    /// </summary>
    [HttpGet]
    [SwaggerOperation(Summary = "Get all users", OperationId = "GetUsers")]
    [SwaggerResponse(200, "Successfully retrieved users.", typeof(PagedUserResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerUnauthenticated]
    public async Task<IActionResult> Get(
        [FromQuery][SwaggerParameter("Specify paging and sorting behavior.")] UserPageAndSortDTO simpleFilter)
    {
        var initiatingUser = _userIdsFactory.Create(User.GetCurrentUserId());
        var filter = _mapper.Map<UserFilter>(simpleFilter);

        // override simple filtering for system users
        // overriden because if somehow the UI people decide to only show non-system users there'd be no way for users 
        // to see system users if they needed in a list, and even then they would have a hard time
        filter.IsSystemUser = new BooleanFilter { Type = BooleanMatchType.Unrestricted };

        // The interactor applies the filter and paging for the initiating user; its Data,
        // Information and PagingInformation are copied into the paged response.
        var result = await _userInteractor.GetPaged(filter, initiatingUser);
        var mappedResultsData = _mapper.Map<IEnumerable<User>, IEnumerable<UserDTO>>(result.Data);
        return _responseBuilder.ForRead<IEnumerable<UserDTO>>()
            .AddData(mappedResultsData)
            .AddInformation(result.Information)
            .AddPaginationData(result.PagingInformation)
            .BuildPagedResult();
    }

    /// <summary>
    /// Maps the whole collection of UdfDefinition models into one UserUdfDefinitionsDTO rather than
    /// into a DTO per definition.
    /// </summary>
    [HttpGet("Udfs")]
    [SwaggerOperation(Summary = "Get user defined field definitions for users", OperationId = "GetUserUdfs")]
    [SwaggerResponse(200, "Successfully retrieved user defined field definitions.",
        typeof(UserUserDefinedFieldsDefinitionsResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerUnauthenticated]
    public async Task<IActionResult> GetUdfDefinitions()
    {
        var initiatingUser = _userIdsFactory.Create(User.GetCurrentUserId());
        var definitions = await _userInteractor.GetUserDefinedUserFieldDefinitions(initiatingUser);

        return _responseBuilder.ForRead<UserUdfDefinitionsDTO>()
            .AddData(_mapper.Map<IEnumerable<Domain.Models.UserDefinedFields.UdfDefinition>, UserUdfDefinitionsDTO>(
                definitions.Data))
            .AddInformation(definitions.Information)
            .BuildResult();
    }

    /// <summary>
    /// Looks up the user by an exact match on UserNumber, so the route iid is a user number, not
    /// the string Id.
    /// </summary>
    [HttpGet("{iid}")]
    [SwaggerOperation(Summary = "Get a user by IID", OperationId = "GetUser")]
    [SwaggerResponse(200, "Successfully retrieved user.", typeof(SingleUserResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerNotFound]
    [SwaggerUnauthenticated]
    public async Task<IActionResult> GetByIid(
        [FromRoute][SwaggerParameter("IID of the user to retrieve.")] int iid)
    {
        var initiatingUser = _userIdsFactory.Create(User.GetCurrentUserId());

        var result = await _userInteractor.Get(new UserFilter
        {
            UserNumber = new IntFilter
            {
                Type = IntMatchType.Equal,
                Values = [iid]
            }
        }, initiatingUser);

        // When no user matches, FirstOrDefault yields null, and the null mapping result is what is
        // handed to the builder with the interactor's Information.
        return _responseBuilder.ForRead<UserDTO>()
            .AddData(_mapper.Map<UserDTO>(result.Data.FirstOrDefault()))
            .AddInformation(result.Information)
            .BuildResult();
    }

    /// <summary>
    /// Maps the body to an UpdateUser, then takes the user number from the route rather than the
    /// body.
    /// </summary>
    [HttpPut("{iid}")]
    [SwaggerOperation(Summary = "Update a user", OperationId = "UpdateUser")]
    [SwaggerResponse(200, "Successfully updated the user.", typeof(SingleUserResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerNotFound]
    [SwaggerUnauthenticated]
    public async Task<IActionResult> UpdateUser(
        [FromRoute][SwaggerParameter("IID of the user to update.", Required = true)]
        int iid,
        [FromBody]
        [SwaggerRequestBody("Define the desired state of the user.", Required = true)]
        UpdateUserDTO updateUser)
    {
        var initiatingUser = _userIdsFactory.Create(User.GetCurrentUserId());
        var mappedUser = _mapper.Map<UpdateUser>(updateUser);
        // Must be set before the permission step, which uses the same iid to find the stored user.
        mappedUser.UserNumber = iid;
        // Runs before Update because it fills in the stored Id and merges permission flags into
        // mappedUser.
        await HandlePermissionsForUpdateOperation(iid, initiatingUser, mappedUser);

        var result = await _userInteractor.Update(mappedUser, initiatingUser);
        var mapped = _mapper.Map<User, UserDTO>(result.Data);
        return _responseBuilder.ForUpdate<UserDTO>()
            .AddData(mapped)
            .AddInformation(result.Information)
            .BuildResult();
    }

    /// <summary>
    /// Adds the home page permissions to the new user before it is created; the agent-permission
    /// stripping that update performs is not applied here.
    /// </summary>
    [HttpPost]
    [SwaggerOperation(Summary = "Create a user", OperationId = "CreateUser")]
    [SwaggerResponse(201, "Successfully created a user.", typeof(SingleUserResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerUnauthenticated]
    public async Task<IActionResult> Create(
        [FromBody] [SwaggerRequestBody("Define the user to create.", Required = true)]
        CreateUserDTO user)
    {
        var initiatingUser = _userIdsFactory.Create(User.GetCurrentUserId());
        var mappedUser = _mapper.Map<CreateUser>(user);

        AddNecessaryHomePagePermissions(mappedUser);

        var result = await _userInteractor.Create(mappedUser, initiatingUser);

        return _responseBuilder.ForCreate<UserDTO>()
            .AddData(_mapper.Map<UserDTO>(result.Data))
            .AddInformation(result.Information)
            .BuildResult();
    }

    /// <summary>
    /// Same flow as Get, but the filter, paging and sorting come from the request body;
    /// IsSystemUser is overridden in the same way.
    /// </summary>
    [HttpPost("Search")]
    [SwaggerOperation(Summary = "Search for users using a UserFilter", OperationId = "SearchForUsers")]
    [SwaggerResponse(200, "Successfully retrieved users.", typeof(PagedUserResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerUnauthenticated]
    public async Task<IActionResult> Search(
        [FromBody] [SwaggerRequestBody("Specify filtering, paging, and sorting behavior.", Required = true)]
        UserFilterDTO userFilterDTO)
    {
        var initiatingUser = _userIdsFactory.Create(User.GetCurrentUserId());
        var filter = _mapper.Map<UserFilter>(userFilterDTO);

        // override simple filtering for system users
        // overriden because if somehow the UI people decide to only show non-system users there'd be no way for users
        // to see system users if they needed in a list, and even then they would have a hard time
        filter.IsSystemUser = new BooleanFilter { Type = BooleanMatchType.Unrestricted };

        var result = await _userInteractor.GetPaged(filter, initiatingUser);
        var mappedResultsData = _mapper.Map<IEnumerable<User>, IEnumerable<UserDTO>>(result.Data);

        return _responseBuilder.ForRead<IEnumerable<UserDTO>>()
            .AddData(mappedResultsData)
            .AddInformation(result.Information)
            .AddPaginationData(result.PagingInformation)
            .BuildPagedResult();
    }

    /// <summary>
    /// BlockWhenNotInDevelopment guards this action. Unlike the other actions, it passes the raw
    /// current user id instead of an IUserIds, and it echoes the route iid back as the response
    /// data.
    /// </summary>
    [HttpDelete("{iid}")]
    [BlockWhenNotInDevelopment]
    [SwaggerOperation(Summary = "Delete a user", OperationId = "DeleteUser")]
    [SwaggerResponse(200, "Delete was successful", typeof(DeleteUserResponse))]
    [SwaggerUnauthorized]
    [SwaggerUnauthenticated]
    [SwaggerValidationError]
    [SwaggerNotFound]
    public async Task<IActionResult> Delete([FromRoute] int iid)
    {
        var result = await _userInteractor.Delete(iid, User.GetCurrentUserId());

        return _responseBuilder.ForDelete<int>()
            .AddData(iid)
            .AddInformation(result.Information)
            .BuildResult();
    }

    /// <summary>
    /// Only ever ORs flags in and never clears any, so calling it twice gives the same result. For
    /// example, HomePage Dashboard with RedirectAfterIssueSubmit MyIssues adds ViewDashboards and
    /// AssignIssuesToSelf.
    /// </summary>
    private static void AddNecessaryHomePagePermissions(BaseUser? mappedUser)
    {
        // A null mapping result is left untouched instead of throwing.
        if (mappedUser == null)
            return;

        // Some checks also look at RedirectAfterIssueSubmit, because the page the user is sent to
        // after submitting an issue needs the same permission as choosing it as the home page.
        if (mappedUser.HomePage == HomePage.LogIssue ||
            mappedUser.RedirectAfterIssueSubmit == RedirectAfterIssueSubmit.LogAnother)
            mappedUser.Permissions |= Domain.Models.Permissions.Permission.CreateNewIssues;

        if (mappedUser.HomePage == HomePage.SubmittedIssues)
            mappedUser.Permissions |= Domain.Models.Permissions.Permission.ViewOwnIssues;

        if (mappedUser.HomePage == HomePage.OpenIssues ||
            mappedUser.RedirectAfterIssueSubmit == RedirectAfterIssueSubmit.OpenIssues)
            mappedUser.Permissions |= Domain.Models.Permissions.Permission.OpenIssue;

        if (mappedUser.HomePage == HomePage.IssuesInQueue)
            mappedUser.Permissions |= Domain.Models.Permissions.Permission.IssueQueuesActive;

        if (mappedUser.HomePage == HomePage.Dashboard)
            mappedUser.Permissions |= Domain.Models.Permissions.Permission.ViewDashboards;

        if (mappedUser.HomePage == HomePage.MyIssues ||
            mappedUser.RedirectAfterIssueSubmit == RedirectAfterIssueSubmit.MyIssues)
            mappedUser.Permissions |= Domain.Models.Permissions.Permission.AssignIssuesToSelf;

        // Both knowledge-base home pages map to the same ArmAgent flag.
        if (mappedUser.HomePage == HomePage.KBSearch || mappedUser.HomePage == HomePage.KBArticles)
            mappedUser.Permissions |= Domain.Models.Permissions.Permission.ArmAgent;

        if (mappedUser.HomePage == HomePage.CMDashboard)
            mappedUser.Permissions |= Domain.Models.Permissions.Permission.CartModeEnabled;
        
    }

    /// <summary>
    /// Loads the stored user with the same UserNumber filter as GetByIid, copies its Id, unions its
    /// permissions into the request's, and then applies the home page rules and the agent rule.
    /// </summary>
    private async Task HandlePermissionsForUpdateOperation(int iid, IUserIds actingUser, UpdateUser mappedUser)
    {
        // get current user to fetch userId 
        var currentUser = await _userInteractor.Get(new UserFilter
        {
            UserNumber = new IntFilter
            {
                Type = IntMatchType.Equal,
                Values = [iid]
            }
        }, actingUser);

        // If no stored user matches iid, Id becomes an empty string and the update goes ahead with
        // it.
        mappedUser.Id = currentUser.Data != null && currentUser.Data.Any() ? currentUser.Data.First().Id : "";

        // bitwise OR at the end to maintain permissions in any other previously assigned permission levels
        mappedUser.Permissions |= currentUser.Data != null && currentUser.Data.Any()
            ? currentUser.Data.First().Permissions
            : 0;

        // Runs after the merge so that home page flags are added on top of both the requested and
        // the stored permissions.
        AddNecessaryHomePagePermissions(mappedUser);
        // Runs last, so for a non-agent any flag inside AgentPermisisons is cleared, whether it
        // came from the request, the stored user or the home page rules.
        RemoveAgentPermissionsIfEndUser(mappedUser);
    }

    /// <summary>
    /// Clears the AgentPermisisons bits with AND NOT when IsAgent is false and keeps every other
    /// bit. For example, stored ViewOwnIssues plus agent flags on a user set to non-agent leaves
    /// only ViewOwnIssues.
    /// </summary>
    private static void RemoveAgentPermissionsIfEndUser(UpdateUser mappedUser)
    {
        if (!mappedUser.IsAgent)
            mappedUser.Permissions = mappedUser.Permissions & ~Domain.Models.Permissions.Permission.AgentPermisisons;
    }
}
