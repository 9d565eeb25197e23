using System.Data;
using Obverel.Domain.DataAccess.Repository.Visibility.Interfaces;
using Obverel.Domain.Models.Visibility;
using Microsoft.Extensions.Logging;
using SqlKata;

namespace Obverel.Domain.DataAccess.Repository.Visibility;

/// <summary>
/// Repository for generating query components that wrap user/org visibility across users tables.
/// </summary>
public class UserAndOrgVisibilityWrapper : DapperRepository, IUserAndOrgVisibilityWrapper
{
    /// <summary>
    /// Initializes a new instance of the <see cref="UserAndOrgVisibilityWrapper"/> class.
    /// </summary>
    /// <param name="connection">The database connection.</param>
    /// <param name="logger">The logger instance for logging operations.</param>
    public UserAndOrgVisibilityWrapper(IDbConnection connection, ILogger<UserAndOrgVisibilityWrapper> logger)
        : base(connection, logger)
    {
    }

    /// <summary>
    /// Expects to be provided a query and will append CTE-style tables to the front of it that determine
    /// visibility for the user and organization tables.
    /// </summary>
    /// <param name="query">The query to append user/org visibility CTEs to.</param>
    /// <param name="contextUser">The user context used to determine visibility permissions.</param>
    public void AppendUserAndOrgVisibilityTablesToQuery(Query query, ContextUser contextUser)
    {
        // The organization CTE must be added first because UsersUserCanView reads
        // OrganizationsUsersCanView. A CTE can only refer to CTEs defined before it.
        AppendOrganizationVisibilityForUserQuery(query, contextUser);
        var viewableUsersQuery = GetViewableUsersQuery();
        query.With("UsersUserCanView", viewableUsersQuery);
    }

    /// <summary>
    /// Appends an organization visibility CTE to the front of the query as "OrganizationsUsersCanView". That table
    /// identifies which organizations are visible to the viewing user as well as the viewing user's effective permissions
    /// usage of users within that organization.
    /// </summary>
    /// <param name="query">The query to append the organization visibility CTE to.</param>
    /// <param name="contextUser">The user context used to determine organization visibility permissions.</param>
    private static void AppendOrganizationVisibilityForUserQuery(Query query, ContextUser contextUser)
    {
        Query orgVisibilitySubQuery;
        // True admins and users outside the internal organization get every organization: the
        // comma join pairs the one user with every Organizations row, with all flags set. For
        // example, 40 organizations give 40 rows, and only the primary one has IsPrimary = 1.
        if (contextUser.EffectivePermissions.IsTrueAdmin || !contextUser.IsInInternalOrganization)
            orgVisibilitySubQuery = new Query()
                .FromRaw(
                    "Users AS u, Organizations AS o")
                .Where("u.UserId", contextUser.UserId)
                .Select("u.UserID", "o.OrganizationID")
                .SelectRaw("1 AS CanViewOrganizationsUsers")
                .SelectRaw("1 AS AllowIssueEditingWithEditPermissions")
                .SelectRaw("IIF([o].[OrganizationID] = [u].[PrimaryOrganizationId], 1, 0) AS IsPrimary");
        else
            orgVisibilitySubQuery = GetPrimaryOrgMembershipQuery(contextUser.UserId)
                .Union(GetNonPrimaryOrgMembershipsQuery(contextUser.UserId));

        // The CTE name is referenced literally by GetViewableUsersQuery and by outer queries, so
        // it must not change.
        query.With("OrganizationsUsersCanView", orgVisibilitySubQuery);
    }

    /// <summary>
    /// Gets a query for retrieving the primary organization membership for a user.
    /// </summary>
    /// <param name="userId">The user ID to get the primary organization membership for.</param>
    /// <returns>A SqlKata query that returns the user's primary organization with full visibility permissions.</returns>
    private static Query GetPrimaryOrgMembershipQuery(string userId)
    {
        // The primary organization always gets full visibility. Users whose SystemUser is not null
        // get no row from this half.
        return new Query("Users AS u")
            .Where("u.UserId", userId)
            .WhereNull("u.SystemUser")
            .Select("u.{UserId, PrimaryOrganizationId AS OrganizationID}")
            .SelectRaw("1 AS CanViewOrganizationsUsers")
            .SelectRaw("1 AS AllowIssueEditingWithEditPermissions")
            .SelectRaw("1 AS IsPrimary");
    }

    /// <summary>
    /// Gets a query for retrieving a user's non-primary organization memberships, with the visibility and editing
    /// flags granted only where the user's primary organization handles internal issues.
    /// </summary>
    /// <param name="userId">The user ID to get the non-primary organization memberships for.</param>
    /// <returns>A SqlKata query that returns the user's non-primary organization memberships with permission flags.</returns>
    private static Query GetNonPrimaryOrgMembershipsQuery(string userId)
    {
        // The inner join limits rows to organizations the user is a member of, and the primary
        // organization is excluded so it is not listed twice. Flags are 1 only when the primary
        // organization has InternalIssues = 1 and the membership flag is 1. When the primary
        // organization is missing, the left join yields null and both flags become 0.
        return new Query("Users AS u")
            .Join("OrganizationsMembers AS om", "u.UserID", "om.UserId")
            .LeftJoin("Organizations AS o", "u.PrimaryOrganizationId", "o.OrganizationID")
            .Where("u.UserID", userId)
            .WhereRaw("om.OrganizationID <> u.PrimaryOrganizationId")
            .Select("u.UserID")
            .Select("om.OrganizationId AS OrganizationID")
            .SelectRaw("IIF([o].[InternalIssues] = 1 AND [om].[CanViewUsers] = 1, 1, 0) AS CanViewOrganizationsUsers")
            .SelectRaw("IIF([o].[InternalIssues] = 1 AND [om].[AllowIssueEditingWithEditPermissions] = 1, 1, 0) AS AllowIssueEditingWithEditPermissions")
            .SelectRaw("0 AS IsPrimary");
    }

    /// <summary>
    /// Gets a query for what users may be viewed based in the OrganizationsUsersCanView CTE.
    /// </summary>
    /// <returns>A SqlKata query that returns the list of viewable user IDs.</returns>
    private static Query GetViewableUsersQuery()
    {
        // Only organizations flagged CanViewOrganizationsUsers contribute members. Distinct lists
        // a user who belongs to several of them once.
        return new Query("OrganizationsUsersCanView AS oucv")
            .Join("OrganizationsMembers AS om", "oucv.OrganizationId", "om.OrganizationId")
            .WhereTrue("oucv.CanViewOrganizationsUsers")
            .Select("om.UserId")
            .Distinct();
    }
}
