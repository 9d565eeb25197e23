/*
 * Bulk-imports users, groups, primary-organization memberships and permissions by serializing each
 * batch with System.Text.Json into one JSON array string. That string is then shredded server-side
 * by OPENJSON inside a single INSERT ... SELECT per call, so a whole batch costs one round trip.
 * Every import runs on the connection inherited from DapperRepository and stamps the initiating
 * user id into the audit column (CreatedBy or ModifiedBy). Memberships and permissions point at
 * users only through the UserID string. Before a user batch is serialized, its UdfDate1 values are
 * rewritten in place.
 */
using Dapper;
using Obverel.Domain.DataAccess.Repository.Import;
using Obverel.Domain.DataAccess.Repository.Users.Import.Interfaces;
using Obverel.Domain.Models.Group.Import;
using Obverel.Domain.Models.User.Import;
using Microsoft.Extensions.Logging;
using System.Data;
using System.Text.Json;

namespace Obverel.Domain.DataAccess.Repository.Users.Import;

public class UserImportRepository : DapperRepository, IUserImportRepository
{
	/// <summary>
	/// JSON property names are matched case-sensitively against the C# property names that
	/// JsonSerializer emits by default, so a renamed model property silently arrives as NULL.
	/// Several columns are remapped on the way in: Sms goes to Pager, UdfText1-3 to UserDef1-3,
	/// UdfDate1 to UserDefDate, and UdfList1-3 to UserDef1ID-UserDef3ID. IsActive and CanLogin are
	/// inverted into Inactive and CannotLogin. For example, IsActive 1 gives Inactive 0, while
	/// IsActive 0 or a missing IsActive (NULL fails "= 0") gives Inactive 1. RecordType is fixed to
	/// 'User' and HomePageID to 1.
	/// </summary>
	private const string _usersTableInsert = @"INSERT INTO Users 
            (
                UserID, 
                FirstName, 
                LastName, 
                AuthenticationTypeId,
                AuthenticationSource,
                AuthenticationUserId,
                Address1, 
                Address2, 
                City, 
                State, 
                Zip, 
                Country, 
                EMail, 
                Pager, 
                Phone, 
                DepartmentID, 
                PrimaryOrganizationID, 
                LocationID,
                TimeZoneDlt,
                TimeZoneID,
                UserDef1,
                UserDef2,
                UserDef3,
                UserDefDate,
                UserDef1ID,
                UserDef2ID,
                UserDef3ID,
                CreatedBy,
                RecordType,
                HomePageID,
                Inactive,
                CannotLogin
            )
            SELECT
                UserID,
                FirstName,
                LastName,
                AuthenticationTypeId,
                AuthenticationSource,
                AuthenticationUserId,
                Address1,
                Address2,
                City,
                State,
                Zip,
                Country,
                Email,
                Sms,
                Phone,
                DepartmentID,
                PrimaryOrganizationID,
                LocationID,
                TimeZoneDlt,
                TimeZoneID,
                UdfText1,
                UdfText2,
                UdfText3,
                UdfDate1,
                UdfList1,
                UdfList2,
                UdfList3,
                @createdBy,
                'User',
                1,
                CASE WHEN IsActive = 0 THEN 1 ELSE 0 END,
                CASE WHEN CanLogin = 0 THEN 1 ELSE 0 END
            FROM OPENJSON(@json)
            WITH (
                UserID VARCHAR(50) '$.UserID',
                FirstName VARCHAR(50) '$.FirstName',
                LastName VARCHAR(50) '$.LastName',
                AuthenticationTypeId INT '$.AuthenticationTypeId',
                AuthenticationSource VARCHAR(500) '$.AuthenticationSource',
                AuthenticationUserId VARCHAR(500) '$.AuthenticationUserId',
                Address1 VARCHAR(50) '$.Address1',
                Address2 VARCHAR(50) '$.Address2',
                City VARCHAR(50) '$.City',
                State VARCHAR(50) '$.State',
                Zip VARCHAR(20) '$.Zip',
                Country VARCHAR(20) '$.Country',
                Email VARCHAR(100) '$.Email',
                Sms VARCHAR(100) '$.Sms',
                Phone VARCHAR(100) '$.Phone',
                DepartmentID INT '$.DepartmentID',
                PrimaryOrganizationID INT '$.PrimaryOrganizationID',
                LocationID VARCHAR(25) '$.LocationID',
                IsActive BIT '$.IsActive',
                CanLogin BIT '$.CanLogin',
                TimeZoneDlt BIT '$.TimeZoneDlt',
                TimeZoneID INT '$.TimeZoneID',
                UdfText1 VARCHAR(50) '$.UdfText1',
                UdfText2 VARCHAR(50) '$.UdfText2',
                UdfText3 VARCHAR(50) '$.UdfText3',
                UdfDate1 DATETIME '$.UdfDate1',
                UdfList1 INT '$.UdfList1',
                UdfList2 INT '$.UdfList2',
                UdfList3 INT '$.UdfList3'
            );";

	private const string _groupsAndRoundRobinInsertWithTempTable = @"DECLARE @RoundRobinGroups TABLE (UserNbr INT, UserId VARCHAR(50));

            INSERT INTO Users 
                (
                    UserId, 
                    PrimaryOrganizationId, 
                    DisplayName,
                    Phone, 
                    EMail, 
                    Pager, 
                    DepartmentId,
                    RecordType, 
                    CreatedBy, 
                    IsSysAdmin, 
                    CannotLogin, 
                    TimeZoneDlt, 
                    HomePageID, 
                    TimeZoneID,
                    UserTypeID, 
                    Inactive
                )
                OUTPUT INSERTED.UserNbr, INSERTED.UserId INTO @RoundRobinGroups
                SELECT 
                    [json].Id, 
                    [json].PrimaryOrganizationId, 
                    [json].DisplayName, 
                    [json].Phone, 
                    [json].Email, 
                    [json].Sms, 
                    [json].DepartmentId,
                    'Group',
                    @createdBy,
                    0, -- IsSysAdmin
                    1, -- CannotLogin
                    1, -- TimeZoneDlt
                    1, -- HomePageID
                    1, -- TimeZoneID
                    CASE WHEN [json].IsAgentOnly = 1 THEN 1 ELSE 2 END, 
                    CASE WHEN [json].IsActive = 1 THEN 0 ELSE 1 END     
                FROM OPENJSON(@json)
                WITH (
                    PrimaryOrganizationId INT          '$.PrimaryOrganizationId',
                    DepartmentId          INT          '$.DepartmentId',
                    IsActive              BIT          '$.IsActive',
                    IsAgentOnly           BIT          '$.IsAgentOnly',
                    IsRoundRobin          BIT          '$.IsRoundRobin',
                    Id                    VARCHAR(50)  '$.Id',
                    DisplayName           VARCHAR(50)  '$.DisplayName',
                    Phone                 VARCHAR(100) '$.Phone',
                    Email                 VARCHAR(100) '$.Email',
                    Sms                   VARCHAR(100) '$.Sms'
                ) AS [json];

            -- Insert round robin records for groups that need them
            INSERT INTO RoundRobin (GroupNbr, ModifiedBy, ModifiedDate)
            SELECT 
                rg.UserNbr,
                @createdBy,
                GETDATE()
            FROM @RoundRobinGroups rg
            INNER JOIN OPENJSON(@json) WITH (
                Id                    VARCHAR(50)  '$.Id',
                IsRoundRobin          BIT          '$.IsRoundRobin'
            ) AS j ON rg.UserId = j.Id
            WHERE j.IsRoundRobin = 1;";

	/// <summary>
	/// The JSON field AllowIssueEditing fills the AllowIssueEditingWithEditPermissions column. The
	/// initiating user goes into ModifiedBy, because this table receives no CreatedBy value.
	/// </summary>
	private const string _membershipTableInsert = @"INSERT INTO OrganizationsMembers 
            (
                UserId, 
                OrganizationId, 
                AllowIssueEditingWithEditPermissions, 
                CanViewUsers,
                ModifiedBy
            )
            SELECT 
                UserID, 
                OrganizationID, 
                AllowIssueEditing,
                CanViewUsers,
                @modifiedBy
            FROM OPENJSON(@json)
            WITH (
                UserID VARCHAR(50) '$.UserID',
                OrganizationID INT '$.OrganizationID',
                AllowIssueEditing BIT '$.AllowIssueEditing',
                CanViewUsers BIT '$.CanViewUsers'
            );";

	/// <summary>
	/// Permissions is read as BIGINT, so the model value must fit a signed 64-bit integer. Each
	/// JSON element produces one UserPermissions row keyed by the UserID string.
	/// </summary>
	private const string _permissionsTableInsert = @"INSERT INTO UserPermissions 
            (
                UserID, 
                Permissions,
                ModifiedBy
            )
            SELECT 
                UserID, 
                Permissions, 
                @modifiedBy
            FROM OPENJSON(@json)
            WITH (
                UserID VARCHAR(50) '$.UserID',
                Permissions BIGINT '$.Permissions'
            );";

	public UserImportRepository(IDbConnection connection, ILogger<UserImportRepository> logger)
		: base(connection, logger)
	{
	}

	public async Task ImportUsers(IEnumerable<UserForImport> usersToImport, string initiatingUserId)
	{
		// The input is materialized once so that normalization and serialization work on the same
		// object instances; a lazy sequence enumerated twice could yield fresh objects without the
		// normalized dates. An empty input serializes to "[]", and OPENJSON then yields no rows,
		// so nothing is inserted.
		var list = usersToImport.ToList();
		// This must run before serialization, because the JSON snapshot taken next is what reaches
		// the DATETIME column in OPENJSON.
		NormalizeDateFields(list);
		await _connection.ExecuteAsync(_usersTableInsert, new
		{
			json = JsonSerializer.Serialize(list),
			createdBy = initiatingUserId
		});
	}

	/// <summary>
	/// Overwrites UdfDate1 on each user with ImportDateHelper's result. Because the list holds the
	/// caller's objects, the caller sees the rewritten values too.
	/// </summary>
	private static void NormalizeDateFields(List<UserForImport> users)
	{
		foreach (var user in users)
		{
			user.UdfDate1 = ImportDateHelper.NormalizeDateString(user.UdfDate1);
		}
	}

	public async Task ImportGroups(IEnumerable<GroupForImport> groupsToImport, string initiatingUserId)
	{
		// Both INSERT statements and the table-variable declaration are sent as one batch.
		// @RoundRobinGroups therefore exists only for this single ExecuteAsync call.
		await _connection.ExecuteAsync(_groupsAndRoundRobinInsertWithTempTable, new
		{
			json = JsonSerializer.Serialize(groupsToImport),
			createdBy = initiatingUserId
		});
	}

	public async Task ImportMemberships(IEnumerable<PrimaryOrganizationMembership> membershipsToImport, string initiatingUserId)
	{
		// Serializes the memberships as-is; no normalization is applied here.
		await _connection.ExecuteAsync(_membershipTableInsert, new
		{
			json = JsonSerializer.Serialize(membershipsToImport),
			modifiedBy = initiatingUserId
		});
	}

	public async Task ImportPermissions(IEnumerable<UserPermissions> permissionsToImport, string initiatingUserId)
	{
		// Serializes the permissions as-is, with the initiating user recorded as ModifiedBy.
		await _connection.ExecuteAsync(_permissionsTableInsert, new
		{
			json = JsonSerializer.Serialize(permissionsToImport),
			modifiedBy = initiatingUserId
		});
	}

	public async Task<bool> IsUserIdUnique(string userId)
	{
		// The result is true only when COUNT(*) is 0, meaning no existing Users row carries this
		// UserID. Group rows live in the same table, so they also count as taken ids.
		return await _connection.ExecuteScalarAsync<int>($"SELECT COUNT(*) FROM Users WHERE UserID = @UserID", new { UserID = userId }) == 0;
	}
}
