/*
 * Builds SqlKata queries over the Users table under alias U. GetBaseQueryWithoutSelect sets up a
 * default-asset CTE, left joins organizations (O), locations (L), user permissions (up) and that
 * CTE (A), and adds a record type condition. GetBaseQuery adds the projection on top of it.
 * AddBaseUserFilters, AddUserFilters and AddPermissionFilters then append conditions that name
 * those aliases, so they need a query built by one of the two base methods. User-defined field
 * filters are routed by Id: 1 to 3 are text, 4 is a date, and 5 to 7 are lists.
 */
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository;
using Obverel.Domain.Encoding;
using Obverel.Domain.Licensing.Common.Infrastructure;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Permissions;
using Obverel.Domain.Models.User;
using SqlKata;

namespace Obverel.Domain.DataAccess.QueryBuilder.User;

public static class UserQueryBuilder
{
    /// <summary>
    /// Derived flags are computed in SQL. IsAgent is 1 only when UserTypeID is 1. IsActive and
    /// CanLogin invert Inactive and CannotLogin. Permissions falls back to 0 when no
    /// UserPermissions row joins. IsSystemUser is 0 for both a NULL and an empty SystemUser.
    /// PrimaryOrganizationID and InvItemID each appear under two aliases. The default asset columns
    /// are NULL for a user with no default asset, because A is left joined.
    /// </summary>
    public static Query GetBaseQuery(RecordType recordType = RecordType.User)
    {
        return GetBaseQueryWithoutSelect(recordType)
            .Select(
                "U.UserNbr as UserNumber",
                "U.UserID AS Id",
                "U.FirstName",
                "U.LastName",
                "U.DisplayName",
                "U.IsSysAdmin",
                "U.AuthenticationTypeId AS AuthenticationType",
                "U.Phone AS PhoneNumber",
                "U.EMail AS Email",
                "U.Pager AS Sms",
                "U.PrimaryOrganizationID",
                "U.PrimaryOrganizationID AS PrimaryOrganizationIid",
                "O.OrganizationName AS PrimaryOrganizationName",
                "U.DepartmentID",
                "U.LocationID AS LocationId",
                "L.IID AS LocationIid",
                "L.LocationName AS LocationName",
                "U.TimeZoneID AS TimeZone",
                "U.TimeZoneDlt AS ShouldHonorDaylightSavingsTime",
                "U.Address1 AS AddressOne",
                "U.Address2 AS AddressTwo",
                "U.City",
                "U.State",
                "U.Zip",
                "U.Country",
                "U.UserDef1ID AS ListOne",
                "U.UserDef2ID AS ListTwo",
                "U.UserDef3ID AS ListThree",
                "U.UserDef1 AS TextOne",
                "U.UserDef2 AS TextTwo",
                "U.UserDef3 AS TextThree",
                "U.UserDefDate AS DateOne",
                "U.LastLoginDate AS LastLogin",
                "U.LoginAttempts",
                "U.AuthenticationSource",
                "U.AuthenticationUserId",
                "U.CreatedDate",
                "U.CreatedBy",
                "U.HomePageID AS HomePage",
                "U.DefaultIssueHubTabId AS IssueHubTab",
                "U.RedirectTo AS RedirectAsText",
                "U.ModifiedDate",
                "U.ListFormat AS ListFormat",
                "U.WindowsIdentifier AS WindowsIdentifier",
                "U.DashboardReload AS DashboardReload",
                "U.DashboardShowTimer AS DashboardShowTimer",
                "A.InvItemID as DefaultAssetId",
                "A.InvItemID as DefaultAssetIid",
                "A.Item as DefaultAssetName"
            )
            .SelectRaw("IIF(U.UserTypeID = 1, 1, 0) AS IsAgent")
            .SelectRaw("IIF(U.Inactive = 0, 1, 0) AS IsActive")
            .SelectRaw("IIF(U.CannotLogin = 0, 1, 0) AS CanLogin")
            .SelectRaw("ISNULL(up.Permissions, 0) AS Permissions")
            .SelectRaw(
                $"IIF(LEN(COALESCE(U.SystemUser, '')) = 0, 0, 1) AS IsSystemUser"
            )
            .WithModifiedByUserNumber("U.ModifiedBy", "ModifiedByUserNumber")
            .WithCreatedByUserNumber("U.CreatedBy", "CreatedByUserNumber");
    }

    /// <summary>
    /// RecordType.Agent adds no record type condition. Any other value compares U.RecordType with
    /// the enum member's name, so RecordType.User gives U.RecordType = 'User'.
    /// </summary>
    public static Query GetBaseQueryWithoutSelect(
        RecordType recordType
    )
    {
        // Numbers each user's default, active items by InvItemID descending, so row 1 is that
        // user's highest id. The join below keeps only A.Row = 1, because WhereTrue compares with
        // true, which equals 1. Each user therefore meets at most one asset row, and the left join
        // never repeats a user.
        Query? defaultAssetUserFilterQuery = new Query("InvItems AS ii")
            .WhereTrue("ii.IsDefault")
            .WhereFalse("ii.Inactive")
            .SelectRaw(
                @"ROW_NUMBER() OVER (PARTITION BY [ii].[UserID] ORDER BY [ii].[InvItemID] DESC) AS Row"
            )
            .Select("ii.{UserID, InvItemID, Item}");
        return new Query("Users AS U")
            .With("DefaultAssetQuery", defaultAssetUserFilterQuery)
            .LeftJoin("Organizations AS O", "U.PrimaryOrganizationID", "O.OrganizationID")
            .LeftJoin("Locations AS L", "U.LocationID", "L.LocationID")
            .LeftJoin("UserPermissions AS up", "up.UserId", "U.UserId")
            .LeftJoin(
                "DefaultAssetQuery AS A",
                j =>
                    j.On("U.UserID", "A.UserID")
                        .WhereTrue("A.Row")
            )
            .When(recordType != RecordType.Agent, q => q.Where("U.RecordType", recordType.ToString()));
    }

    /// <summary>
    /// The agent condition repeats the IsAgent expression from GetBaseQuery with ? bound to the
    /// filter value, so a filter and the projected flag test the same thing.
    /// </summary>
    public static Query AddBaseUserFilters<T>(this Query query, BaseUserFilter<T> filter) where T : Enum
    {
        return query
            .DefaultIntFilter(filter.PrimaryOrganizationId, "U.PrimaryOrganizationID")
            .DefaultBooleanFilterRaw(filter.IsAgent, "(IIF(U.UserTypeID = 1, 1, 0) = ?)")
            .DefaultBooleanFilter(filter.IsSysAdmin, "U.IsSysAdmin");
    }

    public static Query AddUserFilters(this Query queryDefinition, UserFilter filter)
    {
        // Text filters on encoded columns get a LegacyEncoding encoder; UserID, RecordType, the
        // authentication columns, CreatedBy and RedirectTo get none. UserIdOrDisplayName matches
        // across DisplayName and UserID, encoding only the DisplayName value. The IsActive,
        // CanLogin and IsSystemUser filters reuse the IIF expressions from the projection.
        queryDefinition
            .AddBaseUserFilters(filter)
        .DefaultIntFilter(filter.UserNumber, "U.UserNbr")
            .AddReferencedEntityIntFilter(
                filter.PrimaryOrganization,
                "U.PrimaryOrganizationID",
                "O.OrganizationName",
                LegacyEncoding.StringAsHtml.Encode
            )
            .DefaultStringFilter(filter.DisplayName, "u.DisplayName", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Encode)
            .MultiColumnOrStringFilter(filter.UserIdOrDisplayName, [
                    new("U.DisplayName", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Encode),
                    new("U.UserID")
                ]
            )
            .DefaultStringFilter(filter.RecordType, "u.RecordType")
            .DefaultStringFilter(filter.UserId, "U.UserID")
            .DefaultStringFilter(filter.FirstName, "U.FirstName", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Encode)
            .DefaultStringFilter(filter.LastName, "U.LastName", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Encode)
            .DefaultBooleanFilterRaw(filter.IsActive, "(IIF(U.Inactive = 0, 1, 0) = ?)")
            .DefaultBooleanFilterRaw(filter.CanLogin, "(IIF(U.CannotLogin = 0, 1, 0) = ?)")
            .DefaultBooleanFilterRaw(filter.IsSystemUser, $"IIF(LEN(COALESCE(U.SystemUser, '')) = 0, 0, 1) = ?")
            .DefaultIntFilter(filter.AuthenticationType, "U.AuthenticationTypeId")
            .DefaultStringFilter(filter.PhoneNumber, "U.Phone", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode)
            .DefaultStringFilter(filter.Email, "U.Email", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode)
            .DefaultStringFilter(filter.Sms, "U.Pager", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode)
            .AddReferencedEntityStringFilter(filter.Location, "L.LocationID", "L.IID", "L.LocationName", LegacyEncoding.GreaterThanLessThanSymbols.Encode)
            .DefaultIntFilter(filter.DepartmentId, "U.DepartmentId")
            .DefaultIntFilter(filter.TimeZone, "U.TimeZoneID")
            .DefaultBooleanFilter(filter.ShouldHonorDaylightSavingTime, "U.TimeZoneDlt")
            .DefaultStringFilter(filter.AddressOne, "U.Address1", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode)
            .DefaultStringFilter(filter.AddressTwo, "U.Address2", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode)
            .DefaultStringFilter(filter.City, "U.City", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode)
            .DefaultStringFilter(filter.State, "U.State", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode)
            .DefaultStringFilter(filter.Zip, "U.Zip", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode)
            .DefaultStringFilter(filter.Country, "U.Country", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode)
            .DefaultStringFilter(filter.AuthenticationSource, "U.AuthenticationSource")
            .DefaultStringFilter(filter.AuthenticationUserId, "U.AuthenticationUserId")
            .DefaultDateFilter(filter.CreatedDate, "U.CreatedDate")
            .DefaultDateFilter(filter.ModifiedDate, "U.ModifiedDate")
            .DefaultStringFilter(filter.CreatedBy, "U.CreatedBy")
            .DefaultIntFilter(filter.HomePageId, "U.HomePageId")
            .DefaultGuidFilter(filter.IssueHubTab, "U.DefaultIssueHubTabId")
            .DefaultStringFilter(filter.RedirectAsText, "U.RedirectTo")
            .DefaultDateFilter(filter.LastLogin, "U.LastLoginDate")
            .DefaultIntFilter(filter.LoginAttempts, "U.LoginAttempts")
            .WithCreatedByFilter(filter.CreatedByUserNumber)
            .WithModifiedByFilter(filter.ModifiedByUserNumber)
            .AddReferencedEntityIntFilter(filter.DefaultAsset, "A.InvItemID", "A.Item", LegacyEncoding.StringAsDoubledApostropheHtml.Encode);

        // Skipped when GroupMembership is null or has no values. Groups are rows of Users too. The
        // EXISTS subquery looks for a groupsMembers row for the outer user whose GroupId belongs
        // to a Users row with a UserNbr in the list. A user who is in any one of the listed groups
        // passes.
        if (filter.GroupMembership?.Values.Any()  == true)
        {
            queryDefinition
                .WhereExists(new Query("groupsMembers as gm")
                    .Join("Users as g", "g.UserId", "gm.GroupId", type: "inner join")
                    .WhereColumns("gm.UserId", "=", "U.UserId")
                    .WhereIn("g.UserNbr", filter.GroupMembership.Values));
        }

        // UDF conditions are added last, directly to queryDefinition.
        AddUdfFilters(filter.Udfs, queryDefinition);

        return queryDefinition;
    }

    public static Query AddPermissionFilters(this Query queryDefinition, Permission permissionFilter)
    {
        // NoAuthentication means no permission restriction, so the query is returned unchanged.
        if (permissionFilter == Permission.NoAuthentication)
            return queryDefinition;
        var keys =
            ApplicationUserPermissionsInteractor.GetDelimitedPermissionKeysFromPermissionValue(permissionFilter);
        // The delimited keys bind to the function's ? placeholder, and the function's rows are
        // joined on p.UserID = U.UserID.
        queryDefinition.JoinTableValuedFunction("dbo.clr_GetUserIDsForUsersGrantedSpecificPermissions(?) AS p", "p.UserID", "U.UserID", keys);

        return queryDefinition;
    }

    /// <summary>
    /// Id 1 to 3 filters U.UserDef1 to U.UserDef3 as text, Id 4 filters U.UserDefDate, and Id 5 to
    /// 7 filters U.UserDef1ID to U.UserDef3ID. For Id 6 the column is U.UserDef{6 - 5 + 1}ID, that
    /// is U.UserDef2ID. These columns match the Text, Date and List aliases in GetBaseQuery. A null
    /// collection or any other Id adds nothing.
    /// </summary>
    private static void AddUdfFilters(IEnumerable<IUserUdfFilter>? filters, Query queryDefinition)
    {
        if (filters == null)
            return;

        foreach (var filter in filters)
        {
            if (IsUdfFilterText(filter))
                queryDefinition.DefaultStringFilter(GetStringFilter(filter), $"U.UserDef{filter.Id}", LegacyEncoding.StringAsDoubledApostropheHtml.Encode);

            if (IsUdfFilterDate(filter))
                queryDefinition.DefaultDateFilter(GetDateFilter(filter), "U.UserDefDate");

            if (IsUdfFilterList(filter))
                queryDefinition.DefaultIntFilter(GetIntFilter(filter), $"U.UserDef{filter.Id - 5 + 1}ID");
        }
    }

    /// <summary>
    /// Returns null when the filter is not the text-shaped UdfFilter or when its Filter is not a
    /// StringFilter. The date and int versions below work the same way.
    /// </summary>
    private static StringFilter? GetStringFilter(IUserUdfFilter filter)
    {
        return (filter as UdfFilter<List<string>, StringMatchType>)?.Filter as StringFilter;
    }

    private static DateFilter? GetDateFilter(IUserUdfFilter filter)
    {
        return (filter as UdfFilter<List<DateTime>, DateMatchType>)?.Filter as DateFilter;
    }

    private static IntFilter? GetIntFilter(IUserUdfFilter filter)
    {
        return (filter as UdfFilter<List<int>, IntMatchType>)?.Filter as IntFilter;
    }

    /// <summary>
    /// List fields are Ids 5, 6 and 7.
    /// </summary>
    private static bool IsUdfFilterList(IUdfFilter udf)
    {
        return new List<int>
        {
            5,
            6,
            7
        }
            .Any(textUdf => textUdf == udf.Id);
    }

    private static bool IsUdfFilterDate(IUdfFilter udf)
    {
        // Only Id 4 is a date field.
        return udf.Id == 4;
    }

    /// <summary>
    /// Text fields are Ids 1, 2 and 3. The three Id ranges do not overlap, so each UDF filter adds
    /// at most one condition.
    /// </summary>
    private static bool IsUdfFilterText(IUdfFilter udf)
    {
        return new List<int>
        {
            1,
            2,
            3
        }
            .Any(textUdf => textUdf == udf.Id);
    }
}
