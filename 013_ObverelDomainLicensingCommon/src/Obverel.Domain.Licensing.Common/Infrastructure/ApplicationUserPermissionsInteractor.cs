/*
 * Works out users' effective permissions from a SQL Server database and reports them in several
 * shapes. Permission rows (PermissionsSource) are read either for one user or for every user
 * matching a permission mask. Each row is a user's own row or a row inherited from a group the
 * user belongs to. For each user, EvaluatePermissionsForUser runs a fixed pipeline of steps on a
 * UserPermissionState, each step reading the CurrentPermissions the earlier steps left behind. The
 * public methods then turn that state into per-permission grant records, user ID lists, (user,
 * permission name) pairs or per-permission user counts. The licence key decides which composite
 * counts as agent-only permissions, and names such as IsSysAdmin and IsTrueAdmin act as
 * pseudo-permissions that carry no flag bits.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Obverel.Domain.Licensing.Common.LicenseKeyModel;
using Obverel.Domain.Models.Permissions;
using Obverel.Domain.Models.User;
using Microsoft.Data.SqlClient;

namespace Obverel.Domain.Licensing.Common.Infrastructure;

#pragma warning disable CA1861
public class ApplicationUserPermissionsInteractor
{
    #region Private Constants
    
    /// <summary>
    /// Pseudo-permission names: they can appear in a requested name list or as PermissionName on a
    /// grant record, but they match no Permission flag, so GetPermissionsFromFilterSet ignores
    /// them.
    /// </summary>
    private const string _isAgentPseudoPermissionName = "IsAgent";
    /// <summary>
    /// Besides naming the pseudo-permission, this text is used as the column name when the
    /// IsSysAdmin column is read from query results, so renaming it changes which column the
    /// readers look up.
    /// </summary>
    private const string _isSysAdminPseudoPermissionName = "IsSysAdmin";
    private const string _isTrueAdminPseudoPermissionName = "IsTrueAdmin";
    private const string _usingOrgUserDefinedFieldsPseudoPermissionName = "UsingOrgUDefs";
    private const string _usingUserUserDefinedFieldsPseudoPermissionName = "UsingUserUDefs";
    
    #endregion

    #region Public Static Interface
    
    /// <summary>
    /// Builds the full permission picture for one user on a connection this method opens and
    /// disposes itself; all rows are read before the connection closes, and evaluation then runs in
    /// memory.
    /// </summary>
    public static ApplicationUserPermissions GetApplicationUserPermissionsForUserID(
        LicenseKeyModel.LicenseKeyModel licenseKeyModel,
        string userId,
        bool shouldDisregardActiveStatus,
        string databaseConnectionString)
    {
        // The licence check comes first, so a null licence throws even when userId is empty.
        ThrowExceptionIfLicenseKeyIsNull(licenseKeyModel);

        // An empty or null userId returns an empty result rather than throwing; the connection
        // string is not validated in that case, because its check comes after this one.
        if (string.IsNullOrEmpty(userId))
        {
            return new ApplicationUserPermissions();
        }

        ThrowExceptionIfDatabaseConnectionStringIsNullOrEmpty(databaseConnectionString);

        var validAgentPermissions = GetAgentPermissions(licenseKeyModel);

        UserDefinedFields userDefinedFields;
        List<PermissionsSource>? permissionsSources;

        using (var connection = new SqlConnection(databaseConnectionString))
        {
            connection.Open();

            // The user-defined-field switches are read once per call and feed both the result
            // object and the UsingOrgUDefs/UsingUserUDefs pseudo-permission entries.
            userDefinedFields = GetSystemUserDefinedFieldsActiveState(connection);
            // Explicit rows come first, followed by one inherited row per group membership; ToList
            // materialises both while the connection is still open.
            permissionsSources = GetPermissionSources(userId, connection)?.ToList();
        }

        // The user's own non-inherited row is required; an ID with no Users row yields null here
        // and an empty result below rather than an exception.
        var user = GetUserFromPermissionSources(userId, permissionsSources);

        if (user == null)
        {
            return new ApplicationUserPermissions();
        }

        // Evaluation honours shouldDisregardActiveStatus here; the bulk-query methods always pass
        // false.
        var userState = EvaluatePermissionsForUser(user, permissionsSources, shouldDisregardActiveStatus, validAgentPermissions);
        // Yields one entry per known permission, restricted to non-agent permissions for non-agent
        // users, followed by the pseudo-permission entries.
        var grantedPermissions = GetAllPermissionStatesForUser(userState, licenseKeyModel, (Permission)validAgentPermissions, userDefinedFields);

        var applicationUserPermissions = new ApplicationUserPermissions(userState.User, userDefinedFields, grantedPermissions);

        return applicationUserPermissions;
    }

    /// <summary>
    /// Same evaluation as the overload above, but on a connection the caller owns: it must already
    /// be open for ExecuteReader to run, and it is neither opened nor disposed here.
    /// </summary>
    public static ApplicationUserPermissions GetApplicationUserPermissionsForUserID(
        LicenseKeyModel.LicenseKeyModel licenseKeyModel, 
        string userId, 
        bool shouldDisregardActiveStatus,
        SqlConnection connection)
    {
        ThrowExceptionIfLicenseKeyIsNull(licenseKeyModel);

        if (string.IsNullOrEmpty(userId))
        {
            return new ApplicationUserPermissions();
        }

        // The connection is checked only after the empty-userId shortcut, so a null connection
        // with an empty userId still returns an empty result.
        ThrowExceptionIfConnectionIsNull(connection);

        var validAgentPermissions = GetAgentPermissions(licenseKeyModel);

        var userDefinedFields = GetSystemUserDefinedFieldsActiveState(connection);
        var permissionsSources = GetPermissionSources(userId, connection)?.ToList();
        var user = GetUserFromPermissionSources(userId, permissionsSources);

        if (user == null)
        {
            return new ApplicationUserPermissions();
        }

        var userState = EvaluatePermissionsForUser(user, permissionsSources, shouldDisregardActiveStatus, validAgentPermissions);
        var grantedPermissions = GetAllPermissionStatesForUser(userState, licenseKeyModel, (Permission)validAgentPermissions, userDefinedFields);

        var applicationUserPermissions = new ApplicationUserPermissions(userState.User, userDefinedFields, grantedPermissions);

        return applicationUserPermissions;
    }
    
    #endregion

    #region Public Static Methods

    /// <summary>
    /// Returns the IDs of users who hold at least one of the named permissions, or who meet a
    /// requested IsSysAdmin or IsTrueAdmin pseudo-permission. Active status is always respected.
    /// </summary>
    public static IEnumerable<string> GetUserIdsGrantedSpecificPermissions(
        string delimitedPermissionNames,
        LicenseKeyModel.LicenseKeyModel licenseKeyModel,
        string databaseConnectionString)
    {
        ThrowExceptionIfLicenseKeyIsNull(licenseKeyModel);
        ThrowExceptionIfDatabaseConnectionStringIsNullOrEmpty(databaseConnectionString);

        // Splits on ',' or ';' and drops empty pieces; pieces are not trimmed, so "Log, Events"
        // produces " Events", which matches no name. A null input becomes an empty list and is
        // rejected on the next line.
        var permissionNameSet = delimitedPermissionNames?.Split(_splitDelimiters, StringSplitOptions.RemoveEmptyEntries).ToList() ?? [];
        ThrowExceptionIfPermissionNameSetIsNullOrEmpty(permissionNameSet);

        // Mask of the real permissions named; it is 0 when only pseudo-names are given, and users
        // then pass the filter only through the pseudo-permission checks.
        var permissions = GetPermissionsFromFilterSet(permissionNameSet);
        var validAgentPermissions = GetAgentPermissions(licenseKeyModel);

        // Reads candidates for every user in one query, and system-user rows are already removed
        // on return.
        var permissionsSource = GetPermissionSources(permissionNameSet, databaseConnectionString);

        var users = new List<string>();

        // Grouping is case-insensitive on UserId, so each group holds one user's own row plus the
        // inherited rows from each of that user's groups.
        foreach (var permissions1 in permissionsSource.GroupBy(p => p.UserId, StringComparer.InvariantCultureIgnoreCase))
        {
            var permissionSources = permissions1.ToList();
            // A group can lack the user's own row, for example when the explicit part of the query
            // excludes a template record; such groups are skipped.
            var user = GetUserFromPermissionSources(permissions1.Key, permissionSources);

            if (user == null)
            {
                continue;
            }

            var userPermissionState = EvaluatePermissionsForUser(user, permissionSources, false, validAgentPermissions);

            if (!UserHasFilteredPermissionsOrPseudoPermissions(userPermissionState, permissions, permissionNameSet))
            {
                continue;
            }

            users.Add(userPermissionState.User.UserId);
        }

        return users;
    }

    /// <summary>
    /// Like GetUserIdsGrantedSpecificPermissions, but returns one (userId, permissionName) pair per
    /// requested real permission the user holds, plus IsSysAdmin/IsTrueAdmin pairs when those were
    /// requested and are met.
    /// </summary>
    public static IEnumerable<Tuple<string, string>> GetUserIdsGrantedSpecificPermissionsWithPermissionNames(
        string delimitedPermissionNames,
        LicenseKeyModel.LicenseKeyModel licenseKeyModel,
        string databaseConnectionString)
    {
        ThrowExceptionIfLicenseKeyIsNull(licenseKeyModel);
        ThrowExceptionIfDatabaseConnectionStringIsNullOrEmpty(databaseConnectionString);

        var permissionNameSet = delimitedPermissionNames?.Split(_splitDelimiters, StringSplitOptions.RemoveEmptyEntries).ToList() ?? [];
        ThrowExceptionIfPermissionNameSetIsNullOrEmpty(permissionNameSet);

        var permissions = GetPermissionsFromFilterSet(permissionNameSet);
        var validAgentPermissions = GetAgentPermissions(licenseKeyModel);

        var permissionsSource = GetPermissionSources(permissionNameSet, databaseConnectionString);

        var userPermissions = new List<Tuple<string, Permission>>();
        var pseudoPermissions = new List<Tuple<string, string>>();

        foreach (var permissions1 in permissionsSource.GroupBy(p => p.UserId, StringComparer.InvariantCultureIgnoreCase))
        {
            var permissionSources = permissions1.ToList();
            var user = GetUserFromPermissionSources(permissions1.Key, permissionSources);

            if (user == null)
            {
                continue;
            }

            var userPermissionState = EvaluatePermissionsForUser(user, permissionSources, false, validAgentPermissions);

            if (!UserHasFilteredPermissionsOrPseudoPermissions(userPermissionState, permissions, permissionNameSet))
            {
                continue;
            }

            // The effective mask is narrowed to the requested real permissions, so unrequested
            // permissions never appear in the output.
            userPermissions.Add(new Tuple<string, Permission>(userPermissionState.User.UserId, userPermissionState.CurrentPermissions & permissions));
            
            // The callbacks run only when the pseudo-name was requested, the user is active and
            // the admin condition holds; they add the pair to the separate pseudo list.
            AddPseudoSysAdminPermission(userPermissionState, permissionNameSet, permissionState =>
            {
                pseudoPermissions.Add(new Tuple<string, string>(permissionState.User.UserId, _isSysAdminPseudoPermissionName));
            });
            
            AddPseudoTrueAdminPermission(userPermissionState, permissionNameSet, permissionState =>
            {
                pseudoPermissions.Add(new Tuple<string, string>(permissionState.User.UserId, _isTrueAdminPseudoPermissionName));
            });
        }

        // Crosses every known permission value with every stored user mask and keeps a pair when
        // all of that value's bits are set, so results come grouped by permission first, then by
        // user. Pseudo pairs are appended last. For example, if user u holds Log and LogReply,
        // "Log,IsTrueAdmin" was requested and u holds CanAdministrate, the output is (u, name of
        // Log) and then (u, "IsTrueAdmin").
        return _permissionValues
            .SelectMany(p =>
                userPermissions,
                (p, u) => new { permission = p, userPermissionState = u })
            .Where(k => k.userPermissionState.Item2.HasFlag(k.permission))
            .Select(k => new Tuple<string, string>(k.userPermissionState.Item1, k.permission.GetName()))
            .Concat(pseudoPermissions);
    }

    /// <summary>
    /// Same output as GetUserIdsGrantedSpecificPermissionsWithPermissionNames, but restricted by
    /// userId. The queries match userId with SQL LIKE, so wildcard characters in it match several
    /// users.
    /// </summary>
    public static IEnumerable<Tuple<string, string>> GetUserIDsWithPermissionsForUsersGrantedSpecificPermissionsWithId(
        string userId,
        string delimitedPermissionNames,
        LicenseKeyModel.LicenseKeyModel licenseKeyModel, 
        string databaseConnectionString)
    {
        ThrowExceptionIfLicenseKeyIsNull(licenseKeyModel);
        ThrowExceptionIfDatabaseConnectionStringIsNullOrEmpty(databaseConnectionString);

        var permissionNameSet = delimitedPermissionNames?.Split(_splitDelimiters, StringSplitOptions.RemoveEmptyEntries).ToList() ?? [];
        ThrowExceptionIfPermissionNameSetIsNullOrEmpty(permissionNameSet);

        var permissions = GetPermissionsFromFilterSet(permissionNameSet);
        var validAgentPermissions = GetAgentPermissions(licenseKeyModel);

        List<PermissionsSource> permissionsSource;

        using (var connection = new SqlConnection(databaseConnectionString))
        {
            connection.Open();
            // The database filter adds CanAdministrate when IsTrueAdmin is requested, so
            // true-admin candidates are fetched; the in-memory filter still uses the narrower
            // permissions mask.
            permissionsSource = GetPermissionSourcesFilteredByPermissions(userId, GetPermissionsFromFilterSetIncludingPseudoEquivalents(permissionNameSet), connection).ToList();
        }

        var userPermissions = new List<Tuple<string, Permission>>();
        var pseudoPermissions = new List<Tuple<string, string>>();

        // This path calls the user-filtered query directly, so system-user rows are removed here
        // instead of inside GetPermissionSources.
        foreach (var permissions1 in RemoveSystemUsersFromPermissionSources(permissionsSource).GroupBy(p => p.UserId, StringComparer.InvariantCultureIgnoreCase))
        {
            var permissionSources = permissions1.ToList();
            var user = GetUserFromPermissionSources(permissions1.Key, permissionSources);

            if (user == null)
            {
                continue;
            }

            var userPermissionState = EvaluatePermissionsForUser(user, permissionSources, false, validAgentPermissions);

            if (!UserHasFilteredPermissionsOrPseudoPermissions(userPermissionState, permissions, permissionNameSet))
            {
                continue;
            }

            userPermissions.Add(new Tuple<string, Permission>(userPermissionState.User.UserId, userPermissionState.CurrentPermissions & permissions));
            AddPseudoSysAdminPermission(userPermissionState, permissionNameSet, permissionState =>
            {
                pseudoPermissions.Add(new Tuple<string, string>(permissionState.User.UserId, _isSysAdminPseudoPermissionName));
            });
            AddPseudoTrueAdminPermission(userPermissionState, permissionNameSet, permissionState =>
            {
                pseudoPermissions.Add(new Tuple<string, string>(permissionState.User.UserId, _isTrueAdminPseudoPermissionName));
            });
        }

        return _permissionValues
            .SelectMany(p =>
                userPermissions,
                (p, u) => new { permission = p, userPermissionState = u })
            .Where(k => k.userPermissionState.Item2.HasFlag(k.permission))
            .Select(k => new Tuple<string, string>(k.userPermissionState.Item1, k.permission.GetName()))
            .Concat(pseudoPermissions);
    }

    /// <summary>
    /// Counts, for each permission in the agent composite, how many users hold it; the keys are
    /// permission names. Permissions held by nobody still get a key with count 0.
    /// </summary>
    public static IDictionary<string, long> GenerateUserSummaryStatisticsDictionary(
        LicenseKeyModel.LicenseKeyModel licenseKeyModel,
        string databaseConnectionString)
    {
        ThrowExceptionIfLicenseKeyIsNull(licenseKeyModel);
        ThrowExceptionIfDatabaseConnectionStringIsNullOrEmpty(databaseConnectionString);

        var permissions = (Permission)CompositePermissions.AgentPermissions;
        var validAgentPermissions = GetAgentPermissions(licenseKeyModel);

        List<PermissionsSource> permissionsSource;

        using (var connection = new SqlConnection(databaseConnectionString))
        {
            connection.Open();
            // The summary query takes only rows whose RecordType is 'User' and that are not system
            // users in their explicit part; inherited rows from system-user groups are removed by
            // the filter on the next loop.
            permissionsSource = GetPermissionSourcesFilteredByPermissionsForSummary(permissions, connection).ToList();
        }

        var userPermissions = new List<Tuple<string, string>>();

        foreach (var permissions1 in RemoveSystemUsersFromPermissionSources(permissionsSource).GroupBy(p => p.UserId, StringComparer.InvariantCultureIgnoreCase))
        {
            var permissionSources = permissions1.ToList();
            var user = GetUserFromPermissionSources(permissions1.Key, permissionSources);

            if (user == null)
            {
                continue;
            }

            var userPermissionState = EvaluatePermissionsForUser(user, permissionSources, false, validAgentPermissions);

            // Users with none of the agent permissions contribute nothing to any count.
            if ((userPermissionState.CurrentPermissions & permissions) == 0)
            {
                continue;
            }

            var grantedPermissionsForSummary = GetGrantedPermissionsForSummary(userPermissionState).ToList();
            // One pair is added per held permission whose bits all lie in the agent mask; each
            // user contributes at most one pair per permission name.
            userPermissions.AddRange(grantedPermissionsForSummary
                .Where(p => permissions.HasFlag(p.Permission))
                .Select(p => new Tuple<string, string>(userPermissionState.User.UserId, p.PermissionName)));
        }

        // Selects the keys: every known permission that shares at least one bit with the agent
        // mask.
        var permissionsToSummarizeUserCounts = PermissionNames.Values.Where(p => (p & permissions) != 0);

        // Each count tallies matching names across all users' pairs. For example, if users a and b
        // hold X and only a holds Y, the result is X→2, Y→1.
        return permissionsToSummarizeUserCounts.ToDictionary(p => p.GetName(), v => (long)userPermissions.Count(p => p.Item2.Equals(v.GetName())));
    }

    /// <summary>
    /// Single-user rows: explicit rows are followed by inherited rows. Only the explicit ones can
    /// be picked as the user's own row.
    /// </summary>
    private static IEnumerable<PermissionsSource> GetPermissionSources(string userId, SqlConnection connection)
    {
        var explicitPermissions = GetExplicitPermissionsForUser(userId, connection);
        var inheritedPermissions = GetInheritedPermissionsForUser(userId, connection);

        return explicitPermissions.Concat(inheritedPermissions);
    }

    /// <summary>
    /// Opens and disposes its own connection, then drops system-user rows. For an inherited row,
    /// the flag reflects the group, so all rows from a system-user group disappear.
    /// </summary>
    private static IEnumerable<PermissionsSource> GetPermissionSources(IReadOnlyCollection<string> permissionNameSet, string databaseConnectionString)
    {
        List<PermissionsSource> permissionSources;

        using (var connection = new SqlConnection(databaseConnectionString))
        {
            connection.Open();
            permissionSources = GetPermissionSourcesFilteredByPermissions(GetPermissionsFromFilterSetIncludingPseudoEquivalents(permissionNameSet), connection).ToList();
        }

        return RemoveSystemUsersFromPermissionSources(permissionSources);
    }

    private static IEnumerable<PermissionsSource> GetPermissionSourcesFilteredByPermissions(Permission permissions, SqlConnection connection)
    {
        return GetExplicitPermissionsForUsersFilteredByPermissions(permissions, connection);
    }

    private static IEnumerable<PermissionsSource> GetPermissionSourcesFilteredByPermissionsForSummary(Permission permissions, SqlConnection connection)
    {
        return GetExplicitPermissionsForUsersFilteredByPermissionsForSummary(permissions, connection);
    }

    private static IEnumerable<PermissionsSource> GetPermissionSourcesFilteredByPermissions(string userId, Permission permissions, SqlConnection connection)
    {
        return GetExplicitPermissionsForUsersFilteredByUserAndPermissions(userId, permissions, connection);
    }

    /// <summary>
    /// One row per group the user belongs to. IsActive is the group's Inactive bit flipped,
    /// IsSysAdmin is forced to 0, UserTypeID is the group's type, and Permissions is NULL when the
    /// group has no UserPermissions row.
    /// </summary>
    private static IEnumerable<PermissionsSource> GetInheritedPermissionsForUser(string userId, SqlConnection connection)
    {
        const string userIdVariable = "@UserId";
        const string inheritedPermissionsQueryTemplate = @"
    SELECT
        [gm].[UserID]
        , [Source].[UserID] [SourceId]
        , CONVERT(BIT, [Source].[Inactive] ^ 1) [IsActive]
        , CONVERT(BIT, 0) [IsSysAdmin]
        , [Source].[UserTypeID]
        , CONVERT(BIT, 1) [PermissionsInheritedFromGroup]
        , [uab].[Permissions]
        , CONVERT(BIT, IIF([Source].[SystemUser] IS NOT NULL, 1, 0)) [IsSystemUser]
    FROM [Users] [Source]
    INNER JOIN [GroupsMembers] [gm] ON [Source].[UserID] = [gm].[GroupID]
    LEFT OUTER JOIN [UserPermissions] [uab] ON [uab].[UserId] = [gm].[GroupID]
    WHERE [gm].[UserId] = @UserId
";

        // The inherited reader fixes CanLogin to false and does not read the IsSystemUser column
        // this query selects.
        return GetInheritedPermissionSourcesFromDatabase(connection, inheritedPermissionsQueryTemplate, new SqlParameter(userIdVariable, userId));
    }

    /// <summary>
    /// The user's own row, joined to the user's UserPermissions row; Permissions is NULL when there
    /// is none. This query applies no RecordType filter.
    /// </summary>
    private static IEnumerable<PermissionsSource> GetExplicitPermissionsForUser(string userId, SqlConnection connection)
    {
        const string userIdVariable = "@UserId";

        const string explicitPermissionsQueryTemplate = @"
    SELECT
        [u].[UserID]
        , [u].[UserID] [SourceId]
        , CONVERT(BIT, [u].[Inactive] ^ 1) [IsActive]
        , CONVERT(BIT, [u].[IsSysAdmin]) [IsSysAdmin]
        , CONVERT(BIT, [u].[CannotLogin] ^ 1) [CanLogin]
        , [u].[UserTypeID]
        , CONVERT(BIT, 0) [PermissionsInheritedFromGroup]
        , [uab].[Permissions]
        , CONVERT(BIT, IIF([u].[SystemUser] IS NOT NULL, 1, 0)) [IsSystemUser]
    FROM [Users] [u]
    LEFT OUTER JOIN [UserPermissions] [uab] ON [uab].[UserId] = [u].[UserID]
    WHERE [u].[UserId] = @UserId
";

        return GetExplicitPermissionsSourcesFromDatabase(connection, explicitPermissionsQueryTemplate, new SqlParameter(userIdVariable, userId));
    }

    /// <summary>
    /// The CTE gathers inherited rows from every group whose permissions overlap the mask. The
    /// UNION ALL adds each non-template user's own row when that user overlaps the mask directly,
    /// is a sysadmin, or appears in the CTE. That last condition guarantees group-reached users
    /// also carry the own row GetUserFromPermissionSources needs. With a mask of 0, for example
    /// when only IsSysAdmin is requested, no row passes the bitwise test, so only sysadmins come
    /// back. Every table is read with READUNCOMMITTED.
    /// </summary>
    private static IEnumerable<PermissionsSource> GetExplicitPermissionsForUsersFilteredByPermissions(Permission permissions, SqlConnection connection)
    {
        const string permissionToSearchForVariable = "@PermissionsToSearchFor";
        const string explicitPermissionsForAllUsersByPermissionsQueryTemplate = @"
    ;WITH InheritedPermissions AS
    (
        SELECT
            [gm].[UserID]
            , [Source].[UserID] [SourceId]
            , CONVERT(BIT, [Source].[Inactive] ^ 1) [IsActive]
            , CONVERT(BIT, 0) [IsSysAdmin]
            , [Source].[UserTypeID]
            , CONVERT(BIT, 1) [PermissionsInheritedFromGroup]
            , [uab].[Permissions]
            , CONVERT(BIT, IIF([Source].[SystemUser] IS NOT NULL, 1, 0)) [IsSystemUser]
        FROM [Users] [Source] WITH (READUNCOMMITTED)
        INNER JOIN [GroupsMembers] [gm] WITH (READUNCOMMITTED) ON [Source].[UserID] = [gm].[GroupID]
        LEFT OUTER JOIN [UserPermissions] [uab] WITH (READUNCOMMITTED) ON [uab].[UserId] = [gm].[GroupID]
        WHERE [uab].[Permissions] & CONVERT(BIGINT, @PermissionsToSearchFor) <> 0
    )
    SELECT
        [InheritedPermissions].[UserID],
        [InheritedPermissions].[SourceId],
        [InheritedPermissions].[IsActive],
        [InheritedPermissions].[IsSysAdmin],
        CONVERT(BIT, 0) [CanLogin],
        [InheritedPermissions].[UserTypeID],
        [InheritedPermissions].[PermissionsInheritedFromGroup],
        [InheritedPermissions].[Permissions],
        [InheritedPermissions].[IsSystemUser]
    FROM [InheritedPermissions]
    UNION ALL
    SELECT
        [u].[UserID]
        , [u].[UserID] [SourceId]
        , CONVERT(BIT, [u].[Inactive] ^ 1) [IsActive]
        , CONVERT(BIT, [u].[IsSysAdmin]) [IsSysAdmin]
        , CONVERT(BIT, [u].[CannotLogin] ^ 1) [CanLogin]
        , [u].[UserTypeID]
        , CONVERT(BIT, 0) [PermissionsInheritedFromGroup]
        , [uab].[Permissions]
        , CONVERT(BIT, IIF([u].[SystemUser] IS NOT NULL, 1, 0)) [IsSystemUser]
    FROM [Users] [u] WITH (READUNCOMMITTED)
    LEFT OUTER JOIN [UserPermissions] [uab] WITH (READUNCOMMITTED) ON [uab].[UserId] = [u].[UserID]
    LEFT OUTER JOIN [InheritedPermissions] [ip] ON [ip].[UserID] = [u].[UserID]
    WHERE
        [u].[RecordType] <> 'Template'
        AND (
            ([uab].[Permissions] & CONVERT(BIGINT, @PermissionsToSearchFor)) <> 0 
                OR [u].[IsSysAdmin] = 1 
                OR [ip].[UserID] IS NOT NULL
            )
";

        // The mask is written into the SQL text as a decimal literal rather than bound as a
        // parameter; Replace substitutes every occurrence of the placeholder, both in the CTE and
        // in the outer query.
        var query = explicitPermissionsForAllUsersByPermissionsQueryTemplate.Replace(permissionToSearchForVariable, ((long)permissions).ToString());

        return GetExplicitPermissionsSourcesFromDatabase(connection, query);
    }

    /// <summary>
    /// Same shape as the query above but without the READUNCOMMITTED hints. Its explicit part keeps
    /// only rows whose RecordType is 'User' and whose SystemUser is NULL.
    /// </summary>
    private static IEnumerable<PermissionsSource> GetExplicitPermissionsForUsersFilteredByPermissionsForSummary(Permission permissions, SqlConnection connection)
    {
        const string permissionToSearchForVariable = "@PermissionsToSearchFor";
        const string explicitPermissionsForAllUsersByPermissionsQueryTemplate = @"
    ;WITH InheritedPermissions AS
    (
        SELECT
            [gm].[UserID]
            , [Source].[UserID] [SourceId]
            , CONVERT(BIT, [Source].[Inactive] ^ 1) [IsActive]
            , CONVERT(BIT, 0) [IsSysAdmin]
            , [Source].[UserTypeID]
            , CONVERT(BIT, 1) [PermissionsInheritedFromGroup]
            , [uab].[Permissions]
            , CONVERT(BIT, IIF([Source].[SystemUser] IS NOT NULL, 1, 0)) [IsSystemUser]
        FROM [Users] [Source]
        INNER JOIN [GroupsMembers] [gm] ON [Source].[UserID] = [gm].[GroupID]
        LEFT OUTER JOIN [UserPermissions] [uab] ON [uab].[UserId] = [gm].[GroupID]
        WHERE [uab].[Permissions] & CONVERT(BIGINT, @PermissionsToSearchFor) <> 0
    )
    SELECT
        [InheritedPermissions].[UserID],
        [InheritedPermissions].[SourceId],
        [InheritedPermissions].[IsActive],
        [InheritedPermissions].[IsSysAdmin],
        CONVERT(BIT, 0) [CanLogin],
        [InheritedPermissions].[UserTypeID],
        [InheritedPermissions].[PermissionsInheritedFromGroup],
        [InheritedPermissions].[Permissions],
        [InheritedPermissions].[IsSystemUser]
    FROM [InheritedPermissions]
    UNION ALL
    SELECT
        [u].[UserID]
        , [u].[UserID] [SourceId]
        , CONVERT(BIT, [u].[Inactive] ^ 1) [IsActive]
        , CONVERT(BIT, [u].[IsSysAdmin]) [IsSysAdmin]
        , CONVERT(BIT, [u].[CannotLogin] ^ 1) [CanLogin]
        , [u].[UserTypeID]
        , CONVERT(BIT, 0) [PermissionsInheritedFromGroup]
        , [uab].[Permissions]
        , CONVERT(BIT, IIF([u].[SystemUser] IS NOT NULL, 1, 0)) [IsSystemUser]
    FROM [Users] [u]
    LEFT OUTER JOIN [UserPermissions] [uab] ON [uab].[UserId] = [u].[UserID]
    LEFT OUTER JOIN [InheritedPermissions] [ip] ON [ip].[UserID] = [u].[UserID]
    WHERE
        [u].[RecordType] = 'User'
        AND [u].[SystemUser] IS NULL
        AND (
            ([uab].[Permissions] & CONVERT(BIGINT, @PermissionsToSearchFor)) <> 0 
                OR [u].[IsSysAdmin] = 1 
                OR [ip].[UserID] IS NOT NULL
            )
";

        var query = explicitPermissionsForAllUsersByPermissionsQueryTemplate.Replace(permissionToSearchForVariable, ((long)permissions).ToString());

        return GetExplicitPermissionsSourcesFromDatabase(connection, query);
    }

    private static IEnumerable<PermissionsSource> GetExplicitPermissionsForUsersFilteredByUserAndPermissions(string userId, Permission permissions, SqlConnection connection)
    {
        const string userIdVariable = "@UserId";
        const string permissionToSearchForVariable = "@PermissionsToSearchFor";
        const string query = @"
    ;WITH InheritedPermissions AS
    (
        SELECT
            [gm].[UserID]
            , [Source].[UserID] [SourceId]
            , CONVERT(BIT, [Source].[Inactive] ^ 1) [IsActive]
            , CONVERT(BIT, 0) [IsSysAdmin]
            , [Source].[UserTypeID]
            , CONVERT(BIT, 1) [PermissionsInheritedFromGroup]
            , [uab].[Permissions]
            , CONVERT(BIT, IIF([Source].[SystemUser] IS NOT NULL, 1, 0)) [IsSystemUser]
        FROM [Users] [Source]
        INNER JOIN [GroupsMembers] [gm] ON [Source].[UserID] = [gm].[GroupID]
        LEFT OUTER JOIN [UserPermissions] [uab] ON [uab].[UserId] = [gm].[GroupID]
        WHERE
            [gm].[UserID] LIKE @UserId
            AND [uab].[Permissions] & CONVERT(BIGINT, @PermissionsToSearchFor) <> 0
    )
    SELECT
        [InheritedPermissions].[UserID],
        [InheritedPermissions].[SourceId],
        [InheritedPermissions].[IsActive],
        [InheritedPermissions].[IsSysAdmin],
        CONVERT(BIT, 0) [CanLogin],
        [InheritedPermissions].[UserTypeID],
        [InheritedPermissions].[PermissionsInheritedFromGroup],
        [InheritedPermissions].[Permissions],
        [InheritedPermissions].[IsSystemUser]
    FROM [InheritedPermissions]
    UNION ALL
    SELECT
        [u].[UserID]
        , [u].[UserID] [SourceId]
        , CONVERT(BIT, [u].[Inactive] ^ 1) [IsActive]
        , CONVERT(BIT, [u].[IsSysAdmin]) [IsSysAdmin]
        , CONVERT(BIT, [u].[CannotLogin] ^ 1) [CanLogin]
        , [u].[UserTypeID]
        , CONVERT(BIT, 0) [PermissionsInheritedFromGroup]
        , [uab].[Permissions]
        , CONVERT(BIT, IIF([u].[SystemUser] IS NOT NULL, 1, 0)) [IsSystemUser]
    FROM [Users] [u]
    LEFT OUTER JOIN [UserPermissions] [uab] ON [uab].[UserId] = [u].[UserID]
    LEFT OUTER JOIN [InheritedPermissions] [ip] ON [ip].[UserID] = [u].[UserID]
    WHERE
        [u].[UserID] LIKE @UserId
        AND [u].[RecordType] <> 'Template'
        AND (
            ([uab].[Permissions] & CONVERT(BIGINT, @PermissionsToSearchFor)) <> 0 
                OR [u].[IsSysAdmin] = 1 
                OR [ip].[UserID] IS NOT NULL
            )
";

        var finalQuery = query
            .Replace(permissionToSearchForVariable, ((long)permissions).ToString());

        return GetExplicitPermissionsSourcesFromDatabase(connection, finalQuery, new SqlParameter(userIdVariable, userId));
    }

    #endregion

    #region Private Static Methods

    /// <summary>
    /// Maps inherited-query rows to PermissionsSource. A NULL column takes the type's default
    /// through GetFieldValue, so a group with no permissions row contributes Permission 0.
    /// </summary>
    private static IEnumerable<PermissionsSource> GetInheritedPermissionSourcesFromDatabase(SqlConnection connection, string query, params SqlParameter[] parameters)
    {
        var permissionSources = new List<PermissionsSource>();

        using (var command = new SqlCommand(query, connection) { CommandType = CommandType.Text })
        {
            command.Parameters.AddRange(parameters);

            // The column names read here, such as "UserId", differ in case from the query's
            // aliases; SqlDataReader.GetOrdinal falls back to a case-insensitive match when the
            // exact case is not found.
            using (var reader = command.ExecuteReader(CommandBehavior.SingleResult))
            {
                while (reader.Read())
                {
                    permissionSources.Add(new PermissionsSource
                    {
                        UserId = GetFieldValue(reader, "UserId", reader.GetString),
                        SourceId = GetFieldValue(reader, "SourceId", reader.GetString),
                        IsActive = GetFieldValue(reader, "IsActive", reader.GetBoolean),
                        IsSysAdmin = GetFieldValue(reader, _isSysAdminPseudoPermissionName, reader.GetBoolean),
                        CanLogin = false,
                        UserTypeId = (UserType)GetFieldValue(reader, "UserTypeID", reader.GetInt32),
                        PermissionsInheritedFromGroup = GetFieldValue(reader, "PermissionsInheritedFromGroup", reader.GetBoolean),
                        Permissions = (Permission)GetFieldValue(reader, "Permissions", reader.GetInt64)
                    });
                }
            }
        }

        return permissionSources;
    }

    /// <summary>
    /// Maps explicit and union-query rows, reading CanLogin and IsSystemUser as well. In the union
    /// queries, inherited rows carry CanLogin 0 from the SQL.
    /// </summary>
    private static IEnumerable<PermissionsSource> GetExplicitPermissionsSourcesFromDatabase(SqlConnection connection, string query, params SqlParameter[] parameters)
    {
        var permissionSources = new List<PermissionsSource>();

        using (var command = new SqlCommand(query, connection) { CommandType = CommandType.Text })
        {
            command.Parameters.AddRange(parameters);

            using (var reader = command.ExecuteReader(CommandBehavior.SingleResult))
            {
                while (reader.Read())
                {
                    permissionSources.Add(new PermissionsSource
                    {
                        UserId = GetFieldValue(reader, "UserId", reader.GetString),
                        SourceId = GetFieldValue(reader, "SourceId", reader.GetString),
                        IsActive = GetFieldValue(reader, "IsActive", reader.GetBoolean),
                        IsSysAdmin = GetFieldValue(reader, _isSysAdminPseudoPermissionName, reader.GetBoolean),
                        CanLogin = GetFieldValue(reader, "CanLogin", reader.GetBoolean),
                        UserTypeId = (UserType)GetFieldValue(reader, "UserTypeID", reader.GetInt32),
                        PermissionsInheritedFromGroup = GetFieldValue(reader, "PermissionsInheritedFromGroup", reader.GetBoolean),
                        Permissions = (Permission)GetFieldValue(reader, "Permissions", reader.GetInt64),
                        IsSystemUser = GetFieldValue(reader, "IsSystemUser", reader.GetBoolean)
                    });
                }
            }
        }

        return permissionSources;
    }

    /// <summary>
    /// A user passes when any requested real permission is held, or IsSysAdmin was requested and
    /// the user is an active sysadmin, or IsTrueAdmin was requested and CanAdministrate is in the
    /// effective mask.
    /// </summary>
    private static bool UserHasFilteredPermissionsOrPseudoPermissions(UserPermissionState userPermissionState, Permission permissionsToFilterBy, IReadOnlyCollection<string> permissionNameSet)
    {
        return (userPermissionState.CurrentPermissions & permissionsToFilterBy) != 0
                   || (permissionNameSet.Contains(_isSysAdminPseudoPermissionName, StringComparer.InvariantCultureIgnoreCase)
                       && userPermissionState.User.IsActive
                       && userPermissionState.User.IsSysAdmin)
                   || (permissionNameSet.Contains(_isTrueAdminPseudoPermissionName, StringComparer.InvariantCultureIgnoreCase)
                       && userPermissionState.CurrentPermissions.HasFlag(Permission.CanAdministrate));
    }

    /// <summary>
    /// ORs together every known permission whose name is in the set, compared case-insensitively;
    /// unknown names are ignored. DefaultIfEmpty makes the result 0 instead of throwing when
    /// nothing matches. For example, {"Log","Foo"} gives Permission.Log.
    /// </summary>
    private static Permission GetPermissionsFromFilterSet(IReadOnlyCollection<string> permissionNameSet)
    {
        return PermissionNames.Values.Where(p => permissionNameSet.Contains(p.GetName(), StringComparer.InvariantCultureIgnoreCase)).DefaultIfEmpty().Aggregate((current, item) => current | item);
    }

    /// <summary>
    /// Used only to build the database filter, so rows granting CanAdministrate are fetched for
    /// IsTrueAdmin requests.
    /// </summary>
    private static Permission GetPermissionsFromFilterSetIncludingPseudoEquivalents(IReadOnlyCollection<string> permissionNameSet)
    {
        var permissions = GetPermissionsFromFilterSet(permissionNameSet);

        if (permissionNameSet.Contains(_isTrueAdminPseudoPermissionName, StringComparer.InvariantCultureIgnoreCase))
        {
            permissions |= Permission.CanAdministrate;   
        }
        
        return permissions;
    }

    /// <summary>
    /// The licence flag chooses which composite is treated as the agent-only permission set;
    /// non-agent sources and non-agent users are masked against it elsewhere.
    /// </summary>
    private static CompositePermissions GetAgentPermissions(LicenseKeyModel.LicenseKeyModel licenseKeyModel)
    {
        var validAgentPermissions = licenseKeyModel.IsNextActionGrandfatherClauseEnabled
            ? CompositePermissions.GrandfatheredTaskFilteredAgentPermissions
            : CompositePermissions.AgentPermissions;
        return validAgentPermissions;
    }

    /// <summary>
    /// Picks the row whose SourceId equals userId, ignoring case, and that is not inherited, which
    /// is the user's own row. It returns null for a null or empty source list.
    /// </summary>
    private static PermissionsSource? GetUserFromPermissionSources(string userId, IEnumerable<PermissionsSource>? permissionSources)
    {
        return permissionSources?.FirstOrDefault(q => q.SourceId.Equals(userId, StringComparison.InvariantCultureIgnoreCase) && !q.PermissionsInheritedFromGroup);
    }

    /// <summary>
    /// Runs the evaluation steps in a fixed order, and each step reads the CurrentPermissions left
    /// by the earlier ones. For example, implied task permissions must follow
    /// ApplyPermissionsFromAllValidSources because CanAdministrate may come from a group. Likewise,
    /// the stripping, conflict and parent-child steps must run after every grant they are meant to
    /// correct.
    /// </summary>
    private static UserPermissionState EvaluatePermissionsForUser(PermissionsSource user, IEnumerable<PermissionsSource> permissionSources, bool shouldDisregardActiveStatus, CompositePermissions agentPermissions)
    {
        var userState = new UserPermissionState(user);

        // The full source list, including the user's own row, is filtered here before anything is
        // applied.
        var removedInvalidSources = RemoveInvalidPermissionSources(userState, permissionSources);

        // Sysadmin grants go in first, so their AppliedPermissions record claims those bits before
        // any source row does.
        ApplySystemAdministratorPermissionsIfNecessary(userState);
        ApplyPermissionsFromAllValidSources(userState, shouldDisregardActiveStatus, removedInvalidSources, (Permission)agentPermissions);
        ApplyImpliedTaskPermissionsForUsersWithCanAdministratePermission(userState);
        RemoveInvalidPermissionsForTrueAdmins(userState);
        ResolveConflictingPermissions(userState);
        ResolveParentChildPermissions(userState);
        ApplyDependentPermissions(userState);

        return userState;
    }

    /// <summary>
    /// Produces one grant record per known permission. For non-agent users, permissions with any
    /// bit in the agent mask are left out; for agent users the filter always passes. A permission
    /// counts as granted when some applied-permissions record contains all its bits. Records from
    /// non-agent sources are searched first, and the stable sort keeps insertion order among
    /// equals, so the step that first added a bit is normally the one reported.
    /// </summary>
    private static IEnumerable<GrantedPermissions> GetAllPermissionStatesForUser(UserPermissionState userState, LicenseKeyModel.LicenseKeyModel licenseKeyModel, Permission validAgentPermissions, UserDefinedFields userDefinedFields)
    {
        var grantedPermissions = new List<GrantedPermissions>();
        var userPermissions = _permissionValues.Where(permission => (permission & ((userState.User.UserTypeId != UserType.Agent) ? ~validAgentPermissions : permission)) == permission).Select(permission => 
        {
            var appliedPermissionsWithSource = userState.AppliedPermissionsWithSources.OrderBy(s => s.IsSourceAgent).ToList().FirstOrDefault(ps => ((permission & ps.Permissions) == permission));
            return new GrantedPermissions
            {
                SourceId = appliedPermissionsWithSource?.SourceId ?? string.Empty,
                SourceType = appliedPermissionsWithSource?.SourceType ?? string.Empty,
                IsSourceAgent = appliedPermissionsWithSource?.IsSourceAgent ?? false,
                IsPermissionGranted = appliedPermissionsWithSource != null,
                Permission = permission,
                PermissionName = permission.GetName()
            };
        });
        grantedPermissions.AddRange(userPermissions);
        // Pseudo-permission entries are appended after the real ones.
        AddAllApplicablePseudoPermissionsForUser(userState, licenseKeyModel, userDefinedFields, grantedPermissions);

        return grantedPermissions;
    }

    /// <summary>
    /// Lists every known permission fully contained in the effective mask. IsPermissionGranted is
    /// always true here, so the final Where keeps every entry.
    /// </summary>
    private static IEnumerable<GrantedPermissions> GetGrantedPermissionsForSummary(UserPermissionState userState)
    {
        return _permissionValues
            .Where(p => userState.CurrentPermissions.HasFlag(p))
            .Select(p => new GrantedPermissions { Permission = p, PermissionName = p.GetName(), IsPermissionGranted = true })
            .ToList()
            .Where(p => p.IsPermissionGranted);
    }

    /// <summary>
    /// Appends pseudo entries in a fixed order: two admin entries and one IsAgent entry for active
    /// users only, then the two field entries and the self-registration entry for every user. An
    /// active user gets six entries, an inactive one three.
    /// </summary>
    private static void AddAllApplicablePseudoPermissionsForUser(UserPermissionState userState, LicenseKeyModel.LicenseKeyModel licenseKeyModel, UserDefinedFields userDefinedFields, ICollection<GrantedPermissions> grantedPermissions)
    {
        AddAdminPseudoPermissions(userState, grantedPermissions);
        AddIsAgentPseudoPermissions(userState, licenseKeyModel, grantedPermissions);
        AddUserDefinedFieldPseudoPermissions(userState, userDefinedFields, grantedPermissions);
        AddSelfRegistrationPseudoPermission(userState, grantedPermissions);
    }

    /// <summary>
    /// Permission is 0 on these records because the admin flags are not Permission bits.
    /// IsTrueAdmin counts as granted for sysadmins as well as for holders of CanAdministrate.
    /// </summary>
    private static void AddAdminPseudoPermissions(UserPermissionState userState, ICollection<GrantedPermissions> grantedPermissions)
    {
        if (userState.User.IsActive)
        {
            grantedPermissions.Add(new GrantedPermissions
            {
                SourceId = userState.User.UserId, SourceType = "User", IsSourceAgent = userState.User.UserTypeId == UserType.Agent,
                IsPermissionGranted = userState.User.IsSysAdmin, Permission = 0, PermissionName = _isSysAdminPseudoPermissionName
            });
            grantedPermissions.Add(new GrantedPermissions
            {
                SourceId = string.Empty, SourceType = "Implied", IsSourceAgent = userState.User.UserTypeId == UserType.Agent, 
                IsPermissionGranted = userState.User.IsSysAdmin || userState.CurrentPermissions.HasFlag(Permission.CanAdministrate), 
                Permission = 0, PermissionName = _isTrueAdminPseudoPermissionName
            });
        }
    }

    /// <summary>
    /// IsAgent counts as granted for agent-type users, or for anyone when the licence enables the
    /// productivity model.
    /// </summary>
    private static void AddIsAgentPseudoPermissions(UserPermissionState userState, LicenseKeyModel.LicenseKeyModel licenseKeyModel, ICollection<GrantedPermissions> grantedPermissions)
    {
        if (userState.User.IsActive)
        {
            grantedPermissions.Add(new GrantedPermissions
            {
                SourceId = string.Empty, SourceType = "Implied", 
                IsSourceAgent = userState.User.UserTypeId == UserType.Agent,
                IsPermissionGranted = userState.User.UserTypeId == UserType.Agent || licenseKeyModel.IsProductivityModelEnabled, 
                Permission = 0, PermissionName = _isAgentPseudoPermissionName
            });
        }
    }

    /// <summary>
    /// Both entries are always added; each counts as granted only when the user is active and the
    /// matching system switch read from Parameters is on.
    /// </summary>
    private static void AddUserDefinedFieldPseudoPermissions(UserPermissionState userState, UserDefinedFields userDefinedFields, ICollection<GrantedPermissions> grantedPermissions)
    {
        grantedPermissions.Add(new GrantedPermissions
        {
            SourceId = string.Empty, SourceType = "Implied", 
            IsSourceAgent = userState.User.UserTypeId == UserType.Agent,
            IsPermissionGranted = userState.User.IsActive && userDefinedFields.UseOrgUDefDrop, 
            Permission = 0, PermissionName = _usingOrgUserDefinedFieldsPseudoPermissionName
        });
        grantedPermissions.Add(new GrantedPermissions
        {
            SourceId = string.Empty, SourceType = "Implied", 
            IsSourceAgent = userState.User.UserTypeId == UserType.Agent,
            IsPermissionGranted = userState.User.IsActive && userDefinedFields.UseUsersUDefDrop, 
            Permission = 0, PermissionName = _usingUserUserDefinedFieldsPseudoPermissionName
        });
    }

    /// <summary>
    /// Self-registration counts as granted exactly when the user is active.
    /// </summary>
    private static void AddSelfRegistrationPseudoPermission(UserPermissionState userState, ICollection<GrantedPermissions> grantedPermissions)
    {
        grantedPermissions.Add(new GrantedPermissions
        {
            SourceId = string.Empty, SourceType = "Implied", 
            IsSourceAgent = userState.User.UserTypeId == UserType.Agent,
            IsPermissionGranted = userState.User.IsActive, 
            Permission = 0, PermissionName = "CanUseSelfRegistration"
        });
    }

    /// <summary>
    /// Applies to sysadmins, whatever their active state, and to anyone holding CanAdministrate
    /// after the source and implied grants.
    /// </summary>
    private static void RemoveInvalidPermissionsForTrueAdmins(UserPermissionState userState)
    {
        var isTrueAdmin = userState.User.IsSysAdmin || userState.CurrentPermissions.HasFlag(Permission.CanAdministrate);

        if (isTrueAdmin)
        {
            // May contain permissions that True Admins should not have. Strip those out of both the derived
            // permissions and the sourced permissions.

            userState.AppliedPermissionsWithSources = userState.AppliedPermissionsWithSources
                .Select(s =>
                {
                    // Each record is modified and returned, and the list is rebuilt, so the change
                    // sticks whether AppliedPermissions is a class or a struct.
                    s.Permissions &= ~(Permission.PublishToKB
                                       | Permission.PublishToKBGlobal
                                       | Permission.TaskCalendarEvents);

                    return s;
                })
                .ToList();

            // The same three bits are also cleared from the effective mask so it stays consistent
            // with the records.
            userState.CurrentPermissions &= ~(Permission.PublishToKB
                                              | Permission.PublishToKBGlobal
                                              | Permission.TaskCalendarEvents);
        }
    }

    /// <summary>
    /// For each key pair the user holds in full, the key's bits outside the value are removed from
    /// both the records and the mask, and the value is kept. For example, a user holding
    /// ProfileNotification and TaskEmailNotification ends with TaskEmailNotification only. The
    /// Where runs lazily, so each entry is tested against the mask as reduced by earlier entries.
    /// </summary>
    private static void ResolveConflictingPermissions(UserPermissionState userState)
    {
        foreach (var permission in _conflictingPermissions.Where(permission => userState.CurrentPermissions.HasFlag(permission.Key)))
        {
            userState.AppliedPermissionsWithSources = userState.AppliedPermissionsWithSources.Select(s =>
            {
                s.Permissions &= ~(permission.Key & ~permission.Value);
                return s;
            }).ToList();

            userState.CurrentPermissions &= ~(permission.Key & ~permission.Value);
        }
    }

    /// <summary>
    /// A child permission is removed when the user holds it without its parent. For example,
    /// LogReply without Log is dropped, as is TaskCalendarEvents without Events.
    /// </summary>
    private static void ResolveParentChildPermissions(UserPermissionState userState)
    {
        foreach (var permission in _childPermissions.Where(permission => userState.CurrentPermissions.HasFlag(permission.Value) && !userState.CurrentPermissions.HasFlag(permission.Key)))
        {
            userState.AppliedPermissionsWithSources = userState.AppliedPermissionsWithSources.Select(s =>
            {
                s.Permissions &= ~(permission.Value);
                return s;
            }).ToList();
            userState.CurrentPermissions &= ~permission.Value;
        }
    }

    /// <summary>
    /// If the user holds any bit of a key, the value is granted, excluding any key bits the user
    /// already holds, and the grant is recorded as Implied. A record is appended even when no new
    /// bit results; it then carries Permissions 0.
    /// </summary>
    private static void ApplyDependentPermissions(UserPermissionState userState)
    {
        foreach (var permission in _dependentPermissions)
        {
            if ((userState.CurrentPermissions & permission.Key) != 0)
            {
                ApplyPermissionsToUser(
                    userState,
                    permission.Value & ~(userState.CurrentPermissions & permission.Key),
                    permissionsApplied => { userState.AppliedPermissionsWithSources.Add(new AppliedPermissions { SourceId = string.Empty, SourceType = "Implied", IsSourceAgent = userState.User.UserTypeId == UserType.Agent, Permissions = permissionsApplied }); });
            }
        }
    }

    /// <summary>
    /// CanAdministrate implies the four extended task permissions; the newly added bits are
    /// recorded as Implied.
    /// </summary>
    private static void ApplyImpliedTaskPermissionsForUsersWithCanAdministratePermission(UserPermissionState userState)
    {
        if (userState.CurrentPermissions.HasFlag(Permission.CanAdministrate))
        {
            ApplyPermissionsToUser(
                userState,
                Permission.TaskExtendedA
                | Permission.TaskExtendedB
                | Permission.TaskExtendedC
                | Permission.TaskExtendedD,
                permissionsApplied => { userState.AppliedPermissionsWithSources.Add(new AppliedPermissions { SourceId = string.Empty, SourceType = "Implied", IsSourceAgent = userState.User.UserTypeId == UserType.Agent, Permissions = permissionsApplied }); });
        }
    }

    /// <summary>
    /// Merges permissions from the user's own row and from group rows, recording which source first
    /// supplied each bit.
    /// </summary>
    private static void ApplyPermissionsFromAllValidSources(
        UserPermissionState userState,
        bool shouldDisregardActiveStatus,
        IEnumerable<PermissionsSource> sources,
        Permission validAgentPermissions)
    {
        // Own rows sort before inherited rows, and non-agent sources before agent sources. Because
        // && binds tighter than ||, a source is applied when it is the user's own row and is
        // active (or shouldDisregardActiveStatus is set), or when both the user and the source are
        // active. An inactive user therefore gets only their own row, and only when the flag is
        // set; an active user in an inactive group gets nothing from that group.
        foreach (var source in sources.OrderBy(s => s.PermissionsInheritedFromGroup).ThenBy(s => s.UserTypeId == UserType.Agent).Where(s => userState.User.SourceId == s.SourceId && (s.IsActive || (!s.IsActive && shouldDisregardActiveStatus)) || userState.User.IsActive && s.IsActive))
        {
            // Rows whose source is a non-agent lose every bit in the agent mask; this tests the
            // source's type, not the user's.
            var src = source.UserTypeId == UserType.NonAgent ? source.Permissions & ~validAgentPermissions : source.Permissions;
            ApplyPermissionsToUser(
                userState, 
                src, 
                appliedPermissions => userState.AppliedPermissionsWithSources.Add(new AppliedPermissions{SourceId = source.SourceId, SourceType = source.PermissionsInheritedFromGroup ? "Group" : "User", IsSourceAgent = source.UserTypeId == UserType.Agent, Permissions = appliedPermissions})
            );
        }
    }

    private static void ApplySystemAdministratorPermissionsIfNecessary(UserPermissionState userState)
    {
        // The only way a sysadmin can lose permissions is if they're turned off.
        if (userState.User.IsSysAdmin && userState.User.IsActive)
        {
            // The newly added sysadmin bits are recorded with the user as their source.
            ApplyPermissionsToUser(userState, (Permission)CompositePermissions.SystemAdministratorPermissions, permissionsApplied => {userState.AppliedPermissionsWithSources.Add(new AppliedPermissions {SourceId = userState.User.UserId, SourceType = "User", IsSourceAgent = userState.User.UserTypeId == UserType.Agent, Permissions = permissionsApplied}); });
        }
    }

    /// <summary>
    /// Passes the callback only the bits not already held, then ORs in the full set. For example,
    /// with current A|B and an apply of B|C, the callback receives C and current becomes A|B|C.
    /// </summary>
    private static void ApplyPermissionsToUser(UserPermissionState userState, Permission permissionsToApply, Action<Permission> actionToRunBeforeApplying)
    {
        var permissionsApplied = ~userState.CurrentPermissions & permissionsToApply;
        actionToRunBeforeApplying(permissionsApplied);

        userState.CurrentPermissions |= permissionsToApply;
    }

    /// <summary>
    /// For a non-agent user, inherited rows from agent-type groups are discarded, while the user's
    /// own rows are always kept. Agent users keep every row.
    /// </summary>
    private static IEnumerable<PermissionsSource> RemoveInvalidPermissionSources(UserPermissionState userState, IEnumerable<PermissionsSource> sources) => userState.User.UserTypeId == UserType.NonAgent ? sources.Where(q => q.UserTypeId != UserType.Agent || !q.PermissionsInheritedFromGroup) : sources;

    private static UserDefinedFields GetSystemUserDefinedFieldsActiveState(SqlConnection connection)
    {
        // Collapses UseOrgUDefDrop1–5 into one flag and UseUsersUDefDrop1–3 into another, each
        // true when any matching parameter equals 'True'. The PIVOT then turns the two flags into
        // columns of a single row.
        const string systemUserDefinedFieldsQuery = @"
    SELECT
        CONVERT(BIT, [p].[UseOrgUDefDrop]) [UseOrgUDefDrop],
        CONVERT(BIT, [p].[UseUsersUDefDrop]) [UseUsersUDefDrop]
    FROM (
        SELECT
            CASE
                WHEN [p].[Parameter] LIKE 'UseOrgUDefDrop[12345]' THEN 'UseOrgUDefDrop'
                WHEN [p].[Parameter] LIKE 'UseUsersUDefDrop[123]' THEN 'UseUsersUDefDrop'
            END [Parameter],
            MAX(CASE WHEN [p].[ParameterValue] = 'True' THEN 1 ELSE 0 END) [IsEnabled]
        FROM [Parameters] [p]
        WHERE [p].[Parameter] LIKE 'UseOrgUDefDrop[12345]' OR [p].[Parameter] like 'UseUsersUDefDrop[123]'
        GROUP BY     
            CASE
                WHEN [p].[Parameter] LIKE 'UseOrgUDefDrop[12345]' THEN 'UseOrgUDefDrop'
                WHEN [p].[Parameter] LIKE 'UseUsersUDefDrop[123]' THEN 'UseUsersUDefDrop'
            END
    ) t
    PIVOT (
        MAX([t].[IsEnabled])
        FOR [t].[Parameter] IN ([UseOrgUDefDrop], [UseUsersUDefDrop]) 
    ) p
";

        using (var command = new SqlCommand(systemUserDefinedFieldsQuery, connection) { CommandType = CommandType.Text })
        using (var reader = command.ExecuteReader(CommandBehavior.SingleResult))
        {
            // When no row comes back the default UserDefinedFields is returned; a NULL column,
            // from a switch with no parameters, reads as false through GetFieldValue.
            if (reader.HasRows && reader.Read())
            {
                return new UserDefinedFields
                {
                    UseOrgUDefDrop = GetFieldValue(reader, "UseOrgUDefDrop", reader.GetBoolean),
                    UseUsersUDefDrop = GetFieldValue(reader, "UseUsersUDefDrop", reader.GetBoolean)
                };
            }    
        }

        return new();
    }
    
    /// <summary>
    /// Keeps rows not flagged as system users; readers that do not read the flag leave it at its
    /// default.
    /// </summary>
    private static IEnumerable<PermissionsSource> RemoveSystemUsersFromPermissionSources(IEnumerable<PermissionsSource> permissionSources)
    {
        return permissionSources.Where(p => !p.IsSystemUser);   
    }

    /// <summary>
    /// Runs the callback only when the user is active, IsSysAdmin was requested (ignoring case) and
    /// the user is a sysadmin.
    /// </summary>
    private static void AddPseudoSysAdminPermission(UserPermissionState userPermissionState, IEnumerable<string> permissionNameSet, Action<UserPermissionState> action)
    {
        if (userPermissionState.User.IsActive && permissionNameSet.Contains(_isSysAdminPseudoPermissionName, StringComparer.InvariantCultureIgnoreCase)
                                              && userPermissionState.User.IsSysAdmin)
        {
            action(userPermissionState);
        }
    }

    /// <summary>
    /// Runs the callback when the user is active, IsTrueAdmin was requested, and the user is a
    /// sysadmin or holds CanAdministrate.
    /// </summary>
    private static void AddPseudoTrueAdminPermission(UserPermissionState userPermissionState, IEnumerable<string> permissionNameSet, Action<UserPermissionState> action)
    {
        if (userPermissionState.User.IsActive && permissionNameSet.Contains(_isTrueAdminPseudoPermissionName, StringComparer.InvariantCultureIgnoreCase)
            && (userPermissionState.User.IsSysAdmin || userPermissionState.CurrentPermissions.HasFlag(Permission.CanAdministrate)))
        {
            action(userPermissionState);
        }
    }

    /// <summary>
    /// Null licences raise ArgumentException, not ArgumentNullException, naming the parameter.
    /// </summary>
    private static void ThrowExceptionIfLicenseKeyIsNull(LicenseKeyModel.LicenseKeyModel licenseKeyModel)
    {
        if (licenseKeyModel == null)
        {
            throw new ArgumentException("An invalid licenseKeyModel instance was supplied.", nameof(licenseKeyModel));
        }
    }

    /// <summary>
    /// Rejects null and empty name lists, including lists made only of delimiters, which the split
    /// reduces to nothing.
    /// </summary>
    private static void ThrowExceptionIfPermissionNameSetIsNullOrEmpty(IEnumerable<string> permissionNameSet)
    {
        if (permissionNameSet == null || !permissionNameSet.Any())
        {
            throw new ArgumentException("An invalid permissionNameSet value was specified.", nameof(permissionNameSet));
        }
    }

    private static void ThrowExceptionIfDatabaseConnectionStringIsNullOrEmpty(string databaseConnectionString)
    {
        if (string.IsNullOrEmpty(databaseConnectionString))
        {
            throw new ArgumentException("An invalid databaseConnectionString value was specified.", nameof(databaseConnectionString));
        }
    }

    private static void ThrowExceptionIfConnectionIsNull(SqlConnection connection)
    {
        if (connection is null)
        {
            throw new ArgumentException("An invalid connection value was specified.", nameof(connection));   
        }
    }

    /// <summary>
    /// Looks the column up by name on each call and returns defaultValue for DB NULL, which is
    /// false, 0 or null unless another default is given.
    /// </summary>
    private static T GetFieldValue<T>(IDataRecord reader, string fieldName, Func<int, T> func, T defaultValue = default)
    {
        var fieldIndex = reader.GetOrdinal(fieldName);

        return !reader.IsDBNull(fieldIndex) ? func(fieldIndex) : defaultValue;
    }

    #endregion
    
    #region Private Static Constants

    /// <summary>
    /// Each key is a pair of permissions that cannot be held together, and the value is the member
    /// that survives ResolveConflictingPermissions.
    /// </summary>
    private static readonly IDictionary<Permission, Permission> _conflictingPermissions = new Dictionary<Permission, Permission>
    {
        { Permission.PublishToKBGlobal | Permission.CanAdministrate, Permission.CanAdministrate },
        { Permission.PublishToKB | Permission.CanAdministrate, Permission.CanAdministrate },
        { Permission.PublishToKB | Permission.PublishToKBGlobal, Permission.PublishToKBGlobal },
        { Permission.ProfileNotification | Permission.TaskEmailNotification, Permission.TaskEmailNotification }
    };

    /// <summary>
    /// Each key is a parent and each value the child that is removed when held without that parent.
    /// </summary>
    private static readonly IDictionary<Permission, Permission> _childPermissions = new Dictionary<Permission, Permission>
    {
        { Permission.Log, Permission.LogReply }, 
        { Permission.Events, Permission.TaskCalendarEvents }
    };

    /// <summary>
    /// Holding any bit of a key grants the value.
    /// </summary>
    private static readonly IDictionary<Permission, Permission> _dependentPermissions = new Dictionary<Permission, Permission>
    {
        { Permission.RelatedTaskRelation, Permission.RelatedTaskGlobalUpdate }
    };
    
    /// <summary>
    /// Used for splitting input names; the first entry, ',', is also the separator used when
    /// joining output names.
    /// </summary>
    private static readonly char[] _splitDelimiters = { ',', ';' };
    /// <summary>
    /// Every known permission value; its enumeration order sets the output order in the
    /// pair-returning methods and in GetDelimitedPermissionKeysFromPermissionValue.
    /// </summary>
    private static readonly IEnumerable<Permission> _permissionValues = PermissionNames.Values;

    #endregion
    
    #region Public Static Methods

    /// <summary>
    /// Turns a permission mask back into the delimited name form the parsing methods accept.
    /// </summary>
    public static string GetDelimitedPermissionKeysFromPermissionValue(Permission permissions)
    {
        // A name is included when all of that value's bits are set in the mask. For example,
        // Log|LogReply yields the names of Log and LogReply.
        var permissionKeys = _permissionValues.Where(p => ((p & permissions) == p)).Select(p => p.GetName());

        // Joined with ',', so the result can be passed straight back as delimitedPermissionNames.
        return string.Join($"{_splitDelimiters[0]}", permissionKeys);
    }
    
    #endregion
}
#pragma warning restore CA1861
