/*
 * Holds SQL Server query text as string constants that callers run with their own @UserId and
 * @PermissionsToSearchFor parameters. The permission queries return rows of a similar shape.
 * UserID is the user the row is about, and SourceId is the account whose permissions apply: the
 * user itself for explicit rows, or a group for inherited ones. PermissionsInheritedFromGroup
 * tells the two apart. Active and login flags come from XOR with 1, so a stored Inactive of 1
 * gives IsActive 0. Filtering by permission is a bitwise AND against a BIGINT mask.
 */
namespace Obverel.Domain.Licensing.Common.Infrastructure;

public class PermissionQueries
{
    /// <summary>
    /// Returns one row with two bit columns. Parameters UseOrgUDefDrop1 to 5 and UseUsersUDefDrop1
    /// to 3 are folded into their family name. MAX makes a family 1 when any member's value is
    /// 'True': for example, UseOrgUDefDrop3 = 'True' with the rest 'False' gives UseOrgUDefDrop 1.
    /// The bracketed LIKE set matches a single character, so a name such as UseOrgUDefDrop6 is not
    /// counted. A family with no matching parameters comes out NULL after the PIVOT.
    /// </summary>
    public const string UserDefinedFieldsQuery = @"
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

    public const string ExplicitPermissionsQueryForSpecificUser = @"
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

    public const string InheritedPermissionsQueryForSpecificUser = @"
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

    public const string ExplicitPermissionsQueryFilteredByPermissions = @"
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

    /// <summary>
    /// Gives the same two-part result as the query above, but the own-row part keeps only
    /// RecordType 'User' with a NULL SystemUser. The inherited part has no such filter, so its rows
    /// can name users that the second part leaves out. This query uses no table hints.
    /// </summary>
    public const string ExplicitPermissionsQueryFilteredByPermissionsForSummary = @"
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

    public const string ExplicitPermissionsQueryFilteredByUserAndPermissions = @"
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
}
