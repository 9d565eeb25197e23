/*
 * Reads and writes user records, group and organization memberships, user-defined field (UDF)
 * definitions and options, multi-factor settings and login data in SQL Server through Dapper. Most
 * statements are built with SqlKata and turned into SQL plus named bindings by the inherited
 * Compile helper. Text columns are stored HTML-encoded, so writes pass values through the
 * LegacyEncoding encoders and reads decode them, chiefly in MapQueriedUserToUser and
 * ValidateAndDecode. User lookups start from UserQueryBuilder.GetBaseQuery, apply filter
 * modifiers, load the active UDF definitions and feature state, and map each flat row into a User.
 * Cached reads are tagged, and most writes clear the shared "Users" tag family so those reads are
 * rebuilt; several writes first resolve a UserNbr to its UserID before touching membership tables.
 */
using Dapper;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.QueryBuilder;
using Obverel.Domain.DataAccess.QueryBuilder.User;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Visibility.Interfaces;
using Obverel.Domain.Encoding;
using Obverel.Domain.Licensing.Common;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Licensing;
using Obverel.Domain.Models.Mfa;
using Obverel.Domain.Models.Organization;
using Obverel.Domain.Models.Permissions;
using Obverel.Domain.Models.User;
using Obverel.Domain.Models.User.Filters;
using Obverel.Domain.Models.UserDefinedFields;
using Obverel.Domain.Models.Visibility;
using Microsoft.Extensions.Logging;
using SqlKata;
using SqlKata.Compilers;
using System.Data;
using System.Data.Common;

using Obverel.Domain.DataAccess.Models.Users;

namespace Obverel.Domain.DataAccess.Repository;

/// <summary>
/// Implements the user repository together with existence checks keyed both by user number (int)
/// and by UserID (string), plus UDF definition lookup; _connection, _logger and Compile are members
/// inherited from DapperRepository, which receives the connection and logger in the constructor.
/// </summary>
public class UserRepository : DapperRepository, IUserRepository, IExistingActiveEntityRepository<int>, IExistingEntityRepository<int>, IExistingActiveEntityRepository<string>, IExistingEntityRepository<string>, IUdfDefinitionRetrievalRepository
{
    /// <summary>
    /// Source of the application feature state (locations, departments, system time zone), which
    /// decides which columns GetFieldsToUpdate writes and how ValidateAndDecode fills Location,
    /// DepartmentId and time zone.
    /// </summary>
    private readonly ICachedParametersRepository _cachedParametersRepository;
    /// <summary>
    /// Receives permission writes keyed by UserID; used by UpdateUser after the Users row is
    /// updated and by CreateUser after the insert.
    /// </summary>
    private readonly IPermissionsRepository _permissionsRepository;
    /// <summary>
    /// Handles organization membership deletes and primary-organization changes that this class
    /// delegates rather than writing SQL for.
    /// </summary>
    private readonly IOrganizationMembershipRepository _organizationMembershipRepository;
    /// <summary>
    /// Appends the tables that limit a paged user query to what a context user may see; only used
    /// when GetPaged is given a ContextUser.
    /// </summary>
    private readonly IUserAndOrgVisibilityWrapper _userAndOrgVisibilityWrapper;
    /// <summary>
    /// Tag-based cache: GetOrSetByTag stores a generator's result under tags, and RemoveByTag drops
    /// every entry carrying any listed tag, which is how writes here invalidate cached user
    /// lookups.
    /// </summary>
    private readonly ICacheInteractor _cacheInteractor;

    private const string _updateAllUserDisplayNamesSql =
            @"DECLARE @DisplayNameFormat VARCHAR(50);
            SET @DisplayNameFormat = (SELECT ParameterValue FROM Parameters WHERE Parameter = 'DisplayNameFormat');

            UPDATE Users
            SET
                DisplayName =
                    CASE @DisplayNameFormat
                    WHEN 'First Last' THEN
                        CASE
                        WHEN ISNULL(FirstName, '') = '' THEN ''
                        ELSE LEFT(FirstName,24) + ' '
                        END
                        + LEFT(LastName,25)
                    WHEN 'Last, First Initial.' THEN
                        CASE
                        WHEN ISNULL(LastName, '') = '' THEN ''
                        ELSE LEFT(LastName,47) + ', '
                        END
                        +
                        CASE
                        WHEN ISNULL(FirstName, '') = '' THEN ''
                        ELSE LEFT(FirstName,1) + '. '
                        END
                    WHEN 'First Initial. Last' THEN
                        CASE
                        WHEN ISNULL(FirstName, '') = '' THEN ''
                        ELSE LEFT(FirstName,1) + '. '
                        END
                        + LEFT(LastName, 47)
                    ELSE
                        CASE
                        WHEN ISNULL(LastName, '') = '' THEN ''
                        ELSE LEFT(LastName,25) + ', '
                        END
                        +
                        LEFT(FirstName, 23)
                    END,
                ModifiedBy = @InitiatingUserId
            WHERE Users.RecordType = 'User';";

    /// <summary>
    /// All collaborators are injected; the connection and logger are handed to the base class, the
    /// rest are kept in the readonly fields above.
    /// </summary>
    public UserRepository(
        IDbConnection connection,
        ICachedParametersRepository cachedParametersRepository,
        ILogger<UserRepository> logger,
        IPermissionsRepository permissionsRepository,
        IOrganizationMembershipRepository organizationMembershipRepository,
        IUserAndOrgVisibilityWrapper userAndOrgVisibilityWrapper,
        ICacheInteractor cacheInteractor) : base(connection, logger)
    {
        _cachedParametersRepository = cachedParametersRepository;
        _permissionsRepository = permissionsRepository;
        _organizationMembershipRepository = organizationMembershipRepository;
        _userAndOrgVisibilityWrapper = userAndOrgVisibilityWrapper;
        _cacheInteractor = cacheInteractor;
    }

    /// <summary>
    /// Converts a QueriedUser row into a User, decoding each HTML-encoded text column with the same
    /// encoder variant used when it was written and turning nullable foreign keys into
    /// ReferencedEntity objects. A null PrimaryOrganizationId, LocationId or DefaultAssetId yields
    /// a null reference rather than an entity with default fields, and a DepartmentId of 0 becomes
    /// null. Unlike ValidateAndDecode it ignores UDF columns and feature flags, so Location is
    /// filled whenever LocationId is present. Used by GetOrganizationMembersForSubmit.
    /// </summary>
    private static User MapQueriedUserToUser(QueriedUser queriedUser)
    {
        return new User
        {
            UserNumber = queriedUser.UserNumber,
            Id = queriedUser.Id,
            IsAgent = queriedUser.IsAgent,
            FirstName = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Decode(queriedUser.FirstName),
            LastName = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Decode(queriedUser.LastName),
            DisplayName = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Decode(queriedUser.DisplayName),
            IsActive = queriedUser.IsActive,
            CanLogin = queriedUser.CanLogin,
            IsSysAdmin = queriedUser.IsSysAdmin,
            AuthenticationType = queriedUser.AuthenticationType,
            PhoneNumber = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(queriedUser.PhoneNumber),
            Email = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(queriedUser.Email),
            Sms = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(queriedUser.Sms),
            PrimaryOrganization = queriedUser.PrimaryOrganizationId == null ? null : new ReferencedEntity<int, int>
            {
                Id = queriedUser.PrimaryOrganizationId.GetValueOrDefault(),
                Iid = queriedUser.PrimaryOrganizationIid,
                Name = LegacyEncoding.StringAsHtml.Decode(queriedUser.PrimaryOrganizationName)
            },
            Location = queriedUser.LocationId == null
                              ? null
                              : new ReferencedEntity<string, int>
                              {
                                  Id = LegacyEncoding.GreaterThanLessThanSymbols.Decode(queriedUser.LocationId),
                                  Iid = queriedUser.LocationIid,
                                  Name = LegacyEncoding.GreaterThanLessThanSymbols.Decode(queriedUser.LocationName)
                              },
            DefaultAsset = queriedUser.DefaultAssetId == null ? null : new ReferencedEntity<int, int>
            {
                Id = queriedUser.DefaultAssetId.GetValueOrDefault(),
                Iid = queriedUser.DefaultAssetIid,
                Name = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(queriedUser.DefaultAssetName)
            },
            DepartmentId = queriedUser.DepartmentId is 0 ? null : queriedUser.DepartmentId,
            TimeZone = queriedUser.TimeZone,
            ShouldHonorDaylightSavingsTime = queriedUser.ShouldHonorDaylightSavingsTime,
            AddressOne = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(queriedUser.AddressOne),
            AddressTwo = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(queriedUser.AddressTwo),
            City = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(queriedUser.City),
            State = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(queriedUser.State),
            Zip = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(queriedUser.Zip),
            Country = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(queriedUser.Country),
            LastLogin = queriedUser.LastLogin,
            LoginAttempts = queriedUser.LoginAttempts,
            AuthenticationSource = queriedUser.AuthenticationSource,
            AuthenticationUserId = queriedUser.AuthenticationUserId,
            CreatedBy = queriedUser.CreatedBy,
            CreatedByUserNumber = queriedUser.CreatedByUserNumber,
            CreatedDate = queriedUser.CreatedDate,
            ModifiedByUserNumber = queriedUser.ModifiedByUserNumber,
            ModifiedDate = queriedUser.ModifiedDate,
            HomePage = queriedUser.HomePage,
            IssueHubTab = queriedUser.IssueHubTab,
            RedirectAfterIssueSubmit = queriedUser.RedirectAsText.GetEnum(),
            Permissions = queriedUser.Permissions,
            IsSystemUser = queriedUser.IsSystemUser,
        };
    }

    #region Private Methods
    /// <summary>
    /// Flat row shape read by the user base query: the inherited QueriedUser columns plus seven
    /// fixed UDF slots (three list ids, three texts, one date) that
    /// ConvertUdfStructureToPublicInterface later turns into a list of UDF values.
    /// </summary>
    private class UserWithOldUdfModel : QueriedUser
    {
        /*
            Keep the old UDF structure around right here for backwards compatibility
        */
        public int ListOne { get; set; }
        public int ListTwo { get; set; }
        public int ListThree { get; set; }
        public string TextOne { get; set; }
        public string TextTwo { get; set; }
        public string TextThree { get; set; }
        public DateTime DateOne { get; set; }

    }

    /// <summary>
    /// The Paged* subclasses only add the TotalItems property required by IPagedSql, so each row
    /// type can be passed to QueryPagedResourceAsync, which returns the page items together with
    /// the total count.
    /// </summary>
    private class PagedListUdfOption : ListUdfOption, IPagedSql
    {
        public int TotalItems { get; set; }
    }

    /// <summary>
    /// Paged row for organization member listings; used by GetOrganizationMembers and
    /// GetNonMembersOfOrganization.
    /// </summary>
    private class PagedOrganizationMembersListAll : OrganizationMemberListAll, IPagedSql
    {
        public int TotalItems { get; set; }
    }

    /// <summary>
    /// Paged row for the user base query, decoded by ValidateAndDecode in GetPagedUsers.
    /// </summary>
    private class PagedUserWithOldUdfModel : UserWithOldUdfModel, IPagedSql
    {
        public int TotalItems { get; set; }
    }

    /// <summary>
    /// Paged row for GetUsersGroups(GroupMembershipFilter).
    /// </summary>
    private class PagedGroupMembership : GroupMembership, IPagedSql
    {
        public int TotalItems { get; set; }
    }

    /// <summary>
    /// Ties one UDF slot id to the name suffix used to build its "Use…" and "Label…" parameter
    /// names in GetBaseUdfs, and to the slot's field type.
    /// </summary>
    private class UdfReferenceModel
    {
        public UdfReferenceModel(UserUdfMapping.UdfId id, string name, UdfType type)
        {
            Id = id;
            Name = name;
            Type = type;
        }

        public UserUdfMapping.UdfId Id { get; }
        public string Name { get; }
        public UdfType Type { get; }
    }

    /// <summary>
    /// Option row from the combined list-option query in AttachUdfListOptions; Udf holds the list
    /// slot id so each option can be assigned to its list definition.
    /// </summary>
    private class ListUdfOptionMappingModel : ListUdfOption
    {
        public int Udf { get; set; }
    }
    #endregion

    #region public methods

    /// <summary>
    /// Returns the first matching profile, or null when no user has that UserID; UserNbr is aliased
    /// to UserNumber to match the model property.
    /// </summary>
    public async Task<UserProfile> GetProfile(string userId)
    {
        return await _connection.QueryFirstOrDefaultAsync<UserProfile>(
            @"
                SELECT UserID, UserNbr AS UserNumber, DisplayName, EMail
                    FROM Users
                    WHERE UserID = @UserId
                ",
            new { UserId = userId });
    }

    /// <summary>
    /// Runs sp_CanBeAssignedTo_Search with the search text and the initiating user, then loads the
    /// full records for every UserID the procedure returns.
    /// </summary>
    public async Task<IEnumerable<User>> GetAssignableUsers(string query, string initiatingUserId)
    {
        // The search text is HTML-encoded to match the stored form, cut to its first 49 characters
        // and given a trailing "%" for a prefix match; "Ann" becomes "Ann%". The same value fills
        // the first two procedure arguments and the remaining text arguments are "%".
        var parameters = new
        {
            query = new string(LegacyEncoding.StringAsHtml.Encode(query).Take(49).ToArray()) + "%",
            initiatingUserId
        };

        // Each row is read dynamically and only its UserID column is kept; the lazy sequence is
        // materialised by ToList when the filter is built.
        var matchingIds = (await _connection.QueryAsync(
            "exec sp_CanBeAssignedTo_Search @query, @query, '%', '%', '%', '%', '%', @initiatingUserId, 1",
            parameters)).Select(r => (string)r.UserID);

        // The UserIDs become a match-any StringFilter shared by the user and group lookups below.
        var userFilter = new UserFilter
        {
            UserId = StringFilter.MatchAny(matchingIds.ToList())
        };

        // Two lookups are needed because Get asks the base query for RecordType.User and
        // GetGroupAsUser for RecordType.Group; the combined result lists users first, then groups.
        var users = await Get(userFilter);
        var groupUsers = await GetGroupAsUser(userFilter);

        return users.Concat(groupUsers);
    }

    /// <summary>
    /// Same flow as GetAssignableUsers, with candidate UserIDs from
    /// sp_CanBeAssignedNextAction_Search; the encoding, the 49-character cut and the "%" suffix are
    /// identical.
    /// </summary>
    public async Task<IEnumerable<User>> GetNextActionableUsers(string query, string initiatingUserId)
    {
        var parameters = new
        {
            query = new string(LegacyEncoding.StringAsHtml.Encode(query).Take(49).ToArray()) + "%",
            initiatingUserId
        };

        var matchingIds = (await _connection.QueryAsync(
            "exec sp_CanBeAssignedNextAction_Search @query, @query, '%', '%', '%','%', '%', @initiatingUserId, 1",
            parameters)).Select(r => (string)r.UserID);

        var userFilter = new UserFilter
        {
            UserId = StringFilter.MatchAny(matchingIds.ToList())
        };

        var users = await Get(userFilter);
        var groupUsers = await GetGroupAsUser(userFilter);

        return users.Concat(groupUsers);
    }

    /// <summary>
    /// Lists the groups of a user given by UserID, taking the group name and number from the Users
    /// row whose UserID equals the GroupID. The left join keeps a membership even without such a
    /// row, leaving the group columns null. IsActive is 1 only when Inactive is 0, and rows are
    /// ordered by GroupID.
    /// </summary>
    public Task<IEnumerable<GroupMember>> GetUsersGroups(string userId)
    {
        var groupMembershipQuery = new Query("GroupsMembers AS gm")
            .LeftJoin("Users AS u", "u.UserID", "gm.GroupID")
            .Where("gm.UserID", userId)
            .OrderBy("gm.GroupID")
            .Select("gm.{GroupMemberID, GroupID}")
            .Select("u.{DisplayName AS GroupName, UserNbr AS GroupIid}")
            .SelectRaw("CASE WHEN [u].[Inactive] = 0 THEN 1 ELSE 0 END AS IsActive")
            ;

        // The compiled SQL and bindings are handed to Dapper and the task is returned directly,
        // without awaiting here.
        var query = Compile(groupMembershipQuery);
        var groups = _connection.QueryAsync<GroupMember>(query.Sql, query.NamedBindings);

        return groups;
    }

    public Task<IEnumerable<GroupMembership>> GetUsersGroups(int userNumber)
    {
        // The query shape comes from GroupMembershipQueryBuilder; AddGroupMembership relies on
        // this overload to skip groups the user already belongs to.
        var query = QueryBuilder.GroupMembershipQueryBuilder.GetMembershipsForUserQuery(userNumber);

        var compiledResult = Compile(query);

        var groups = _connection.QueryAsync<GroupMembership>(
            compiledResult.Sql, compiledResult.NamedBindings);

        return groups;
    }

    public async Task<Paged<GroupMembership>> GetUsersGroups(GroupMembershipFilter filter)
    {
        var query = QueryBuilder.GroupMembershipQueryBuilder.GetPagedMembershipsForUserQuery(filter);

        var compiledResult = Compile(query);

        // The row mapper keeps only GroupNumber and UserNumber and returns null for rows whose
        // GroupNumber is 0.
        var result = await _connection.QueryPagedResourceAsync<PagedGroupMembership, GroupMembership>(
            compiledResult, membership => membership.GroupNumber != 0
            ? new GroupMembership { GroupNumber = membership.GroupNumber, UserNumber = membership.UserNumber }
            : null);

        return new Paged<GroupMembership>(result.TotalItems, result.Items);
    }

    /// <summary>
    /// Finds the groups of a user number whose own Users row has UserTypeId equal to
    /// UserType.Agent; both inner joins drop memberships whose user or group row is missing.
    /// RemoveAgentOnlyGroupMemberships uses it when a user stops being an agent.
    /// </summary>
    Task<IEnumerable<GroupMembership>> GetUsersAgentOnlyGroups(int userNumber)
    {
        var query = new Query("GroupsMembers AS g")
                            .Select(
                                "u.UserNbr AS UserNumber",
                                "gu.UserNbr AS GroupNumber")
                            .Join("Users AS u", "u.UserId", "g.UserId")
                            .Join("Users AS gu", "gu.UserId", "g.GroupId")
                            .Where("u.UserNbr", userNumber)
                            .Where("gu.UserTypeId", (int)UserType.Agent);

        var compiledResult = Compile(query);

        var groups = _connection.QueryAsync<GroupMembership>(
            compiledResult.Sql, compiledResult.NamedBindings);

        return groups;

    }

    /// <summary>
    /// Adds a user to several groups with one INSERT … SELECT. QuerySingleAsync throws unless
    /// exactly one Users row has the number, so an unknown number stops the method before any cache
    /// change or insert.
    /// </summary>
    public async Task AddGroupMembership(int userNumber, IEnumerable<int> groupNumbers, string initiatingUserId)
    {
        var userQuery = Compile(new Query("Users")
            .Select("UserId")
            .Where("UserNbr", userNumber)
            );

        var userId = await _connection.QuerySingleAsync<string>(userQuery.Sql, userQuery.NamedBindings);

        // Requested numbers the user already holds are removed, and the SELECT keeps only numbers
        // whose row is a Group, so listed user numbers insert nothing. Example: request {5, 7, 9}
        // while already in 7 inserts rows for 5 and 9 if both are groups, each with the member's
        // UserID and the initiating user as ModifiedBy.
        var groupsUserAlreadyIn = await GetUsersGroups(userNumber);

        var compiledResult = Compile(
            new Query("GroupsMembers").AsInsert(
                new[]
                {
                    "GroupId",
                    "UserId",
                    "ModifiedBy"
                },
                new Query("Users As u")
                    .Select("UserId as GroupID")
                    .SelectRaw("? As UserId", userId)
                    .SelectRaw("? As ModifiedBy", initiatingUserId)
                    .Where("u.RecordType", "Group")
                    .WhereIn("u.UserNbr",
                        groupNumbers.Except(groupsUserAlreadyIn.Select(cg => cg.GroupNumber)))));
        // Cache tags for users and group memberships are cleared before the insert runs, so the
        // next cached lookup reloads from the database.
        _cacheInteractor.RemoveByTag("Users", "Users_Get", "UsersGroups", "UsersGroups_Get");
        await _connection.ExecuteAsync(compiledResult.Sql, compiledResult.NamedBindings);
    }

    /// <summary>
    /// Removes a user from groups given by group number; group numbers are first turned into
    /// UserIDs, limited to Group rows, because GroupsMembers stores UserID and GroupID.
    /// </summary>
    public async Task RemoveGroupMembership(int userNumber, IEnumerable<int> groupNumbers, string initiatingUserId)
    {
        var userQuery = Compile(new Query("Users")
            .Select("UserId")
            .Where("UserNbr", userNumber)
            );

        var userId = await _connection.QuerySingleAsync<string>(userQuery.Sql, userQuery.NamedBindings);

        var getGroupUserIds = Compile(new Query("Users AS u")
            .Select(
                "u.UserId"
                )
            .Where("u.RecordType", "Group")
            .WhereIn("u.UserNbr", groupNumbers));

        // Numbers that are not group rows produce no id, so they cannot remove anything.
        var groupIds = await _connection.QueryAsync<string>(getGroupUserIds.Sql, getGroupUserIds.NamedBindings);

        _cacheInteractor.RemoveByTag("Users", "Users_Get", "UsersGroups", "UsersGroups_Get");

        // One batch: the DELETE writes each removed GroupMemberID into a table variable of type
        // ctAdminAuditHistory_RowKeys, which is passed with the initiating user to
        // spAdminAuditHistory_SetInitiatingUserIdForDeletes; then sp_EnsureValidMenuOptions and
        // spInactivateInvalidAutoAssignments run. Dapper expands @groups into a parameter list for
        // the IN clause.
        await _connection.ExecuteAsync(
            @"DECLARE @rowKeysDeleted ctAdminAuditHistory_RowKeys
    DELETE FROM GroupsMembers
        OUTPUT 'GroupsMembers' AS ChangedTable, DELETED.GroupMemberID AS RowKey INTO @rowKeysDeleted
        WHERE UserId = @UserId AND GroupID IN @groups

    EXECUTE spAdminAuditHistory_SetInitiatingUserIdForDeletes @initiatingUserId, @rowKeysDeleted
    EXECUTE sp_EnsureValidMenuOptions @initiatingUserId, @userId
    EXEC [spInactivateInvalidAutoAssignments] @initiatingUserId",
            new { userId, initiatingUserId, groups = groupIds }
        );
    }

    /// <summary>
    /// The three lookups differ only in table: each returns the option with that id from
    /// UsersUDef1, UsersUDef2 or UsersUDef3, or null when none exists.
    /// </summary>
    public async Task<UserUdfOption> GetUdfListOneOptionById(int optionId)
    {
        return await _connection.QuerySingleOrDefaultAsync<UserUdfOption>(
            "SELECT UsersUDef1ID AS Id, UsersUDef1 AS DisplayText FROM UsersUDef1 WHERE UsersUDef1ID = @optionId",
            new { optionId });
    }

    public async Task<UserUdfOption> GetUdfListTwoOptionById(int optionId)
    {
        return await _connection.QuerySingleOrDefaultAsync<UserUdfOption>(
            "SELECT UsersUDef2ID AS Id, UsersUDef2 AS DisplayText FROM UsersUDef2 WHERE UsersUDef2ID = @optionId",
            new { optionId });
    }

    public async Task<UserUdfOption> GetUdfListThreeOptionById(int optionId)
    {
        return await _connection.QuerySingleOrDefaultAsync<UserUdfOption>(
            "SELECT UsersUDef3ID AS Id, UsersUDef3 AS DisplayText FROM UsersUDef3 WHERE UsersUDef3ID = @optionId",
            new { optionId });
    }

    /// <summary>
    /// Inserts or updates an option in list table UsersUDef1..3 and returns its id. listNumber is
    /// interpolated into table and column names, so the 1–3 check is what limits the SQL to those
    /// three tables; a null option or a blank DisplayText is rejected before any SQL runs.
    /// </summary>
    public async Task<int> SaveUdfListItem(int listNumber, UserUdfOption option, string initiatingUserId)
    {
        if (listNumber < 1 || listNumber > 3)
        {
            throw new ArgumentException($"The value {listNumber} is invalid for parameter {nameof(listNumber)}",
                nameof(listNumber));
        }
        if (option is null)
        {
            throw new ArgumentException($"The value {{null}} is invalid for parameter option",
                nameof(option));
        }
        if (string.IsNullOrWhiteSpace(option.DisplayText))
        {
            throw new InvalidOperationException(
                $"{nameof(UserUdfOption)}.{nameof(UserUdfOption.DisplayText)} must not be null or blank");
        }

        var id = option.Id;

        // Id 0 means a new option: the INSERT's OUTPUT clause writes the new identity into
        // @idTable and the final SELECT returns it. Example: listNumber 2 with Id 0 adds a row to
        // UsersUDef2 and returns its new UsersUDef2ID.
        if (option.Id == 0)
        {
            id = await _connection.ExecuteScalarAsync<int>(
                $@"
                    DECLARE @idTable TABLE ([UsersUDef{listNumber}ID] INT);
                    INSERT INTO [UsersUDef{listNumber}]
                        (UsersUDef{listNumber}, DisplayOrder, ModifiedBy)
                        OUTPUT [INSERTED].[UsersUDef{listNumber}ID] INTO @idTable
                        VALUES (@DisplayText, @DisplayOrder, @initiatingUserId);
                    SELECT [UsersUDef{listNumber}ID]
                        FROM @idTable;
                    ",
                new { option.DisplayOrder, option.DisplayText, initiatingUserId });
        }
        else
        {
            // Any other Id updates that row; the method then returns the given Id even when no row
            // matched.
            await _connection.ExecuteAsync(
                $@"
                    UPDATE [UsersUDef{listNumber}]
                        SET UsersUDef{listNumber} = @DisplayText,
                            DisplayOrder = @DisplayOrder,
                            ModifiedBy = @initiatingUserId
                        WHERE [UsersUDef{listNumber}ID] = @Id;
                    ",
                new { option.Id, option.DisplayOrder, option.DisplayText, initiatingUserId });
        }
        return id;
    }

    /// <summary>
    /// Fetches the default issue hub tab id assigned to the given user
    /// </summary>
    /// <param name="userId">The UserId (NOT Iid) of the user whom you want to retrieve the default issue hub tab id for</param>
    /// <returns>The ID of the requested issue hub tab if found and assigned, otherwise null</returns>
    public async Task<Guid?> GetDefaultIssueHubTabIdForUser(string userId)
    {
        // QueryAsync<Guid?> yields an empty sequence when no user matches and a null element when
        // the column is NULL; FirstOrDefault turns both cases into null.
        var guids = await _connection.QueryAsync<Guid?>(@"SELECT DefaultIssueHubTabId FROM [Users] WHERE [UserId] = @UserId", new { UserId = userId });

        return guids?.FirstOrDefault();
    }

    /// <summary>
    /// Fetches the profile picture of a user as a base 64 string
    /// </summary>
    /// <param name="userNbr">User Nbr of the requested user</param>
    /// <returns>Base 64 string containing the profile photo</returns>
    public async Task<string> GetUserPhoto(int userNbr)
    {
        // QuerySingleAsync throws when no row or more than one row has this UserNbr; a NULL photo
        // column comes back as null.
        return await _connection.QuerySingleAsync<string>(
            "SELECT UserPhoto FROM [dbo].[Users] WHERE [UserNbr] = @UserNbr",
            new { UserNbr = userNbr });
    }

    /// <summary>
    /// Saves the given profile picture to the database and assigns it to the given user
    /// </summary>
    /// <param name="attachment">Attachment record for the file</param>
    /// <returns>Number of rows affected</returns>
    public async Task<int> UpdateAndSaveAsync(UserPhotoAttachment attachment)
    {
        // Dapper binds @UserPhoto, @ModifiedBy, @ModifiedDate and @UserNbr from the same-named
        // properties of the attachment; the returned count is 0 when no user has that number.
        return await _connection.ExecuteAsync(
            "UPDATE [dbo].[Users] SET [UserPhoto] = @UserPhoto, " +
            "[ModifiedBy] = @ModifiedBy, " +
            "[ModifiedDate] = @ModifiedDate " +
            "WHERE [dbo].[Users].[UserNbr] = @UserNbr", attachment);
    }

    /// <summary>
    /// Returns the organization ids from OrganizationsMembers rows for this UserID; the
    /// PrimaryOrganizationId column on Users is not consulted.
    /// </summary>
    public async Task<IEnumerable<int>> GetIdsOfOrganizationsUserIsMemberOf(string userId)
    {
        return await _connection.QueryAsync<int>(
            "SELECT om.OrganizationId FROM OrganizationsMembers om WHERE om.UserId = @userId",
            new { userId });
    }

    /// <summary>
    /// COUNT(*) over Users rows of any record type whose PrimaryOrganizationId matches; 0 when
    /// none.
    /// </summary>
    public async Task<int> GetCountForPrimaryOrganization(int primaryOrganizationId)
    {
        var query = Compile(
            new Query("Users AS u")
                .SelectRaw("COUNT(*) AS Count")
                .Where("u.PrimaryOrganizationId", primaryOrganizationId)
        );

        var result = await _connection.ExecuteScalarAsync<int>(query.Sql, query.NamedBindings);

        return result;
    }

    /// <summary>
    /// Returns the member's primary membership plus additional memberships, with organization names
    /// decoded from their HTML form. The decoding happens inside the lazy Select, as the result is
    /// enumerated.
    /// </summary>
    public async Task<IEnumerable<OrganizationMembership>> GetOrganizationMemberships(int memberUserNumber)
    {
        var memberId = await GetUserIdOfAnyUserRecord(memberUserNumber);
        var query = GetOrganizationMembershipsQuery(memberId);

        var memberships = (await _connection.QueryAsync<OrganizationMembership>(
            query.Sql,
            query.NamedBindings
        )).Select(om =>
        {
            om.Name = LegacyEncoding.StringAsHtml.Decode(om.Name);
            return om;
        });

        return memberships;
    }

    /// <summary>
    /// Same as GetOrganizationMemberships, but limited to organizations returned by
    /// fnOrganizationsUserCanView for the requesting user and ordered by name.
    /// </summary>
    public async Task<IEnumerable<OrganizationMembership>> GetOrganizationMembershipsRequestingUserCanSee(
        int memberUserNumber,
        string requestingUserId)
    {
        var memberId = await GetUserIdOfAnyUserRecord(memberUserNumber);
        var query = GetOrganizationMembershipsRequestingUserCanSeeQuery(memberId, requestingUserId);

        var memberships = (await _connection.QueryAsync<OrganizationMembership>(
            query.Sql,
            query.NamedBindings
        )).Select(om =>
        {
            om.Name = LegacyEncoding.StringAsHtml.Decode(om.Name);
            return om;
        });

        return memberships;
    }

    /// <summary>
    /// Same result shape, but the primary membership is always included, while additional
    /// memberships are kept only for organizations the requesting user belongs to according to
    /// vwOrganizationMemberships; ordered by name.
    /// </summary>
    public async Task<IEnumerable<OrganizationMembership>> GetOrganizationMembershipsRequestingUserCanSeeAsUserAdmin(
        int memberUserNumber,
        string requestingUserId)
    {
        var memberId = await GetUserIdOfAnyUserRecord(memberUserNumber);
        var query = GetOrganizationMembershipsRequestingUserCanSeeAsUserAdminQuery(memberId, requestingUserId);

        var memberships = (await _connection.QueryAsync<OrganizationMembership>(
            query.Sql,
            query.NamedBindings
        )).Select(om =>
        {
            om.Name = LegacyEncoding.StringAsHtml.Decode(om.Name);
            return om;
        });

        return memberships;
    }

    /// <summary>
    /// Pages through the members of an organization using vwOrganizationMemberships, matched on
    /// MemberOrgId. User columns come through a left join, IsAgent is 1 when UserTypeID is 1, user
    /// filters and paging are appended by the shared builders, and organization and display names
    /// are decoded per row.
    /// </summary>
    public async Task<Paged<OrganizationMemberListAll>> GetOrganizationMembers(int organizationId, UserFilter filter)
    {
        var query = new Query("vwOrganizationMemberships AS om")
            .Select(
                "u.UserID",
                "u.UserNbr AS UserNumber",
                "u.DisplayName",
                "u.PrimaryOrganizationId",
                "o.OrganizationName AS PrimaryOrganizationName",
                "u.Email",
                "u.Phone",
                "u.RecordType"
            )
            .SelectRaw("IIF(U.UserTypeID = 1, 1, 0) AS IsAgent")
            .LeftJoin("Users AS u", "om.UserID", "u.UserID")
            .LeftJoin("Organizations AS o", "u.PrimaryOrganizationId", "o.OrganizationID")
            .Where("om.MemberOrgId", "=", organizationId);

        query = UserQueryBuilder.AddUserFilters(query, filter)
                                .AddPaging(filter);

        var compiledQuery = Compile(query);

        var users = await _connection.QueryPagedResourceAsync<PagedOrganizationMembersListAll, OrganizationMemberListAll>(
            compiledQuery, om =>
            {
                om.PrimaryOrganizationName = LegacyEncoding.StringAsHtml.Decode(om.PrimaryOrganizationName);
                om.DisplayName = LegacyEncoding.StringAsHtml.Decode(om.DisplayName);
                return om;
            });

        return users;
    }

    /// <summary>
    /// This method gets all users who can be assigned to TOs/IRs
    /// </summary>
    /// <param name="organizationId">The id of the organization that the target user must be in as a member. If not provided, organization is ignored</param>
    /// <param name="initiatingUserId">The user whose visibility limits the result</param>
    /// <param name="filter">Filter to apply to the given query, usually has searchText</param>
    /// <returns>A list of objects representing users</returns>
    public async Task<IEnumerable<User>> GetOrganizationMembersForSubmit(int? organizationId, string initiatingUserId, UserFilter filter)
    {
        // When organizationId is given, the PossibleOrgs CTE lists the UserIds of that
        // organization's members and the join to it keeps only those users; with null, neither the
        // CTE nor the join is added and all viewable users are candidates.
        Query possibleOrgsCte = new Query("OrganizationsMembers AS om").Select("om.UserId")
                                                                     .When(organizationId.HasValue, q => q.Where("om.OrganizationID", organizationId));
        // Starts from fnUsersUserCanView so only users the initiating user can view are
        // candidates, then keeps active, non-system rows of type 'User' whose display name or
        // UserID passes the filter, either one being enough. A positive PageSize caps the row
        // count; zero or less returns all. Results are ordered by display name.
        var query = new Query()
            .FromRaw("fnUsersUserCanView(?) AS oucv", initiatingUserId)
            .Join(
                "Users AS u",
                "u.UserID",
                "oucv.UserId")
            .When(organizationId.HasValue, q => q.With("PossibleOrgs", possibleOrgsCte)
                                                 .Join("PossibleOrgs AS po",
                                                       "po.UserID",
                                                       "oucv.UserId"))
            .Select(
                "oucv.UserId AS Id",
                "u.DisplayName")
            .WhereRaw("u.RecordType = 'User'")
            .WhereNull("u.SystemUser")
            .WhereFalse("u.Inactive")
            .Where(q =>
            q.DefaultStringFilter(filter.DisplayName, "u.DisplayName")
                .Or()
                .DefaultStringFilter(filter.UserId, "u.UserID"))
            .When(filter.PageSize > 0, q => q.Take(filter.PageSize))
            .OrderBy("u.DisplayName");

        var compiledQuery = Compile(query);

        // Only Id and DisplayName are selected, so the other QueriedUser properties stay unset
        // when MapQueriedUserToUser builds each User.
        return (await _connection.QueryAsync<QueriedUser>(compiledQuery.Sql, compiledQuery.NamedBindings))
            .Select(MapQueriedUserToUser);
    }

    /// <summary>
    /// ExecuteScalarAsync&lt;bool&gt; returns false when there is no membership row for this user
    /// and organization.
    /// </summary>
    public async Task<bool> GetCanViewUsersForOrganizationMembership(string userId, int organizationId)
    {
        return await _connection.ExecuteScalarAsync<bool>(
            @"SELECT om.CanViewUsers FROM OrganizationsMembers om WHERE om.UserId = @userId AND om.OrganizationId = @organizationId",
            new
            {
                userId,
                organizationId
            });
    }

    /// <summary>
    /// Adds only memberships for organizations the user is not already in; each membership Id is
    /// compared with the existing OrganizationsMembers rows and existing ones are skipped, not
    /// updated. Example: existing {3, 8} and requested {3, 5} inserts only 5.
    /// </summary>
    public async Task AddOrganizationMemberships(int memberUserNumber, IEnumerable<OrganizationMembership> memberships, string initiatingUserId)
    {
        var memberUserId = await GetUserIdOfAnyUserRecord(memberUserNumber);

        var memberOrganizationIds = await _connection.QueryAsync<int>(
            "SELECT OrganizationId FROM OrganizationsMembers WHERE UserId = @memberUserId",
            new { memberUserId });

        var newMemberships = memberships.Where(newMembership =>
            memberOrganizationIds.All(existingId => existingId != newMembership.Id));

        _cacheInteractor.RemoveByTag("Users", "Users_Get", "Users_Orgs", "Users_Orgs_Get");

        await ApplyOrganizationMemberships(initiatingUserId, newMemberships, memberUserId);
    }

    /// <summary>
    /// Inserts one OrganizationsMembers row per membership: Dapper runs the INSERT once for each
    /// element of the parameter sequence, so an empty sequence inserts nothing. The cache tags are
    /// cleared here as well, because CreateUser calls this method directly. The task is returned
    /// unawaited.
    /// </summary>
    Task ApplyOrganizationMemberships(
        string initiatingUserId,
        IEnumerable<OrganizationMembership> newMemberships,
        string memberUserId)
    {
        _cacheInteractor.RemoveByTag("Users", "Users_Get", "Users_Orgs", "Users_Orgs_Get");

        return _connection.ExecuteAsync(
            @"
                INSERT INTO OrganizationsMembers
                    (UserId, OrganizationId, AllowIssueEditingWithEditPermissions, CanViewUsers, ModifiedBy)
                    VALUES (@memberUserId, @Id, @AllowIssueEditingWithEditPermissions, @CanViewUsers, @initiatingUserId)",
            newMemberships.Select(
                membership => new
                {
                    memberUserId,
                    membership.Id,
                    membership.AllowIssueEditingWithEditPermissions,
                    membership.CanViewUsers,
                    initiatingUserId
                })
        );
    }

    /// <summary>
    /// Updates the two flags and ModifiedBy on existing rows, one statement per membership; a
    /// membership without a row updates nothing and is not inserted.
    /// </summary>
    public async Task UpdateOrganizationMemberships(int memberUserNumber, IEnumerable<OrganizationMembership> memberships, string initiatingUserId)
    {
        var memberUserId = await GetUserIdOfAnyUserRecord(memberUserNumber);

        _cacheInteractor.RemoveByTag("Users", "Users_Get", "Users_Orgs", "Users_Orgs_Get");

        await _connection.ExecuteAsync(
            @"
                UPDATE OrganizationsMembers
                    SET AllowIssueEditingWithEditPermissions = @AllowIssueEditingWithEditPermissions
                        , CanViewUsers = @CanViewUsers
                        , ModifiedBy = @initiatingUserId
                    WHERE UserId = @memberUserId
                        AND OrganizationId = @Id
                ",
            memberships.Select(
                membership => new
                {
                    memberUserId,
                    membership.Id,
                    membership.AllowIssueEditingWithEditPermissions,
                    membership.CanViewUsers,
                    initiatingUserId
                })
            );
    }

    /// <summary>
    /// Resolves the UserID, clears the membership cache tags, then delegates the delete to the
    /// organization membership repository.
    /// </summary>
    public async Task RemoveOrganizationMemberships(int memberUserNumber, IEnumerable<OrganizationMembership> memberships, string initiatingUserId)
    {
        var memberUserId = await GetUserIdOfAnyUserRecord(memberUserNumber);

        _cacheInteractor.RemoveByTag("Users", "Users_Get", "Users_Orgs", "Users_Orgs_Get");

        await _organizationMembershipRepository.RemoveOrganizationMemberships(memberUserId, memberships, initiatingUserId);
    }

    #endregion

    #region Legacy

    /// <summary>
    /// Returns true if a user exists with the given id
    /// </summary>
    /// <param name="id">The id of the user you want to know if exists</param>
    /// <returns>True if the User exists with the given id, false otherwise</returns>
    public async Task<bool> DoesExist(int id)
    {
        // Counts non-system rows of type 'User' with this UserNbr, so rows of any other record
        // type return false; unlike the string overload this result is not cached.
        var query = Compile(
            new Query("Users")
                .AsCount()
                .Where("RecordType", "User")
                .WhereNull("SystemUser")
                .Where("UserNbr", id)
            );

        var result = await _connection.ExecuteScalarAsync<int>(query.Sql, query.NamedBindings) > 0;

        return result;
    }

    /// <summary>
    /// Returns true if a User exists in an active state with the given id
    /// </summary>
    /// <param name="userNumber">The id of the User you want to know if exists in an active state</param>
    /// <returns>True if the User exists in an active state with the given id, false otherwise</returns>
    public async Task<bool> DoesExistInActiveState(int userNumber)
    {
        var query = Compile(
            new Query("Users")
                .AsCount()
                .Where("RecordType", "User")
                .WhereNull("SystemUser")
                .Where("UserNbr", userNumber)
                .Where("Inactive", false)
            );

        // Cached under a per-number tag plus the shared "Users" tags, so any write that clears
        // "Users" forces a fresh count on the next call.
        return await _cacheInteractor.GetOrSetByTag(
            generator: async () => await _connection.ExecuteScalarAsync<int>(query.Sql, query.NamedBindings) > 0,
            tags: new[] { "Users", "Users_Get", $"Users_DoesExistInActiveState_IId_{userNumber}" });
    }

    /// <summary>
    /// Searches only the active base definitions, so an inactive or unknown id returns null; list
    /// options are never attached here.
    /// </summary>
    public async Task<UdfDefinition> GetUserDefinedFieldDefinitionWithoutListOptions(int udfListId)
    {
        return (await GetBaseUdfs()).FirstOrDefault(ud => ud.Id == udfListId);
    }

    public async Task<Paged<ListUdfOption>> GetPagedUserDefinedFieldListOptions(
        int udfListId,
        ListUdfOptionFilter filter)
    {
        // Only ids from List1Id to List3Id are accepted; anything else throws before a query is
        // built.
        if (udfListId < UserUdfMapping.List1Id || udfListId > UserUdfMapping.List3Id)
        {
            throw new ArgumentException(
                "Parameter $udfListId must be a valid User UDF List Id", nameof(udfListId));
        }

        var listUdfmapping = UserUdfMapping.GetListOptionTableAndFields(udfListId);

        // The filter is copied, and an Id tie-breaker in the direction of filter.Sort is added
        // when no Id sort exists, so rows with equal sort values keep a fixed order across pages.
        // When Sorts is null the null-conditional gives null, the comparison with false fails, and
        // no tie-breaker is added.
        var filterWithDefaults = new ListUdfOptionFilter(filter);
        if (filterWithDefaults.Sorts?.Any(s => s.Field == ListUdfOptionSortOptions.Id) == false)
        {
            filterWithDefaults.Sorts.Add(
                new Sort<ListUdfOptionSortOptions>(ListUdfOptionSortOptions.Id, filterWithDefaults.Sort.Direction));
        }

        // Selects the slot's id and value columns under the names Id and Value; value filters read
        // the original filter, while paging reads the copy with the added sort.
        var query = new Query($"{listUdfmapping.Table} AS ulo")
                        .Select($"{listUdfmapping.IdField} AS Id", $"{listUdfmapping.ValueField} AS Value", "DisplayOrder")
                        .AddFilters(filter, listUdfmapping.ValueField)
                        .AddPaging(filterWithDefaults);

        var compiledQuery = Compile(query);

        var listOptions = await _connection
                                    .QueryPagedResourceAsync<PagedListUdfOption, ListUdfOption>(
                                        compiledQuery,
                                        listUdfOption =>
                                        {
                                            // Rows with Id 0 map to null; other rows are copied
                                            // into a plain ListUdfOption, leaving out the paging
                                            // total.
                                            return listUdfOption.Id == 0
                                                ? null
                                                : new ListUdfOption
                                                {
                                                    Id = listUdfOption.Id,
                                                    DisplayOrder = listUdfOption.DisplayOrder,
                                                    Value = listUdfOption.Value
                                                };
                                        });

        return listOptions;
    }

    /// <summary>
    /// Loads the active definitions first, then attaches list options to the list-type ones with
    /// one extra query.
    /// </summary>
    public async Task<IEnumerable<UdfDefinition>> GetUdfDefinitions()
    {
        var baseResult = await GetBaseUdfs();

        var udfsWithOptions = await AttachUdfListOptions(baseResult);

        return udfsWithOptions;
    }

    /// <summary>
    /// Saves options one at a time in input order: an Id above 0 updates that row, 0 or below
    /// inserts a new one, and the returned list follows the input order. Each save is its own
    /// statement, so a failure part way leaves the earlier saves in place.
    /// </summary>
    public async Task<IEnumerable<ListUdfOption>> SaveListUserDefinedFieldOptions(
        int udfListId,
        IEnumerable<ListUdfOption> udfListOptions,
        string initiatingUserId)
    {
        var savedOptions = new List<ListUdfOption>();
        foreach (var option in udfListOptions)
        {
            var savedOption = option.Id > 0
            ? await UpdateListUserDefinedFieldOption(udfListId, option, initiatingUserId)
            : await CreateListUserDefinedFieldOption(udfListId, option, initiatingUserId);

            savedOptions.Add(savedOption);
        }

        return savedOptions;
    }

    /// <summary>
    /// Any exception from the mapping or the DELETE is logged and reported as false instead of
    /// thrown; true means the DELETE ran, even if no row matched. The query is compiled with a new
    /// SqlServerCompiler here rather than the shared Compile helper.
    /// </summary>
    public async Task<bool> DeleteListUserDefinedFieldOption(int udfListId, int udfListOptionId, string initiatingUserId)
    {
        try
        {
            var options = UserUdfMapping.GetListOptionTableAndFields(udfListId);

            var query = new Query(options.Table)
                                .Where(options.IdField, udfListOptionId)
                                .AsDelete();

            var compiledQuery = new SqlServerCompiler().Compile(query);

            await _connection.ExecuteAsync(compiledQuery.Sql, compiledQuery.NamedBindings);

            return true;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, $"Something went wrong trying to delete a UDF List Option (Id={udfListOptionId}) on UDF List (Id={udfListId}) on Users");
            return false;
        }
    }

    /// <summary>
    /// Writes the encoded value, DisplayOrder and ModifiedBy to the option's row and returns the
    /// input option as given, without reading the row back.
    /// </summary>
    async Task<ListUdfOption> UpdateListUserDefinedFieldOption(int udfListId, ListUdfOption option, string initiatingUserId)
    {
        var options = UserUdfMapping.GetListOptionTableAndFields(udfListId);

        var query = Compile(new Query(options.Table)
                                .Where(options.IdField, option.Id)
                                .AsUpdate(new Dictionary<string, object>
                                {
                                    [options.ValueField] = LegacyEncoding.StringAsDoubledApostropheHtml.Encode(option.Value),
                                    [nameof(ListUdfOption.DisplayOrder)] = option.DisplayOrder,
                                    ["ModifiedBy"] = initiatingUserId
                                }));

        await _connection.ExecuteAsync(query.Sql, query.NamedBindings);

        return option;
    }

    /// <summary>
    /// Inserts the encoded value and reads the new row back in the same batch. returnId is false
    /// because the appended SELECT already fetches the row.
    /// </summary>
    async Task<ListUdfOption> CreateListUserDefinedFieldOption(int udfListId, ListUdfOption option, string initiatingUserId)
    {
        var options = UserUdfMapping.GetListOptionTableAndFields(udfListId);

        var query = Compile(new Query(options.Table)
                                .AsInsert(new Dictionary<string, object>
                                {
                                    [options.ValueField] = LegacyEncoding.StringAsDoubledApostropheHtml.Encode(option.Value),
                                    [nameof(ListUdfOption.DisplayOrder)] = option.DisplayOrder,
                                    ["ModifiedBy"] = initiatingUserId
                                }, false));

        // SCOPE_IDENTITY() returns the identity created by the INSERT in this same batch, so the
        // SELECT finds exactly the new row even while other sessions insert.
        var newOptionSelect = @$"
                SELECT {options.IdField} AS Id, {options.ValueField} AS Value, DisplayOrder
                    FROM {options.Table}
                    WHERE {options.IdField} = SCOPE_IDENTITY()
            ";

        // Both statements run as one command; the single row from the trailing SELECT becomes the
        // result, or null if it returns none.
        var insertedOption = await _connection.QuerySingleOrDefaultAsync<ListUdfOption>(
            query.Sql + "; " + newOptionSelect + ";", query.NamedBindings);

        return insertedOption;
    }

    /// <summary>
    /// Convenience overload: no permission filter, no visibility limit, and the default User record
    /// type.
    /// </summary>
    public async Task<Paged<User>> GetPaged(UserFilter filter)
    {
        return await GetPaged(filter, Permission.None);
    }

    /// <summary>
    /// Builds the base query for recordType, adds user filters and then permission filters, limits
    /// the query by the context user's visibility when one is given, and then pages it.
    /// </summary>
    public async Task<Paged<User>> GetPaged(UserFilter filter, Permission permissionFilter, ContextUser contextUser = null, RecordType recordType = RecordType.User)
    {
        var query = UserQueryBuilder.AddPermissionFilters(UserQueryBuilder.AddUserFilters(UserQueryBuilder.GetBaseQuery(recordType), filter),
                                                          permissionFilter);

        AddVisibilityFilter(query, contextUser);

        return await GetPagedUsers(filter, query);
    }

    /// <summary>
    /// With a null contextUser the query is left unchanged. Otherwise the wrapper adds the
    /// visibility tables, and the inner join to OrganizationsUsersCanView on
    /// U.PrimaryOrganizationID drops users whose primary organization is not in that set. The query
    /// object is changed in place.
    /// </summary>
    private void AddVisibilityFilter(Query query, ContextUser contextUser)
    {
        if (contextUser == null)
        {
            return;
        }

        _userAndOrgVisibilityWrapper.AppendUserAndOrgVisibilityTablesToQuery(query, contextUser);
        query.Join(
            "OrganizationsUsersCanView AS oucv",
            "oucv.OrganizationId",
            "U.PrimaryOrganizationID");
    }

    /// <summary>
    /// Applies paging, then loads the feature state and UDF definitions once for the page and
    /// passes both to ValidateAndDecode for every row; rows with UserNumber 0 decode to null.
    /// </summary>
    private async Task<Paged<User>> GetPagedUsers(UserFilter filter, Query query)
    {
        query = query.AddPaging(filter);

        var compiledQuery = Compile(query);

        var applicationFeatureState = await _cachedParametersRepository.GetApplicationFeatureState();

        var udfs = await GetUdfDefinitions();

        var pagedUsers = await _connection
                                   .QueryPagedResourceAsync<PagedUserWithOldUdfModel, User>(
                                        compiledQuery,
                                        found => UserRepository.ValidateAndDecode(found, udfs, applicationFeatureState)
                                    );

        return new Paged<User>(pagedUsers.TotalItems, pagedUsers.Items);
    }

    /// <summary>
    /// Get, GetTemplateAsUser and GetGroupAsUser share one path and differ only in the record type
    /// handed to the base query.
    /// </summary>
    public async Task<IEnumerable<User>> Get(UserFilter filter, Permission permissionFilter = Permission.None)
    {
        return await BuildQueryModifiers(filter, permissionFilter, RecordType.User);
    }

    public async Task<IEnumerable<User>> GetTemplateAsUser(UserFilter filter, Permission permissionFilter = Permission.None)
    {
        return await BuildQueryModifiers(filter, permissionFilter, RecordType.Template);
    }

    public async Task<IEnumerable<User>> GetGroupAsUser(UserFilter filter, Permission permissionFilter = Permission.None)
    {
        return await BuildQueryModifiers(filter, permissionFilter, RecordType.Group);
    }

    /// <summary>
    /// Collects query changes as actions so GetUsers can apply them to the base query it creates;
    /// the permission filter is added only when permissionFilter is greater than zero.
    /// </summary>
    private async Task<IEnumerable<User>> BuildQueryModifiers(UserFilter filter, Permission permissionFilter, RecordType recordType)
    {
        var queryModifiers = new List<Action<Query>>()
        {
            (query) => UserQueryBuilder.AddUserFilters(query, filter)
        };

        if (permissionFilter > 0)
            queryModifiers.Add(query => UserQueryBuilder.AddPermissionFilters(query, permissionFilter));

        return await GetUsers(queryModifiers, recordType);
    }

    /// <summary>
    /// Exact match on UserID through Get, so only RecordType User rows are found; the first user is
    /// returned, or null.
    /// </summary>
    public async Task<User> GetById(string id)
    {
        return (await Get(new UserFilter { UserId = new StringFilter { Type = StringMatchType.Match, Values = new[] { id }.ToList() } }))
            .FirstOrDefault();
    }

    /// <summary>
    /// Loads the claim-check fields for an active User or Group row by UserID; IsAgent is 1 when
    /// UserTypeID is 1. The result is cached under a per-id tag plus the shared "Users" tags and is
    /// null when no active row matches.
    /// </summary>
    public async Task<UserInfoForClaimCheck> GetUserInfoForClaimCheck(string id)
    {
        var query = Compile(
                        new Query("Users AS U")
                        .Select(
                            "U.UserID AS Id",
                            "U.PrimaryOrganizationID AS PrimaryOrganizationId",
                            "U.AuthenticationTypeId AS AuthenticationType",
                            "U.DisplayName AS DisplayName",
                            "U.TimeZoneID AS TimeZone",
                            "U.HomePageID AS HomePage",
                            "U.IsSysAdmin AS IsSysAdmin"
                            )
                        .SelectRaw("IIF(U.UserTypeID = 1, 1, 0) AS IsAgent")
                        .Where("U.UserID", id)
                        .Where("U.Inactive", false)
                        .WhereIn("U.RecordType", new[] { "User", "Group" })
                    );

        return await _cacheInteractor.GetOrSetByTag(
            generator: async () => await _connection.QueryFirstOrDefaultAsync<UserInfoForClaimCheck>(query.Sql, query.NamedBindings),
            tags: new[] { $"Users_{nameof(GetUserInfoForClaimCheck)}_id_{id}", "Users", "Users_Get" });
    }

    /// <summary>
    /// Filters by user number through Get, so only RecordType User rows are found; null when none.
    /// </summary>
    public async Task<User> GetByNbr(int nbr)
    {
        return (await Get(new UserFilter { UserNumber = nbr })).FirstOrDefault();
    }

    /// <summary>
    /// Pages through active, non-system users outside an organization: the primary organization
    /// must differ and no OrganizationsMembers row may link them to it. A NULL
    /// PrimaryOrganizationId fails the &lt;&gt; test in SQL, so such users are left out. Primary
    /// organization names are decoded per row.
    /// </summary>
    public async Task<Paged<OrganizationMemberListAll>> GetNonMembersOfOrganization(int organizationId, UserFilter userFilter)
    {
        var query = new Query("Users AS u")
            .Select(
                "u.UserID",
                "u.UserNbr AS UserNumber",
                "u.DisplayName",
                "u.PrimaryOrganizationId",
                "o.OrganizationName AS PrimaryOrganizationName",
                "u.Email",
                "u.Phone",
                "u.RecordType"
            )
            .SelectRaw("IIF(U.UserTypeID = 1, 1, 0) AS IsAgent")
            .LeftJoin("Organizations AS o", "u.PrimaryOrganizationId", "o.OrganizationID")
            .WhereNull("u.SystemUser")
            .WhereFalse("u.Inactive")
            .Where("u.PrimaryOrganizationId", "<>", organizationId)
            .WhereNotIn("u.UserID", new Query("OrganizationsMembers AS om")
                                                            .Select("om.UserId")
                                                            .Where("om.OrganizationId", "=", organizationId));

        query = UserQueryBuilder.AddUserFilters(query, userFilter)
                                .AddPaging(userFilter);

        var compiledQuery = Compile(query);

        var users = await _connection.QueryPagedResourceAsync<PagedOrganizationMembersListAll, OrganizationMemberListAll>(
            compiledQuery,
            om =>
            {
                om.PrimaryOrganizationName = LegacyEncoding.StringAsHtml.Decode(om.PrimaryOrganizationName);
                return om;
            });

        return users;
    }
    /// <summary>
    /// The left joins keep the user row even when it has no organization or location; the result is
    /// null when the UserID is unknown.
    /// </summary>
    public async Task<UserOrganizationAndLocation> GetUsersOrganizationAndLocation(string userId)
    {
        var query = new Query("Users AS u")
            .LeftJoin("Organizations AS o", "u.PrimaryOrganizationId", "o.OrganizationID")
            .LeftJoin("Locations AS l", "u.LocationID", "l.LocationID")
            .Select(
                "u.UserID",
                "u.PrimaryOrganizationId",
                "o.OrganizationName AS PrimaryOrganizationName",
                "u.LocationID",
                "l.LocationName",
                "l.IID AS LocationIid"
            )
            .Where("u.UserID", userId);

        var compiledQuery = Compile(query);

        return (await _connection.QueryFirstOrDefaultAsync<UserOrganizationAndLocation>(compiledQuery.Sql, compiledQuery.NamedBindings));
    }

    /// <summary>
    /// Updates a user and its dependent data in a fixed order. The old record is read first because
    /// its Id keys the permission update, its primary organization drives the membership change,
    /// and its IsAgent flag decides whether agent-only groups are dropped afterwards.
    /// </summary>
    public async Task UpdateUser(UpdateUser user, string initiatingUserId)
    {
        var oldUser = await GetByNbr(user.UserNumber);

        /* 
        If the agent was updated to not be an agent, we'll need to de-link their agent-only groups afterwards (if there were any).
        */
        bool agentIsNotAnAgent = oldUser.IsAgent && !user.IsAgent ? true : false;

        var query = new Query("Users")
            .Where("UserNbr", user.UserNumber);

        // The UPDATE covers every column produced by GetFieldsToUpdate for the row with this
        // UserNbr.
        var compiledQuery = Compile(
            query.AsUpdate(await GetFieldsToUpdate(user, initiatingUserId)));

        await _connection.ExecuteAsync(compiledQuery.Sql, compiledQuery.NamedBindings);
        // Permissions are written against the UserID read from the existing record.
        await _permissionsRepository.UpdatePermissions(oldUser.Id, user.Permissions, initiatingUserId);
        // Membership changes compare the old primary organization read above with the new one from
        // the update; see UpdatePrimaryOrganizationMemberships.
        await UpdatePrimaryOrganizationMemberships(user.Id, oldUser.PrimaryOrganization?.Id, user.PrimaryOrganizationId,
                                                   initiatingUserId);

        // Runs only when the record was an agent before and is not one now; the group removal goes
        // through RemoveGroupMembership with its audit and follow-up procedures.
        if (agentIsNotAnAgent)
        {
            await RemoveAgentOnlyGroupMemberships(user, initiatingUserId);
        }

        // Cleared after the database changes, including the per-number tag for this user, so later
        // cached reads see the new state.
        _cacheInteractor.RemoveByTag(
            "Users",
            "Users_Get",
            $"Users_Get_IId_{user.UserNumber}",
            "UsersGroups",
            "UsersGroups_Get",
            "Users_Orgs",
            "Users_Orgs_Get"
            );

        // sp_EnsureValidMenuOptions and spInactivateInvalidAutoAssignments run last, after the
        // row, permissions and memberships have changed.
        await EnsureUserHasAllowedHomePage(oldUser.Id, initiatingUserId);
        await InactivateInvalidAutoAssignments(initiatingUserId);
    }

    /// <summary>
    /// Sets the login-attempt counter for the UserID; the user cache tags are cleared before the
    /// write.
    /// </summary>
    public async Task UpdateLoginAttempts(string userId, int loginAttempts)
    {
        var query = Compile(
                        new Query("Users")
                        .Where("UserId", userId)
                        .AsUpdate(new { LoginAttempts = loginAttempts })
                    );

        _cacheInteractor.RemoveByTag("Users", "Users_Get");

        await _connection.ExecuteAsync(query.Sql, query.NamedBindings);
    }

    /// <summary>
    /// Changes only the PrimaryOrganizationId column of the row with this UserID; no membership
    /// rows are touched here.
    /// </summary>
    public async Task UpdatePrimaryOrganization(string userId, int primaryOrganizationId)
    {
        var query =
            Compile(new Query("Users")
                .Where("UserId", userId)
                .AsUpdate(new Dictionary<string, object>
                {
                    ["PrimaryOrganizationId"] = primaryOrganizationId
                }));

        await _connection.ExecuteAsync(query.Sql, query.NamedBindings);
    }

    public async Task UpdatePrimaryOrganizationMemberships(
        string userId,
        int? oldPrimaryOrganizationId,
        int newPrimaryOrganizationId,
        string initiatingUserId)
    {
        // Example: old 4, new 9 removes 4 through RemoveOldPrimaryOrganizationFromMemberships and
        // sets 9 as primary; old null, new 9 runs only the second step; old 9, new 9 changes
        // nothing, though the cache tags are still cleared.
        var primaryOrgsChanged = oldPrimaryOrganizationId != newPrimaryOrganizationId;

        _cacheInteractor.RemoveByTag("Users", "Users_Get", "Users_Orgs", "Users_Orgs_Get");

        if (primaryOrgsChanged)
        {
            if (oldPrimaryOrganizationId.HasValue)
                await _organizationMembershipRepository.RemoveOldPrimaryOrganizationFromMemberships(
                    userId, oldPrimaryOrganizationId.Value, initiatingUserId);
            await _organizationMembershipRepository.SetNewPrimaryOrganizationAsPrimaryInMemberships(newPrimaryOrganizationId, initiatingUserId, userId);
        }
    }

    /// <summary>
    /// Resolves the UserID from the number, clears the user, organization and group tags, then
    /// calls sp_Users_Del with the UserID and the initiating user.
    /// </summary>
    public async Task Delete(int userNbr, string initiatingUserId)
    {
        var userId = await GetUserIdOfAnyUserRecord(userNbr);

        _cacheInteractor.RemoveByTag(
            "Users",
            "Users_Get",
            "Users_Orgs",
            "Users_Orgs_Get",
            "UsersGroups",
            "UsersGroups_Get");

        await _connection.ExecuteAsync(
            "sp_Users_Del",
            new
            {
                userId,
                initiatingUserId,
            },
            commandType: CommandType.StoredProcedure);
    }

    /// <summary>
    /// Upserts the user's UserSettings row: when a row exists for the number it updates MfaStatus,
    /// TotpSecret and the audit fields, otherwise it inserts a row with the number. ModifiedDate
    /// takes local time from DateTime.Now.
    /// </summary>
    public async Task SetMfaStatus(int userNbr, MfaStatus mfaStatus, Guid? totpKeyId, string initiatingUserId)
    {
        var hasUserSettingRecordQuery = Compile(
            new Query("UserSettings")
                .AsCount()
                .Where("UserNbr", userNbr));

        if (await _connection.ExecuteScalarAsync<int>(hasUserSettingRecordQuery.Sql, hasUserSettingRecordQuery.NamedBindings) > 0)
        {
            var updateQuery = Compile(
                new Query("UserSettings")
                .AsUpdate(new
                {
                    MfaStatus = mfaStatus,
                    TotpSecret = totpKeyId,
                    ModifiedBy = initiatingUserId,
                    ModifiedDate = DateTime.Now,
                })
                .Where("UserNbr", userNbr));

            await _connection.ExecuteAsync(updateQuery.Sql, updateQuery.NamedBindings);
        }
        else
        {
            var insertQuery = Compile(
                new Query("UserSettings")
                .AsInsert(new
                {
                    MfaStatus = mfaStatus,
                    TotpSecret = totpKeyId,
                    UserNbr = userNbr,
                    ModifiedBy = initiatingUserId,
                    ModifiedDate = DateTime.Now,
                }));

            await _connection.ExecuteAsync(insertQuery.Sql, insertQuery.NamedBindings);
        }
    }

    /// <summary>
    /// Same upsert pattern for the sticky fingerprint and its expiration. The update keeps the
    /// existing MfaStatus, while a new row is inserted with MfaStatus.StickyMfa.
    /// </summary>
    public async Task SetStickyMfa(int userNbr, string fingerprint, DateTime? expiration, string initiatingUserId)
    {
        var hasUserSettingRecordQuery = Compile(
            new Query("UserSettings")
                .AsCount()
                .Where("UserNbr", userNbr));

        if (await _connection.ExecuteScalarAsync<int>(hasUserSettingRecordQuery.Sql, hasUserSettingRecordQuery.NamedBindings) > 0)
        {
            var (sql, namedBindings) = Compile(
                new Query("UserSettings")
                .AsUpdate(new
                {
                    StickyMfaFingerprint = fingerprint,
                    StickyMfaExpiration = expiration,
                    ModifiedBy = initiatingUserId,
                    ModifiedDate = DateTime.Now,
                })
                .Where("UserNbr", userNbr));

            await _connection.ExecuteAsync(sql, namedBindings);
        }
        else
        {
            var (sql, namedBindings) = Compile(
                new Query("UserSettings")
                .AsInsert(new
                {
                    UserNbr = userNbr,
                    MfaStatus = MfaStatus.StickyMfa,
                    StickyMfaFingerprint = fingerprint,
                    StickyMfaExpiration = expiration,
                    ModifiedBy = initiatingUserId,
                    ModifiedDate = DateTime.Now,
                }));

            await _connection.ExecuteAsync(sql, namedBindings);
        }
    }

    /// <summary>
    /// Starts from Users so a user without a UserSettings row still yields one row with null
    /// settings columns. The backup codes are counted per user, and every non-aggregate column is
    /// in GROUP BY so the COUNT is valid. QuerySingleAsync throws when the UserID matches no user.
    /// </summary>
    public async Task<MfaSettings> GetUserMfaSettings(string userId)
    {
        var query = Compile(
            new Query("Users as u")
                .Select("u.UserNbr")
                .Select("us.{MfaStatus, StickyMfaExpiration, StickyMfaFingerprint, TotpSecret}")
                .SelectRaw("Count([bc].[UserNbr]) AS [BackupCodesRemaining]")
                .LeftJoin("UserSettings as us", "us.UserNbr", "u.UserNbr")
                .LeftJoin("UserTotpBackupCodes as bc", "bc.UserNbr", "u.UserNbr")
                .Where("u.UserId", userId)
                .GroupBy("u.userNbr", "us.MfaStatus", "StickyMfaExpiration", "StickyMfaFingerprint", "TotpSecret"));

        return await _connection.QuerySingleAsync<MfaSettings>(query.Sql, query.NamedBindings);
    }

    /// <summary>
    /// Starts from UserSettings, so a user without a settings row gives no result, and a default is
    /// returned instead. This overload does not select TotpSecret.
    /// </summary>
    public async Task<MfaSettings> GetUserMfaSettings(int userNbr)
    {
        var query = Compile(
            new Query("UserSettings as us")
                .Select("us.{userNbr, MfaStatus, StickyMfaExpiration, StickyMfaFingerprint}")
                .SelectRaw("Count([bc].[UserNbr]) AS [BackupCodesRemaining]")
                .LeftJoin("UserTotpBackupCodes as bc", "bc.UserNbr", "us.UserNbr")
                .Where("us.UserNbr", userNbr)
                .GroupBy("us.userNbr", "us.MfaStatus", "StickyMfaExpiration", "StickyMfaFingerprint"));

        var returnSettings = await _connection.QuerySingleOrDefaultAsync<MfaSettings>(query.Sql, query.NamedBindings);
        // The default reports MfaStatus.NotRequired with zero backup codes for the given number.
        if (returnSettings is null)
        {
            returnSettings = new MfaSettings();

            returnSettings.UserNbr = userNbr;
            returnSettings.BackupCodesRemaining = 0;
            returnSettings.MfaStatus = MfaStatus.NotRequired;
        }

        return returnSettings;
    }
    #endregion

    #region Privates

    /// <summary>
    /// Maps an UpdateUser onto Users column names. Flags are inverted where the column stores the
    /// opposite (Inactive = !IsActive, CannotLogin = !CanLogin), UserTypeID comes from IsAgent, and
    /// text is encoded with the same variant used when reading. UDF list, text and date values are
    /// converted per slot by the Udf helpers.
    /// </summary>
    async Task<Dictionary<string, object>> GetFieldsToUpdate(UpdateUser user, string actingUser)
    {
        var updateUserDictionary = new Dictionary<string, object>()
        {
            ["PrimaryOrganizationId"] = user.PrimaryOrganizationId,
            ["UserTypeID"] = user.IsAgent ? (int)UserType.Agent : (int)UserType.EndUser,
            ["Inactive"] = !user.IsActive,
            ["CannotLogin"] = !user.CanLogin,
            ["IsSysAdmin"] = user.IsSysAdmin,
            ["TimeZoneDlt"] = user.ShouldHonorDaylightSavingsTime,
            ["FirstName"] = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Encode(user.FirstName),
            ["LastName"] = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Encode(user.LastName),
            ["DisplayName"] = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Encode(user.DisplayName),
            ["Phone"] = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(user.PhoneNumber),
            ["EMail"] = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(user.Email),
            ["Pager"] = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(user.Sms),
            ["Address1"] = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(user.AddressOne),
            ["Address2"] = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(user.AddressTwo),
            ["City"] = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(user.City),
            ["State"] = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(user.State),
            ["Zip"] = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(user.Zip),
            ["Country"] = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(user.Country),
            ["ModifiedDate"] = DateTime.Now,
            ["ModifiedBy"] = actingUser,
            ["HomePageID"] = user.HomePage,
            ["DefaultIssueHubTabId"] = user.IssueHubTab,
            ["RedirectTo"] = user.RedirectAfterIssueSubmit.GetString(),
            ["TimeZoneID"] = user.TimeZone,

            ["UserDef1ID"] = user.Udf.GetListValueForDatabaseOperation(UserUdfMapping.List1Id),
            ["UserDef2ID"] = user.Udf.GetListValueForDatabaseOperation(UserUdfMapping.List2Id),
            ["UserDef3ID"] = user.Udf.GetListValueForDatabaseOperation(UserUdfMapping.List3Id),
            ["UserDef1"] = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(user.Udf.GetTextValueForDatabaseOperation(UserUdfMapping.Text1Id)),
            ["UserDef2"] = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(user.Udf.GetTextValueForDatabaseOperation(UserUdfMapping.Text2Id)),
            ["UserDef3"] = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(user.Udf.GetTextValueForDatabaseOperation(UserUdfMapping.Text3Id)),
            ["UserDefDate"] = user.Udf.GetDateValueForDatabaseOperation(UserUdfMapping.Date1Id),
        };

        // LocationID and DepartmentId are added only when their feature is enabled, so those
        // columns stay as they are otherwise. An unknown or null LocationIid stores an empty
        // string; a null DepartmentId stores 0, which ValidateAndDecode reads back as null.
        var applicationFeatureState = await _cachedParametersRepository.GetApplicationFeatureState();

        if (applicationFeatureState.IsLocationsEnabled)
        {
            updateUserDictionary.Add(
            "LocationID",
            _connection.QueryFirstOrDefault<string>(
            @"SELECT LocationID FROM Locations WHERE IID = @iid",
            new { iid = user.LocationIid }) ?? "");
        }

        if (applicationFeatureState.IsDepartmentsEnabled)
        {
            updateUserDictionary.Add("DepartmentId", user.DepartmentId ?? 0);
        }

        return updateUserDictionary;
    }

    async Task RemoveAgentOnlyGroupMemberships(UpdateUser user, string initiatingUserId)
    {
        // Collects the numbers of the user's groups whose records are agents.
        var currentGroupIds = (await GetUsersAgentOnlyGroups(user.UserNumber))
            .Select(g => g.GroupNumber).ToList();

        // With no such groups nothing is removed, so no audit or follow-up procedures run.
        if (currentGroupIds.Any())
            await RemoveGroupMembership(user.UserNumber, currentGroupIds, initiatingUserId);
    }

    /// <summary>
    /// Tiny helper function to query the UserId of a Users row, whether "User", "Group", or otherwise
    /// </summary>
    /// <param name="userNumber">UserNbr of the row whose UserId you want to retrieve</param>
    /// <returns>The UserId of the Users row which has the given UserNbr</returns>
    Task<string> GetUserIdOfAnyUserRecord(int userNumber)
    {
        // Does not filter on RecordType, so it resolves users, groups or any other row;
        // ExecuteScalarAsync returns null when no row has the number.
        return _connection.ExecuteScalarAsync<string>("SELECT UserID FROM Users WHERE UserNbr = @userNumber", new { userNumber });
    }

    SqlResult GetOrganizationMembershipsQuery(string memberUserId)
    {
        // Primary membership first, then additional ones, combined with UNION ALL; the additional
        // query leaves out the primary organization, so it is not listed twice.
        var queryWithInnerQueries = GetPrimaryOrganizationMembershipsQuery(memberUserId)
            .UnionAll(GetAdditionalOrganizationMembershipsQuery(memberUserId));

        var query = Compile(queryWithInnerQueries);

        return query;
    }

    SqlResult GetOrganizationMembershipsRequestingUserCanSeeQuery(string memberUserId, string requestingUserId)
    {
        /*
            The member's primary and additional memberships are combined in a CTE and joined to the
            organizations the requesting user can see.
        */
        var queryWithInnerQueries = GetPrimaryOrganizationMembershipsQuery(memberUserId)
            .UnionAll(GetAdditionalOrganizationMembershipsRequestingUserCanSeeQuery(memberUserId));

        // The union becomes a CTE named Memberships and is inner joined to the organizations from
        // fnOrganizationsUserCanView, so primary and additional rows alike are dropped when the
        // requesting user cannot view that organization.
        var query = Compile(
            new Query()
            .FromRaw("fnOrganizationsUserCanView(?) AS v", requestingUserId)
            .Select("m.*")
            .With("Memberships", queryWithInnerQueries)
            .Join("Memberships AS m", "m.Id", "v.OrganizationId")
            .OrderBy("m.Name")
        );

        return query;
    }

    SqlResult GetOrganizationMembershipsRequestingUserCanSeeAsUserAdminQuery(string memberUserId, string requestingUserId)
    {
        var queryWithInnerQueries = GetPrimaryOrganizationMembershipsQuery(memberUserId)
            .UnionAll(GetAdditionalOrganizationMembershipsRequestingUserCanSeeAsUserAdminQuery(memberUserId, requestingUserId));

        // No visibility function here; the only limit sits in the additional query, so the primary
        // membership always appears.
        var query = Compile(
            new Query("Memberships AS m")
            .Select("m.*")
            .With("Memberships", queryWithInnerQueries)
            .OrderBy("m.Name")
        );

        return query;
    }

    /*
        Simple query to simply return the memberships that a user has for their primary organization
    */
    Query GetPrimaryOrganizationMembershipsQuery(string memberUserId)
        {
        // The inner join to Organizations means a user without a primary organization, or whose
        // organization row is missing, yields no row; both flags and IsPrimary are fixed at 1.
        return new Query("Users AS u")
                .Select("u.PrimaryOrganizationId AS Id", "o.OrganizationName AS Name")
                .SelectRaw("1 AS AllowIssueEditingWithEditPermissions")
                .SelectRaw("1 AS CanViewUsers")
                .SelectRaw("1 AS IsPrimary")
                .Join("Organizations AS o", "u.PrimaryOrganizationId", "o.OrganizationId")
                .Where("u.UserId", memberUserId);
    }

    /*
        Simple query to simply return the memberships that a user has for all of their non-primary organizations
    */
    Query GetAdditionalOrganizationMembershipsQuery(string memberUserId)
    {
        // Reads the flags stored on each OrganizationsMembers row with IsPrimary 0, and skips the
        // row for the user's primary organization so the union holds each organization once.
        return new Query("OrganizationsMembers AS om")
            .Select("om.OrganizationId AS Id", "o.OrganizationName AS Name", "om.AllowIssueEditingWithEditPermissions", "om.CanViewUsers")
            .SelectRaw("0 AS IsPrimary")
            .Join("Organizations AS o", "om.OrganizationId", "o.OrganizationId")
            .Join("Users AS u", "om.UserId", "u.UserID")
            .Where("om.UserId", memberUserId)
            .WhereColumns("u.PrimaryOrganizationId", "<>", "om.OrganizationId");
    }

    /*
        The first returns the same as the base query; filtering by the requesting user is done by the caller.

        The "AsUserAdmin" version additionally limits the result to organizations the requesting user is a member of.
    */
    Query GetAdditionalOrganizationMembershipsRequestingUserCanSeeQuery(string memberUserId) =>
        GetAdditionalOrganizationMembershipsQuery(memberUserId);
    /// <summary>
    /// Adds a join to vwOrganizationMemberships on the member organization and keeps rows where the
    /// requesting user is the member.
    /// </summary>
    Query GetAdditionalOrganizationMembershipsRequestingUserCanSeeAsUserAdminQuery(string memberUserId, string requestingUserId) => GetAdditionalOrganizationMembershipsQuery(memberUserId)
        .Join("vwOrganizationMemberships AS v", "om.OrganizationId", "v.MemberOrgId")
        .Where("v.UserID", requestingUserId);

    /// <summary>
    /// Fetches the UserNbr for a User record with a given UserID. 
    /// </summary>
    /// <param name="userId">The UserId of the user whose UserNbr you would like to retrieve</param>
    /// <returns>The UserNbr of the requested user, if they exist, 0 otherwise</returns>
    public async Task<int> GetUserNumber(string userId)
    {
        // Only non-system rows of type 'User'; QueryFirstOrDefaultAsync<int> gives 0 when none
        // matches.
        var query = Compile(
            new Query("Users")
                .Select("UserNbr")
                .Where("RecordType", "User")
                .WhereNull("SystemUser")
                .Where("UserID", userId)
        );
        return await QueryFirstOrDefaultAsync<int>(query.Sql, query.NamedBindings);
    }

    public async Task<string> GetUserId(int userNumber)
    {
        // Same filters in the other direction; null when no such user.
        var query = Compile(
            new Query("Users")
                .Select("UserID")
                .Where("RecordType", "User")
                .WhereNull("SystemUser")
                .Where("UserNbr", userNumber)
        );

        return await QueryFirstOrDefaultAsync<string>(query.Sql, query.NamedBindings);
    }

    /// <summary>
    /// Gets display name of the specified User (by user number)
    /// </summary>
    /// <param name="userNumber">The user number of the user you want a display name for</param>
    /// <returns>The given users display name</returns>
    public async Task<string> GetDisplayName(int userNumber)
    {
        // Any non-system row with this number, groups included; null when none.
        var query = Compile(
            new Query("Users")
                .Select("DisplayName")
                .WhereNull("SystemUser")
                .Where("UserNbr", userNumber)
        );
        return await QueryFirstOrDefaultAsync<string>(query.Sql, query.NamedBindings);
    }

    /// <summary>
    /// This method is going to create a user based on a CreateUser object
    /// </summary>
    /// <param name="userToCreate">CreateUser object that has the information of the new user being created</param>
    /// <returns>The new users user number</returns>
    public async Task<int> CreateUser(CreateUser userToCreate, string actingUserId)
    {
        // The steps run in order: a UserID is chosen first because the insert, the permissions and
        // the membership all key on it; the insert returns the new number; permissions and the
        // primary membership row (both flags true, IsPrimary set) follow; cache tags are cleared
        // last.
        await DetermineUserIdIfNotProvided(userToCreate);

        var userNumber = await InsertUser(userToCreate, actingUserId);

        await _permissionsRepository.InsertPermissions(userToCreate.Id, userToCreate.Permissions, actingUserId);

        await ApplyOrganizationMemberships(
            actingUserId,
            new List<OrganizationMembership>
            {
                new OrganizationMembership
                {
                    AllowIssueEditingWithEditPermissions = true,
                    CanViewUsers = true,
                    Id = userToCreate.PrimaryOrganizationId,
                    IsPrimary = true
                }
            },
            userToCreate.Id);

        _cacheInteractor.RemoveByTag("Users", "Users_Get", "Users_Orgs", "Users_Orgs_Get", "UsersGroups", "UsersGroups_Get");

        return userNumber;
    }

    /// <summary>
    /// Tests to see if all users matching the given IDs exist.
    /// </summary>
    /// <typeparam name="T">The type of the list indexer. Must be an integer or a string.</typeparam>
    /// <param name="ids">A list of identifiers. Values must be unique.</param>
    public async Task<bool> DoAllExist<T>(List<T> ids)
    {
        // Null lists, empty lists and element types other than int or string return false. Rows of
        // any record type count, each matching row once, so a list with a repeated id, such as [4,
        // 4], finds 1 against a count of 2 and returns false.
        if (ids != null && ids.Count > 0)
        {
            if (typeof(T) == typeof(int))
            {
                var query = Compile(new Query("Users")
                    .AsCount()
                    .WhereIn("UserNbr", ids)
                    );
                int found = await _connection.ExecuteScalarAsync<int>(query.Sql, query.NamedBindings);
                return found == ids.Count;
            }
            else if (typeof(T) == typeof(string))
            {
                var query = Compile(new Query("Users")
                    .AsCount()
                    .WhereIn("UserID", ids)
                    );
                int found = await _connection.ExecuteScalarAsync<int>(query.Sql, query.NamedBindings);
                return found == ids.Count;
            }
        }
        return false;
    }

    /// <summary>
    /// Checks to see if any groups exists with the given ID.
    /// </summary>
    /// <param name="groupNumber">The number of the group you want to know if exists</param>
    /// <returns>True if the User (Group) exists with the given ID, false otherwise</returns>
    public async Task<bool> DoesGroupExist(int groupNumber)
    {
        // Both properties of the anonymous object become ANDed conditions: the row must have this
        // UserNbr and RecordType 'Group'.
        var query = Compile(new Query("Users")
            .AsCount()
            .Where(new
            {
                UserNbr = groupNumber,
                RecordType = "Group"
            })
            );
        int found = await _connection.ExecuteScalarAsync<int>(query.Sql, query.NamedBindings);
        return found >= 1;
    }

    /// <summary>
    /// Takes the first row of any record type with this number; null when none.
    /// </summary>
    public async Task<string> GetUserIdByIid(int iid)
    {
        var query = Compile(
            new Query("Users").SelectRaw("TOP 1 UserID")
            .Where("UserNbr", iid)
            );

        return await _connection.QueryFirstOrDefaultAsync<string>(query.Sql, query.NamedBindings);
    }

    /// <summary>
    /// Reverse of GetUserIdByIid; null when no row has this UserID.
    /// </summary>
    public async Task<int?> GetUserIidById(string id)
    {
        var query = Compile(
            new Query("Users").SelectRaw("TOP 1 UserNbr")
            .Where("UserID", id)
            );

        return await _connection.QueryFirstOrDefaultAsync<int?>(query.Sql, query.NamedBindings);
    }

    async Task DetermineUserIdIfNotProvided(CreateUser userToCreate)
    {
        // A non-blank Id supplied by the caller is kept unchanged.
        if (string.IsNullOrWhiteSpace(userToCreate.Id))
        {
            /* This will try to "SELECT IDENT_CURRENT('Users') + 1" as UserId. If a record was inserted with a UserId beyond
                ident_current, this can collide. UserID is actually a VARCHAR(40), so it's not even expected to match the UserNumber. */

            var desiredUserId = (await _connection.QueryFirstOrDefaultAsync<int>(@"SELECT IDENT_CURRENT('Users') + 1")).ToString();

            // Example: IDENT_CURRENT is 41, so "42" is tried; if DoesExist finds it, "042" and
            // then "0042" are tried until one is free.
            var userIdExists = await DoesExist(desiredUserId);

            /* Prefix with 0 until the id is free; a real id can't start with 0, so this self-corrects */

            while (userIdExists)
            {
                desiredUserId = "0" + desiredUserId;
                userIdExists = await DoesExist(desiredUserId);
            }

            // The chosen id is written back onto the CreateUser object, which the insert,
            // permissions and membership steps then read.
            userToCreate.Id = desiredUserId;
        }
    }

    /// <summary>
    /// Runs sp_EnsureValidMenuOptions for the user; UpdateUser calls it as one of its last steps.
    /// </summary>
    async Task EnsureUserHasAllowedHomePage(string userId, string initiatingUserId)
    {
        await _connection.ExecuteAsync(
            "sp_EnsureValidMenuOptions",
            new
            {
                initiatingUserId,
                userId,
            },
            commandType: CommandType.StoredProcedure);
    }

    /// <summary>
    /// Runs spInactivateInvalidAutoAssignments with only the initiating user.
    /// </summary>
    async Task InactivateInvalidAutoAssignments(string initiatingUserId)
    {
        await _connection.ExecuteAsync(
            "spInactivateInvalidAutoAssignments",
            new
            {
                InitiatingUserId = initiatingUserId,
            },
            commandType: CommandType.StoredProcedure
        );
    }

    /// <summary>
    /// Helper function to create the new user into the db
    /// </summary>
    /// <param name="userToCreate">The CreateUser object with the information of the new user</param>
    /// <param name="actingUserId">The UserId of the User who is performing the creation</param>
    /// <returns>The user number of the newly inserted User</returns>
    async Task<int> InsertUser(CreateUser userToCreate, string actingUserId)
    {
        var query = new Query("Users");

        // The anonymous object's property names are the Users column names. RecordType is always
        // 'User', flags are inverted as in GetFieldsToUpdate, and text is encoded. The location is
        // looked up from LocationIid before the insert and is an empty string when none is found;
        // a null DepartmentId becomes 0.
        var newObject = new
        {
            UserId = userToCreate.Id,
            PrimaryOrganizationId = userToCreate.PrimaryOrganizationId,
            RecordType = "User",
            ModifiedBy = actingUserId,
            UserTypeId = userToCreate.IsAgent ? (int)UserType.Agent : (int)UserType.EndUser,
            Inactive = !userToCreate.IsActive,
            FirstName = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Encode(userToCreate.FirstName),
            LastName = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Encode(userToCreate.LastName),
            DisplayName = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Encode(userToCreate.DisplayName),
            IsSysAdmin = userToCreate.IsSysAdmin,
            CannotLogin = !userToCreate.CanLogin,
            AuthenticationTypeId = userToCreate.AuthenticationType,
            Phone = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(userToCreate.PhoneNumber),
            EMail = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(userToCreate.Email),
            Pager = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(userToCreate.Sms),
            LocationId = (await _connection.QueryFirstOrDefaultAsync<string>(
            @"SELECT LocationID FROM Locations WHERE IID = @iid",
            new { iid = userToCreate.LocationIid })) ?? "",
            DepartmentId = userToCreate.DepartmentId ?? 0,
            Address1 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(userToCreate.AddressOne),
            Address2 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(userToCreate.AddressTwo),
            City = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(userToCreate.City),
            State = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(userToCreate.State),
            Zip = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(userToCreate.Zip),
            Country = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(userToCreate.Country),
            AuthenticationSource = userToCreate.AuthenticationSource,
            AuthenticationUserId = userToCreate.AuthenticationUserId,
            TimeZoneDlt = userToCreate.ShouldHonorDaylightSavingsTime,
            HomePageID = userToCreate.HomePage,
            DefaultIssueHubTabId = userToCreate.IssueHubTab,
            RedirectTo = userToCreate.RedirectAfterIssueSubmit.GetString(),
            TimeZoneID = userToCreate.TimeZone,

            UserDef1ID = userToCreate.Udf.GetListValueForDatabaseOperation(UserUdfMapping.List1Id),
            UserDef2ID = userToCreate.Udf.GetListValueForDatabaseOperation(UserUdfMapping.List2Id),
            UserDef3ID = userToCreate.Udf.GetListValueForDatabaseOperation(UserUdfMapping.List3Id),
            UserDef1 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(userToCreate.Udf.GetTextValueForDatabaseOperation(UserUdfMapping.Text1Id)),
            UserDef2 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(userToCreate.Udf.GetTextValueForDatabaseOperation(UserUdfMapping.Text2Id)),
            UserDef3 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(userToCreate.Udf.GetTextValueForDatabaseOperation(UserUdfMapping.Text3Id)),
            UserDefDate = userToCreate.Udf.GetDateValueForDatabaseOperation(UserUdfMapping.Date1Id)
        };

        // returnId true makes SqlKata append a SELECT of the new identity to the insert, which is
        // read here as the new user number.
        var insertQuery = Compile(query.AsInsert(newObject, true));

        return await _connection.QueryFirstOrDefaultAsync<int>(insertQuery.Sql, insertQuery.NamedBindings);
    }

    /// <summary>
    /// Returns null for a row with UserNumber 0, otherwise a decoded User. Unlike
    /// MapQueriedUserToUser it fills Udf and dashboard fields and applies feature state: Location
    /// is null when locations are disabled or LocationIid is null, DepartmentId is null when
    /// departments are disabled or the value is null or 0 (0 → null, 12 → 12), and a system user
    /// takes the system time zone and daylight-saving setting.
    /// </summary>
    static User ValidateAndDecode(UserWithOldUdfModel user, IEnumerable<UdfDefinition> activeUdfs, ApplicationFeatureState featureState)
    {
        if (user.UserNumber != 0)
        {
            var result = new User
            {
                UserNumber = user.UserNumber,
                Id = user.Id,
                IsAgent = user.IsAgent,
                FirstName = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Decode(user.FirstName),
                LastName = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Decode(user.LastName),
                DisplayName = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Decode(user.DisplayName),
                IsActive = user.IsActive,
                CanLogin = user.CanLogin,
                IsSysAdmin = user.IsSysAdmin,
                AuthenticationType = user.AuthenticationType,
                PhoneNumber = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(user.PhoneNumber),
                Email = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(user.Email),
                Sms = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(user.Sms),
                DashboardReload = user.DashboardReload,
                DashboardShowTimer = user.DashboardShowTimer,
                PrimaryOrganization = user.PrimaryOrganizationId == null ? null : new ReferencedEntity<int, int>
                {
                    Id = user.PrimaryOrganizationId.GetValueOrDefault(),
                    Iid = user.PrimaryOrganizationIid,
                    Name = LegacyEncoding.StringAsHtml.Decode(user.PrimaryOrganizationName)
                },
                Location = !featureState.IsLocationsEnabled || user.LocationIid == null
                                  ? null
                                  : new ReferencedEntity<string, int>
                                  {
                                      Id = LegacyEncoding.GreaterThanLessThanSymbols.Decode(user.LocationId),
                                      Iid = user.LocationIid,
                                      Name = LegacyEncoding.GreaterThanLessThanSymbols.Decode(user.LocationName)
                                  },
                DefaultAsset = user.DefaultAssetId == null ? null : new ReferencedEntity<int, int>
                {
                    Id = user.DefaultAssetId.GetValueOrDefault(),
                    Iid = user.DefaultAssetIid,
                    Name = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(user.DefaultAssetName)
                },
                DepartmentId = !featureState.IsDepartmentsEnabled || user.DepartmentId is null or 0 ? null : user.DepartmentId,
                TimeZone = user.IsSystemUser ? featureState.SystemTimeZone : user.TimeZone,
                ShouldHonorDaylightSavingsTime = user.IsSystemUser ? featureState.SystemShouldHonorDaylightSavingsTime : user.ShouldHonorDaylightSavingsTime,
                AddressOne = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(user.AddressOne),
                AddressTwo = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(user.AddressTwo),
                City = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(user.City),
                State = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(user.State),
                Zip = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(user.Zip),
                Country = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(user.Country),
                Udf = ConvertUdfStructureToPublicInterface(user, activeUdfs),
                LastLogin = user.LastLogin,
                LoginAttempts = user.LoginAttempts,
                AuthenticationSource = user.AuthenticationSource,
                AuthenticationUserId = user.AuthenticationUserId,
                CreatedBy = user.CreatedBy,
                CreatedByUserNumber = user.CreatedByUserNumber,
                CreatedDate = user.CreatedDate,
                ModifiedByUserNumber = user.ModifiedByUserNumber,
                ModifiedDate = user.ModifiedDate,
                HomePage = user.HomePage,
                IssueHubTab = user.IssueHubTab,
                RedirectAfterIssueSubmit = user.RedirectAsText.GetEnum(),
                Permissions = user.Permissions,
                IsSystemUser = user.IsSystemUser,
            };

            return result;
        }

        return null;
    }

    /// <summary>
    /// Builds the values in a fixed order: three text slots, the date slot, then three list slots.
    /// Each helper receives the active definitions and the slot id, and text slots also get the
    /// decoder that matches how they are stored.
    /// </summary>
    static IEnumerable<UserDefinedFieldValue> ConvertUdfStructureToPublicInterface(UserWithOldUdfModel user, IEnumerable<UdfDefinition> activeUdfs)
    {
        var udfValues = new List<UserDefinedFieldValue>();

        udfValues.AddTextUdfToListIfEnabled(user.TextOne, activeUdfs, UserUdfMapping.Text1Id, LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode);
        udfValues.AddTextUdfToListIfEnabled(user.TextTwo, activeUdfs, UserUdfMapping.Text2Id, LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode);
        udfValues.AddTextUdfToListIfEnabled(user.TextThree, activeUdfs, UserUdfMapping.Text3Id, LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode);
        udfValues.AddDateUdfToListIfEnabled(user.DateOne, activeUdfs, UserUdfMapping.Date1Id);
        udfValues.AddListUdfToListIfEnabled(user.ListOne, activeUdfs, UserUdfMapping.List1Id);
        udfValues.AddListUdfToListIfEnabled(user.ListTwo, activeUdfs, UserUdfMapping.List2Id);
        udfValues.AddListUdfToListIfEnabled(user.ListThree, activeUdfs, UserUdfMapping.List3Id);

        return udfValues;
    }

    /// <summary>
    /// Creates the base query for the record type, applies each modifier in list order to that same
    /// query object, then compiles it.
    /// </summary>
    async Task<IEnumerable<User>> GetUsers(IEnumerable<Action<Query>> userQueryModifiers, RecordType recordType = RecordType.User)
    {
        var query = UserQueryBuilder.GetBaseQuery(recordType);

        foreach (var modifier in userQueryModifiers)
        {
            modifier(query);
        }

        var compiledQuery = Compile(query);

        // The UDF definitions and feature state are loaded before the cache lookup, so they are
        // queried even when the cache already holds the result.
        var udfs = await GetUdfDefinitions();

        var applicationFeatureState = await _cachedParametersRepository.GetApplicationFeatureState();

        // The cache tag embeds the compiled SQL and its bindings, such as "Users_<sql>_@p0: 42",
        // so each distinct filter gets its own entry, while the shared "Users" and "Users_Get"
        // tags let writes clear all of them together.
        return await _cacheInteractor.GetOrSetByTag(
            generator: async () => (await _connection.QueryAsync<UserWithOldUdfModel>(compiledQuery.Sql, compiledQuery.NamedBindings))
                .Select(found => UserRepository.ValidateAndDecode(found, udfs, applicationFeatureState)),

            tags: new[]
            {
                $"Users_{compiledQuery.Sql}_{string.Join(", ", compiledQuery.NamedBindings.Select(nb => $"{nb.Key}: {nb.Value}"))}",
                "Users",
                "Users_Get"
            }
        );
    }

    /// <summary>
    /// Reads the Use… and Label… parameters for the seven fixed UDF slots in one query; 7 suffixes
    /// with 2 prefixes give 14 names, which Dapper expands into the IN list.
    /// </summary>
    async Task<IEnumerable<UdfDefinition>> GetBaseUdfs()
    {
        var baseUserUdfSettingNames = new List<UdfReferenceModel>
        {
            new UdfReferenceModel((UserUdfMapping.UdfId)UserUdfMapping.Text1Id, "UsersUDef1", UdfType.Text),
            new UdfReferenceModel((UserUdfMapping.UdfId)UserUdfMapping.Text2Id, "UsersUDef2", UdfType.Text),
            new UdfReferenceModel((UserUdfMapping.UdfId)UserUdfMapping.Text3Id, "UsersUDef3", UdfType.Text),
            new UdfReferenceModel((UserUdfMapping.UdfId)UserUdfMapping.Date1Id, "UsersUDefDate", UdfType.Date),
            new UdfReferenceModel((UserUdfMapping.UdfId)UserUdfMapping.List1Id, "UsersUDefDrop1", UdfType.List),
            new UdfReferenceModel((UserUdfMapping.UdfId)UserUdfMapping.List2Id, "UsersUDefDrop2", UdfType.List),
            new UdfReferenceModel((UserUdfMapping.UdfId)UserUdfMapping.List3Id, "UsersUDefDrop3", UdfType.List),
        };

        var settingNames = baseUserUdfSettingNames.Select(o => $"Use{o.Name}")
            .Union(baseUserUdfSettingNames.Select(o => $"Label{o.Name}"));

        var activeAndLabelParameters = await _connection.QueryAsync<Parameter>(
            @"SELECT Parameter AS Name, ParameterValue AS Value FROM Parameters WHERE Parameter IN @Ids",
            new
            {
                Ids = settingNames
            });

        // A slot is returned only when both its Use… and Label… parameters exist, because both
        // LINQ joins are inner joins, and when Use… is "True" or "1". Example: UseUsersUDef1 = "1"
        // and LabelUsersUDef1 = "Region" give a Text1 definition named "Region"; "0" or a missing
        // label drops it.
        var udfs = baseUserUdfSettingNames
            .Join(activeAndLabelParameters, l => $"Use{l.Name}", active => active.Name, (l, active) => new { l, active })
            .Join(activeAndLabelParameters, a => $"Label{a.l.Name}", label => label.Name, (a, label) => new { a, label })
            .Where(a => a.a.active.Value == "True" || a.a.active.Value == "1")
            .Select(a => new UdfDefinition
            {
                Id = (int)a.a.l.Id,
                DisplayName = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(a.label.Value),
                Type = a.a.l.Type,
            });

        return udfs;
    }

    async Task<IEnumerable<UdfDefinition>> AttachUdfListOptions(IEnumerable<UdfDefinition> baseResult)
    {
        // One query fetches the options of all three list slots: the List1 query is unioned with
        // List2, and that result with List3.
        var query = new SqlServerCompiler().Compile(
            UdfHardCodedListQueryBuilder.AddUdfListUnion(
                UdfHardCodedListQueryBuilder.AddUdfListUnion(
                    UdfHardCodedListQueryBuilder.GenerateUdfListQuery("Users", UserUdfMapping.List1Id, 5), "Users", UserUdfMapping.List2Id, 5),
            "Users", UserUdfMapping.List3Id, 5));

        var options = (await _connection.QueryAsync<ListUdfOptionMappingModel>(query.Sql, query.NamedBindings));

        // Every base definition is passed through AttachOptionsToUdfDefinitions with the full
        // option set, which picks out its own options.
        return baseResult.Select(b => UserRepository.AttachOptionsToUdfDefinitions(b, options));
    }

    /// <summary>
    /// Non-list definitions are returned unchanged. A list definition is rebuilt as a
    /// ListUdfDefinition holding only the options whose Udf equals its Id, decoded and ordered by
    /// DisplayOrder.
    /// </summary>
    static UdfDefinition AttachOptionsToUdfDefinitions(UdfDefinition udf, IEnumerable<ListUdfOptionMappingModel> options)
    {
        if (udf.Type != UdfType.List)
        {
            return udf;
        }

        return new ListUdfDefinition
        {
            DisplayName = udf.DisplayName,
            Type = udf.Type,
            Id = udf.Id,
            Options = options
            .Where(o => o.Udf == udf.Id)
            .Select(o => new ListUdfOption
            {
                DisplayOrder = o.DisplayOrder,
                Id = o.Id,
                Value = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(o.Value)
            })
            .OrderBy(o => o.DisplayOrder)
        };
    }

    #endregion

    /// <summary>
    /// Rows with Iid 0 map to null; other rows are copied field by field into a plain
    /// AgentForCompliance, leaving out the paging total.
    /// </summary>
    private static AgentForCompliance DecodeAndValidateAgentForCompliance(PagedAgentForCompliance agentFoundByPagedQuery)
    {
        if (agentFoundByPagedQuery.Iid == 0)
        {
            return null;
        }

        return new AgentForCompliance
        {
            Iid = agentFoundByPagedQuery.Iid,
            DisplayName = agentFoundByPagedQuery.DisplayName,
            Email = agentFoundByPagedQuery.Email,
            IsSysAdmin = agentFoundByPagedQuery.IsSysAdmin,
            PrimaryOrganizationName = agentFoundByPagedQuery.PrimaryOrganizationName,
            LastLoginDate = agentFoundByPagedQuery.LastLoginDate,
        };
    }

    #region Interface required functions
    /// <summary>
    /// Counts non-system rows of type 'User' with this UserID; cached under a per-id tag and
    /// cleared with the shared "Users" tags.
    /// </summary>
    public async Task<bool> DoesExist(string id)
    {
        var query = Compile(new Query("Users")
            .AsCount()
            .Where("RecordType", "User")
            .WhereNull("SystemUser")
            .Where("UserID", id)
        );

        return await _cacheInteractor.GetOrSetByTag(
            generator: async () => await _connection.ExecuteScalarAsync<int>(query.Sql, query.NamedBindings) > 0,
            tags: new[] { "Users", "Users_Get", $"Users_Exist_id_{id}" });
    }

    /// <summary>
    /// Adds Inactive = false to the same count and caches it under its own per-id tag.
    /// </summary>
    public async Task<bool> DoesExistInActiveState(string id)
    {
        var query = Compile(new Query("Users")
            .AsCount()
            .Where("RecordType", "User")
            .WhereNull("SystemUser")
            .Where("UserID", id)
            .Where("Inactive", false)
        );

        return await _cacheInteractor.GetOrSetByTag(
            generator: async () => await _connection.ExecuteScalarAsync<int>(query.Sql, query.NamedBindings) > 0,
            tags: new[] { "Users", "Users_Get", $"Users_DoesExistInActiveState_id_{id}" });
    }

    /// <summary>
    /// Calls sp_EnsureValidMenuOptions, mapping initiatingUser to the procedure's initiatingUserId
    /// parameter.
    /// </summary>
    public Task EnsureUserHasValidMenuOptions(string userId, string initiatingUser)
    {
        return _connection.ExecuteAsync(
            "[dbo].[sp_EnsureValidMenuOptions]",
            new
            {
                initiatingUserId = initiatingUser,
                userId
            },
            commandType: CommandType.StoredProcedure);
    }

    /// <summary>
    /// Appends a login-history row stamped with local time; returnId is false because no id is
    /// needed.
    /// </summary>
    public async Task UpdateLoginHistoryForUser(string userId, bool wasLoginSuccessful)
    {
        var query = Compile(
            new Query("UsersLoginHistory").AsInsert(new
            {
                UserId = userId,
                DateOfOccurance = DateTime.Now,
                SuccessfulLogin = wasLoginSuccessful
            }, false)
        );

        // Clears "Users_Get" and a per-user tag, not the broader "Users" tag.
        _cacheInteractor.RemoveByTag("Users_Get", $"Users_id_{userId}");

        await _connection.ExecuteAsync(query.Sql, query.NamedBindings);
    }

    /// <summary>
    /// Calls spUpdateAllLoginHistoryForUser for the user.
    /// </summary>
    public async Task ArchiveLoginHistoryAndSetLastLoginDateForUser(string userId)
    {
        await _connection.ExecuteAsync(
            "[dbo].[spUpdateAllLoginHistoryForUser]",
            new
            {
                userId
            },
            commandType: CommandType.StoredProcedure);
    }

    /// <summary>
    /// Runs spRetrieveUserPropertiesForSessionStorage and returns its first row or null;
    /// GetUserPropertiesForSessionStorageAsync calls the same procedure.
    /// </summary>
    public async Task<LoginUserRecord> RetrieveUserPropertiesForUserIdAsync(string userId)
    {
        return await _connection.QueryFirstOrDefaultAsync<LoginUserRecord>(
            "[dbo].[spRetrieveUserPropertiesForSessionStorage]",
            new
            {
                userId
            },
            commandType: CommandType.StoredProcedure);
    }

    /// <summary>
    /// Returns null when the user has no UserSettings row or the stored value is NULL.
    /// </summary>
    public async Task<string> GetDismissedVersionNotification(int userNbr)
    {
        var query = new Query("UserSettings as US")
                        .Select("US.DismissedVersionNotification")
                        .Where("US.UserNbr", userNbr);

        var compiled = Compile(query);

        // Runs as a buffered command with no cancellation.
        return await _connection.ExecuteScalarAsync<string>(new CommandDefinition(compiled.Sql, compiled.NamedBindings, cancellationToken: CancellationToken.None, flags: CommandFlags.Buffered));
    }

    /// <summary>
    /// Same count-then-update-or-insert pattern as SetMfaStatus, applied to
    /// DismissedVersionNotification.
    /// </summary>
    public async Task SetDismissedVersionNotification(int userNbr, string dismissedVersion, string initiatingUserId)
    {
        var hasUserSettingRecordQuery = Compile(
            new Query("UserSettings")
                .AsCount()
                .Where("UserNbr", userNbr));

        if (await _connection.ExecuteScalarAsync<int>(hasUserSettingRecordQuery.Sql, hasUserSettingRecordQuery.NamedBindings) > 0)
        {
            var updateQuery = Compile(
                new Query("UserSettings")
                .AsUpdate(new
                {
                    DismissedVersionNotification = dismissedVersion,
                    ModifiedBy = initiatingUserId,
                    ModifiedDate = DateTime.Now,
                })
                .Where("UserNbr", userNbr));

            await _connection.ExecuteAsync(updateQuery.Sql, updateQuery.NamedBindings);
        }
        else
        {
            var insertQuery = Compile(
                new Query("UserSettings")
                .AsInsert(new
                {
                    DismissedVersionNotification = dismissedVersion,
                    UserNbr = userNbr,
                    ModifiedBy = initiatingUserId,
                    ModifiedDate = DateTime.Now,
                }));

            await _connection.ExecuteAsync(insertQuery.Sql, insertQuery.NamedBindings);
        }
    }

    public async Task<LoginUserRecord> GetUserPropertiesForSessionStorageAsync(string userId)
    {
        return await _connection.QueryFirstOrDefaultAsync<LoginUserRecord>(
            "[dbo].[spRetrieveUserPropertiesForSessionStorage]",
            new
            {
                userId
            },
            commandType: CommandType.StoredProcedure);
    }

    /// <summary>
    /// Rows with a NULL fieldName are skipped; a NULL active becomes 0 and is cast to bit, so the
    /// flag is never null.
    /// </summary>
    public async Task<IEnumerable<MobileSessionProperty>> GetMobileCustomScreenSettingsAsync()
    {
        var result = await _connection.QueryAsync<MobileSessionProperty>(@"SELECT CAST(COALESCE([active], 0) AS bit) AS [active], [fieldName] 
                FROM [dbo].[mobile_CustomScreens] 
                WHERE ([fieldName] IS NOT NULL)", null);

        return result;
    }

    /// <summary>
    /// Returns at most one row from the cross join, with TableName falling back to 'Special Table'
    /// when NULL; an empty table on either side gives no row.
    /// </summary>
    public async Task<IEnumerable<SpecialFunctionLabels>> GetSpecialFunctionLabelsAsync()
    {
        var result = await _connection.QueryAsync<SpecialFunctionLabels>(
            @"SELECT TOP 1 
                COALESCE(SFS.[TableName], 'Special Table') AS [TableName],
                SFL.[Field1Label],
                SFL.[Field2Label],
                SFL.[Field3Label],
                SFL.[Field4Label],
                SFL.[Field5Label],
                SFL.[Field6Label]
            FROM 
                [dbo].[SpecFuncSettings] AS SFS
                CROSS JOIN [dbo].[SpecialFunction1Labels] AS SFL", null);

        return result;
    }

    public async Task SendLockoutEmailAsync(string userId, string reason)
    {
        await _connection.ExecuteAsync(
            "[dbo].[sp_EmailSendLockout]",
            new
            {
                UserIdBadLogin = reason,
                UserIdLocked = userId
            },
            commandType: CommandType.StoredProcedure);
    }

    /// <summary>
    /// Clears the user tags, then passes the user set and its template mappings as DataTables,
    /// which Dapper sends as table-valued parameters, to spMergeUsersInBatch.
    /// </summary>
    public async Task MergeUsersInBatch(Obverel.Domain.Models.User.UserSpecificationSet userSpecificationSet, string authenticationProviderType)
    {
        _cacheInteractor.RemoveByTag("Users", "Users_Get");

        await _connection.ExecuteAsync(
            "spMergeUsersInBatch",
            new
            {
                User = userSpecificationSet.ToDataTable(),
                MappingTemplates = userSpecificationSet.ToTemplateMappingDataTable(),
                AuthenticationProviderType = authenticationProviderType,
            },
            commandType: CommandType.StoredProcedure);
    }

    /// <summary>
    /// Checks that the connection's login can insert, read, run a procedure, update and delete on
    /// Parameters, and always undoes the test. With no open transaction it starts one; inside an
    /// existing one it sets a savepoint with a unique name. The result is 'Success' or the caught
    /// error message.
    /// </summary>
    public async Task<string> TestObverelUserPermissions()
    {
        // After the TRY/CATCH, XACT_STATE decides the undo: -1, a doomed transaction that
        // XACT_ABORT ON produces on error, rolls back everything; 1 with no outer transaction
        // rolls back the transaction started here; 1 inside an outer transaction rolls back only
        // to the savepoint, so the caller's earlier work stays.
        var result = await _connection.ExecuteScalarAsync<string>(
            @"
SET NOCOUNT ON;
SET XACT_ABORT ON;
DECLARE @initialTransactionCount int = @@TRANCOUNT;
DECLARE @savePointName varchar(32) = REPLACE(NEWID(), '-','');

BEGIN TRY;
    IF @initialTransactionCount = 0 BEGIN BEGIN TRANSACTION END;
    ELSE BEGIN SAVE TRANSACTION @savePointName END;

    INSERT INTO dbo.Parameters (Parameter, ParameterValue) VALUES ('TestParameter', 'TestValueInsert');
    DECLARE @testParameterValue varchar(1000) = (SELECT ParameterValue FROM dbo.Parameters WHERE Parameter = 'TestParameter');
    EXEC dbo.sp_Parameters_Upd @Parameter = 'TestParameter', @ParameterValue = 'TestValueExec';
    UPDATE Parameters SET ParameterValue = 'TestValueUpdate' WHERE Parameter = 'TestParameter';
    DELETE FROM dbo.Parameters WHERE Parameter = 'TestParameter';

    SELECT 'Success' AS Result;
END TRY
BEGIN CATCH;
    SELECT error_message() AS Result;
END CATCH;

DECLARE @inTransactionButInErrorStateSoMustBeRolledBack int = -1;
DECLARE @inTransactionAndCanBeCommitted int = 1;
DECLARE @transactionState int = XACT_STATE();
IF @transactionState = @inTransactionButInErrorStateSoMustBeRolledBack
    OR (@transactionState = @inTransactionAndCanBeCommitted
        AND @initialTransactionCount = 0)
BEGIN;
    ROLLBACK TRANSACTION;
END;
ELSE IF @transactionState = @inTransactionAndCanBeCommitted
        AND @initialTransactionCount > 0
BEGIN;
    ROLLBACK TRANSACTION @savePointName;
END;");

        return result;
    }

    /// <summary>
    /// Changes AuthenticationTypeId from 2 to 3 on 'User' rows whose AuthenticationSource equals
    /// the domain, stamping the modifier and server time; the user tags are cleared first.
    /// </summary>
    public async Task MigrateUsersFromActiveDirectory(string domain, string initiatingUserId)
    {
        _cacheInteractor.RemoveByTag("Users", "Users_Get");

        await _connection.ExecuteAsync(
            @"UPDATE Users
                SET AuthenticationTypeId = 3,
                    ModifiedBy = @initiatingUserId,
                    ModifiedDate = GETDATE()
                WHERE AuthenticationTypeId = 2
                    AND AuthenticationSource = @domain
                    AND RecordType = 'User'",
            new
            {
                domain,
                initiatingUserId
            });
    }

    /// <summary>
    /// Pages through active, non-system agent users, excluding one fixed UserID, with a left join
    /// for the primary organization name.
    /// </summary>
    public async Task<Paged<AgentForCompliance>> GetAgentsForLicenseCompliance(AgentForComplianceFilter filter)
    {
        var agentFilterWithDefaults = new AgentForComplianceFilter
        {
            Iid = filter.Iid,
            DisplayName = filter.DisplayName,
            Email = filter.Email,
            IsSysAdmin = filter.IsSysAdmin,
            LastLoginDate = filter.LastLoginDate,
            PrimaryOrganizationName = filter.PrimaryOrganizationName,
            PageSize = filter.PageSize,
            PageNumber = filter.PageNumber,
            Sort = filter.Sort,
            Sorts = filter.Sorts,
        };
        // When sorting by LastLoginDate, an Id sort in the same direction is appended, so two
        // agents with the same date page in Id order.
        if (agentFilterWithDefaults.Sort?.Field == AgentForComplianceSortOptions.LastLoginDate)
        {
            agentFilterWithDefaults.Sorts = new[] { agentFilterWithDefaults.Sort, new Sort<AgentForComplianceSortOptions>(AgentForComplianceSortOptions.Id, agentFilterWithDefaults.Sort.Direction) };
        }

        // Column filters read the original filter, while paging reads the copy with the extra
        // sort.
        var query = new Query("Users AS U")
            .Select(
                "U.UserNbr AS Iid",
                "U.UserID AS Id",
                "U.DisplayName",
                "U.IsSysAdmin",
                "U.EMail AS Email",
                "O.OrganizationName AS PrimaryOrganizationName",
                "U.LastLoginDate")
            .LeftJoin("Organizations AS O", "U.PrimaryOrganizationID", "O.OrganizationID")
            .Where("U.RecordType", "User")
            .Where("U.UserTypeId", UserType.Agent)
            .Where("U.Inactive", false)
            .WhereNot("U.UserID", "Obverel~Support")
            .WhereNull("U.SystemUser")
            .DefaultIntFilter(filter.Iid, "U.UserNbr")
            .DefaultStringFilter(filter.DisplayName, "U.DisplayName")
            .DefaultStringFilter(filter.Email, "U.EMail")
            .DefaultStringFilter(filter.PrimaryOrganizationName, "O.OrganizationName")
            .DefaultDateFilter(filter.LastLoginDate, "U.LastLoginDate")
            .DefaultBooleanFilter(filter.IsSysAdmin, "U.IsSysAdmin")
            .AddPaging(agentFilterWithDefaults);

        var compiledQuery = Compile(query);

        // Each row passes through DecodeAndValidateAgentForCompliance, which maps rows with Iid 0
        // to null.
        var agentsFoundByPagedQuery = await _connection.QueryPagedResourceAsync<PagedAgentForCompliance, AgentForCompliance>(compiledQuery, UserRepository.DecodeAndValidateAgentForCompliance);

        return new Paged<AgentForCompliance>(agentsFoundByPagedQuery.TotalItems, agentsFoundByPagedQuery.Items);
    }

    private class Parameter
    {
        /// <summary>
        /// Public fields filled by Dapper from the Name and Value aliases in GetBaseUdfs.
        /// </summary>
        public string Name;
        public string Value;
    }

    private class PagedAgentForCompliance : Obverel.Domain.Models.Licensing.AgentForCompliance, IPagedSql
    {
        public int TotalItems { get; set; }
    }

    /// <summary>
    /// Marks every listed user number inactive, whatever its record type, stamping the modifier and
    /// local time.
    /// </summary>
    public async Task InactivateAgentsForCompliance(IEnumerable<int> userNumbers, string initiatingUserId)
    {
        var query = new Query("Users")
                        .WhereIn("UserNbr", userNumbers);

        var compiledQuery = query.AsUpdate(new
        {
            Inactive = true,
            ModifiedBy = initiatingUserId,
            ModifiedDate = DateTime.Now
        });

        var (sql, namedBindings) = Compile(compiledQuery);

        // The user tags are cleared before the single UPDATE runs.
        _cacheInteractor.RemoveByTag("Users", "Users_Get");

        await _connection.ExecuteAsync(sql, namedBindings);
    }

    /// <summary>
    /// Runs the display-name SQL above, which rewrites DisplayName on all 'User' rows in one
    /// statement.
    /// </summary>
    public async Task UpdateAllUserDisplayNames(string initiatingUserId)
    {
        await _connection.ExecuteAsync(_updateAllUserDisplayNamesSql, new { InitiatingUserId = initiatingUserId });
    }

    #endregion
}
