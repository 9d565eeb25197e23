/*
 * Creates and reads rows in the Users table and its related permission, group and organization
 * tables through Dapper on the connection held by the DapperRepository base class. Reads either
 * send fixed SQL constants or build SqlKata queries, which are turned into SQL text and named
 * bindings by the base class Compile before Dapper runs them. The two create methods run several
 * writes in a fixed order inside one PerformActionOnOpenConnection callback: first they look up
 * the system user, then insert the Users row, then add permissions and memberships. The system
 * user's id is recorded as creator or modifier on each of those rows. Email addresses are matched
 * in both raw and LegacyEncoding form, and decoded before they are returned.
 */
using Dapper;
using Obverel.Domain.DataAccess.Models.Legacy.Users;
using Obverel.Domain.DataAccess.Repository.Legacy.Email.Interfaces;
using Obverel.Domain.Encoding;
using static Obverel.Domain.Licensing.Common.Infrastructure.LicensingPermissions;
using Obverel.Domain.Models.User;
using Microsoft.Extensions.Logging;
using SqlKata;

namespace Obverel.Domain.DataAccess.Repository.Legacy.Email
{
    /// <summary>
    /// Implements IUserRepository on top of DapperRepository, which supplies the _connection field,
    /// Compile and PerformActionOnOpenConnection used below.
    /// </summary>
    public class DapperUserRepository
        : DapperRepository
        , IUserRepository
    {
        #region SQL

        private const string _sqlToInsertNewUserFromTemplate = @"
            INSERT INTO Users
            (
                UserID,
                FirstName,
                LastName,
                DisplayName,
                EMail,
                Phone,
                Address1,
                Address2,
                City,
                [State],
                Zip,
                Country,
                LocationID,
                DepartmentID,
                PrimaryOrganizationId,
                CreatedBy,
                CreatedDate,
                CannotLogin,
                RecordType,
                HomePageID,
                UserTypeID,
                TimeZoneID,
                TimeZoneDlt
            )
            SELECT 
                @userId,
                @firstName,
                @lastName,
                @displayName,
                @email,
                Phone,
                Address1,
                Address2,
                City,
                [State],
                Zip,
                Country,
                LocationID,
                DepartmentID,
                CASE
                    WHEN ISNULL(@primaryOrganizationId, 0) = 0 THEN PrimaryOrganizationId
                    ELSE @primaryOrganizationId
                END, 
                @initiatingUserId,
                GETDATE(), 
                COALESCE(CannotLogin, 1),
                'User',
                HomePageID,
                UserTypeID,
                TimeZoneID,
                TimeZoneDlt
                FROM Users
            WHERE UserID = @templateId
            ";


        /// <summary>
        /// Inserts a user without a template, filling only the listed columns and setting
        /// RecordType to 'User' and HomePageID to the literal 1.
        /// </summary>
        private const string _sqlToInsertNewUserFromDefaults = @"
            INSERT INTO Users
            (
                UserID,
                FirstName,
                LastName,
                DisplayName,
                EMail,
                LocationID,
                PrimaryOrganizationId,
                CreatedBy,
                CreatedDate,
                RecordType,
                HomePageID,
                UserTypeID,
                TimeZoneID,
                TimeZoneDlt
            )
            VALUES
            (
                @userId,
                @firstName,
                @lastName,
                @displayName,
                @email,
                @locationId,
                @primaryOrganizationId,
                @initiatingUserId,
                GETDATE(), 
                'User',
                1,
                @userTypeId,
                @timeZoneId,
                @timeZoneDlt
            )
            ";

        /// <summary>
        /// Copies the template's Permissions value to the new user. No row is added when the
        /// template has no UserPermissions row.
        /// </summary>
        private const string _sqlToSetAttributesForNewUserCreatedFromTemplate = @"
            INSERT INTO UserPermissions (UserID, Permissions, ModifiedBy)
                SELECT @userId, Permissions, @initiatingUserId AS ModifiedBy FROM UserPermissions WHERE userid = @templateId
            ";

        /// <summary>
        /// Starts a user created from defaults with a Permissions value of 0.
        /// </summary>
        private const string _sqlToSetAttributesForNewUserCreatedFromDefaults =
            @"INSERT INTO UserPermissions (UserID, Permissions, ModifiedBy) VALUES (@userId, 0, @initiatingUserId)";

        /// <summary>
        /// Passes its arguments by position, so their order must match the stored procedure's
        /// parameter order.
        /// </summary>
        private const string _sqlToSetGroupMembershipsForNewUserCreatedFromTemplate = @"
            EXEC sp_GroupMemberships_Copy @userId, @templateId, @initiatingUserId
            ";

        /// <summary>
        /// The database function returns the grant result, which Dapper maps to bool; the
        /// permission is matched by the enum member's name.
        /// </summary>
        private const string _sqlToCheckExistenceOfPermissionForUser = @"
            SELECT dbo.fnIsPermissionGrantedForUserId(@userId, @permissionName)
            ";

        /// <summary>
        /// Always returns exactly one row holding 1 or 0, so the scalar read never sees an empty
        /// result.
        /// </summary>
        private const string _sqlToCheckIfUserExistsById = @"
            SELECT
                CASE
                    WHEN EXISTS(SELECT u.UserID
                                    FROM Users u
                                    WHERE u.UserID = @UserID
                               ) THEN 1
                    ELSE 0
                END AS UserExists
            ";

        private const string _sqlToGetRecordType = @"
            SELECT UserID, Email
            FROM Users
            WHERE ((UserID = @userId AND ISNULL(Email,'')<>'')
                OR (ISNULL(Email,'')<>''AND UserID IN (SELECT UserID FROM GroupsMembers WHERE GroupID = @userId)))";

        /// <summary>
        /// COUNT(1) always yields a number; ExecuteScalarAsync&lt;bool&gt; turns 0 into false and
        /// any nonzero count into true.
        /// </summary>
        private const string _sqlToDetermineIfUserIdIsGroup = @"SELECT COUNT(1) FROM Users WHERE UserID = @userId AND RecordType = 'Group'";

        /// <summary>
        /// Same count-to-bool pattern as the group check, but it only matches rows whose RecordType
        /// is 'Template'.
        /// </summary>
        private const string _sqlToDetermineIfUserIdIsTemplate = @"SELECT COUNT(1) FROM Users WHERE UserID = @templateId AND RecordType = 'Template'";

        private const string _sqlToGetGroupMembers = @"SELECT UserId FROM GroupsMembers WHERE GroupsMembers.GroupID = @groupId";

        /// <summary>
        /// Positional arguments again, so the order userId, organization id, initiating user must
        /// be kept.
        /// </summary>
        private const string _sqlToSetOrganizationMembershipForNewlyCreatedUser = @"
            EXECUTE spReplaceSingleOrganizationMembershipOrAddToMultipleMembershipsForOneMembership @userId, @primaryOrganizationId, @initiatingUserId
        ";
        #endregion

        /// <summary>
        /// The connection and logger are handed straight to the base class, which owns them.
        /// </summary>
        public DapperUserRepository(
            System.Data.IDbConnection connection,
            ILogger<DapperUserRepository> logger
        ) : base(connection, logger)
        {
        }

        public async Task<bool> Exists(string userId)
        {
            return await _connection.ExecuteScalarAsync<bool>(_sqlToCheckIfUserExistsById, new { UserID = userId });
        }

        public async Task<bool> DoesUserHavePermission(string userId, UserPermissions userPermission)
        {
            return await _connection.ExecuteScalarAsync<bool>(_sqlToCheckExistenceOfPermissionForUser, new { userId = userId, permissionName = userPermission.ToString() } );
        }

        /// <summary>
        /// Returns active rows with RecordType 'User' whose Email contains the given text in either
        /// its plain or its encoded form.
        /// </summary>
        public async Task<IEnumerable<IemUser>> GetByEmailAddressContains(string emailAddress)
        {
            // Stored addresses may be held in the encoded form, so the search term is also encoded
            // and the two forms are OR-ed together.
            var encodedEmailAddress = LegacyEncoding.StringAsDoubledApostropheHtml.Encode(emailAddress);

            // Because of the WhereFalse filter on Inactive, every row returned has IsActive true;
            // CanLogin is the inverse of CannotLogin, so a null CannotLogin gives true.
            Query query = new Query("Users AS u")
                .Select(new string[]
                {
                    "u.{UserId AS Id, Email AS EmailAddress, PrimaryOrganizationId, LocationID}"
                })
                .SelectRaw("CAST(CASE WHEN u.CannotLogin = 1 THEN 0 ELSE 1 END AS BIT) As CanLogin")
                .SelectRaw("CAST(CASE WHEN u.Inactive = 1 THEN 0 ELSE 1 END AS BIT) As IsActive")
                .Where(w => w.WhereLike("u.Email", "%" + emailAddress + "%")
                    .OrWhereLike("u.Email", "%" + encodedEmailAddress + "%")
                )
                .Where("u.RecordType", "User")
                .WhereFalse("u.Inactive");

            // Compile produces SQL text plus NamedBindings, so the LIKE patterns reach Dapper as
            // parameters.
            var sqlResult = Compile(query);
            var results = await _connection.QueryAsync<IemUser>(sqlResult.Sql, sqlResult.NamedBindings);
            // Each result is rebuilt with CloneWith, whose second argument is the decoded address.
            // ToList materializes the rows before returning.
            return results.Select(
                r => r.CloneWith(
                    default,
                    LegacyEncoding.StringAsDoubledApostropheHtml.Decode(r.EmailAddress)
                )
            ).ToList();
        }

        /// <summary>
        /// Returns null unless an active row with RecordType 'User' has this id. The match is on
        /// the key column, so FirstOrDefault sees at most one row.
        /// </summary>
        public async Task<IemUser> GetByUserId(string userId)
        {
            Query query = new Query("Users AS u")
                .Select(new string[]
                {
                    "u.{UserId AS Id, EMail AS EmailAddress, PrimaryOrganizationId, LocationID}"
                })
                .SelectRaw("CAST(CASE WHEN u.CannotLogin = 1 THEN 0 ELSE 1 END AS BIT) As CanLogin")
                .SelectRaw("CAST(CASE WHEN u.Inactive = 1 THEN 0 ELSE 1 END AS BIT) As IsActive")
                .Where("u.UserId", userId)
                .Where("u.RecordType", "User")
                .WhereFalse("u.Inactive");

            var sqlResult = Compile(query);
            var result = await _connection.QueryFirstOrDefaultAsync<IemUser>(sqlResult.Sql, sqlResult.NamedBindings);

            if (result == null)
            {
                return null;
            }

            // Decodes the stored address the same way as the search method does.
            return result.CloneWith(
                default,
                LegacyEncoding.StringAsDoubledApostropheHtml.Decode(result.EmailAddress)
            );
        }

        /// <summary>
        /// Matches only active rows with RecordType 'Template'. The email address is returned as
        /// stored, without decoding.
        /// </summary>
        public async Task<IemUser> GetByTemplateId(string templateId)
        {
            Query query = new Query("Users AS u")
                .Select(new string[]
                {
                    "u.{UserId AS Id, Email AS EmailAddress, PrimaryOrganizationId, LocationID}"
                })
                .SelectRaw("CAST(CASE WHEN u.CannotLogin = 1 THEN 0 ELSE 1 END AS BIT) As CanLogin")
                .SelectRaw("CAST(CASE WHEN u.Inactive = 1 THEN 0 ELSE 1 END AS BIT) As IsActive")
                .Where("u.UserId", templateId)
                .Where("u.RecordType", "Template")
                .WhereFalse("u.Inactive");

            var sqlResult = Compile(query);
            return await _connection.QueryFirstOrDefaultAsync<IemUser>(sqlResult.Sql, sqlResult.NamedBindings);
        }

        /// <summary>
        /// Returns the userId that was passed in, whether or not a template row matched. The four
        /// writes run in order on the connection that PerformActionOnOpenConnection passes to the
        /// callback.
        /// </summary>
        public async Task<string> CreateUserFromTemplate
        (
            string userId,
            string templateId,
            string firstName,
            string lastName,
            string displayName,
            string email,
            int primaryOrganizationId
        )
        {
            await PerformActionOnOpenConnection
                (
                async connection =>
                    {
                        // Looked up on the same connection so its result can be used as CreatedBy
                        // and ModifiedBy in every following write.
                        string initiatingUserId = await GetIemSystemUser(connection);

                        // Runs first so that the new UserID exists before the permission and
                        // membership steps refer to it.
                        await connection.ExecuteAsync
                        (
                            _sqlToInsertNewUserFromTemplate,
                            new 
                            {
                                userId,
                                templateId,
                                firstName,
                                lastName,
                                displayName,
                                email,
                                primaryOrganizationId,
                                initiatingUserId
                            }
                        );

                        // Shares one anonymous-object shape with the next two calls; each
                        // statement uses only the parameters it names.
                        await connection.ExecuteAsync
                        (
                            _sqlToSetAttributesForNewUserCreatedFromTemplate,
                            new
                            {
                                userId,
                                templateId,
                                initiatingUserId
                            }
                        );

                        await connection.ExecuteAsync
                        (
                            _sqlToSetGroupMembershipsForNewUserCreatedFromTemplate,
                            new
                            {
                                userId,
                                templateId,
                                initiatingUserId
                            }
                        );

                        // Called as a stored procedure, so Dapper sends userId, templateId and
                        // initiatingUserId as named parameters. The procedure's parameter names
                        // must match them.
                        await connection.ExecuteAsync
                        (
                            "spUserSelfServiceOrgMembershipCopy",
                            new
                            {
                                userId,
                                templateId,
                                initiatingUserId
                            },
                            commandType: System.Data.CommandType.StoredProcedure
                        );
                    }
                );

            return userId;
        }

        /// <summary>
        /// Creates a user from explicit values and then gives them permissions and an organization
        /// membership. The userId passed in is returned unchanged.
        /// </summary>
        public async Task<string> CreateUserFromDefaults
        (
            string userId,
            string firstName,
            string lastName,
            string displayName,
            string email,
            int timeZoneId,
            bool timeZoneDlt,
            int primaryOrganizationId,
            string locationId,
            int userTypeId
        )
        {
            await PerformActionOnOpenConnection
                (
                    async connection =>
                    {
                        // Same system-user lookup as in the template path, made before any row is
                        // written.
                        string initiatingUserId = await GetIemSystemUser(connection);

                        // The timeZoneDlt bool is bound as a bit parameter for TimeZoneDlt.
                        await connection.ExecuteAsync
                        (
                            _sqlToInsertNewUserFromDefaults,
                            new
                            {
                                userId,
                                firstName,
                                lastName,
                                displayName,
                                email,
                                locationId,
                                primaryOrganizationId,
                                initiatingUserId,
                                userTypeId,
                                timeZoneId,
                                timeZoneDlt
                            }
                        );

                        // Runs after the Users insert so the permissions row refers to an existing
                        // user.
                        await connection.ExecuteAsync
                        (
                            _sqlToSetAttributesForNewUserCreatedFromDefaults,
                            new
                            {
                                userId,
                                initiatingUserId
                            }
                        );

                        // Sets organization membership from primaryOrganizationId alone; nothing
                        // is copied from any other user.
                        await connection.ExecuteAsync
                        (
                            _sqlToSetOrganizationMembershipForNewlyCreatedUser,
                            new
                            {
                                userId,
                                primaryOrganizationId,
                                initiatingUserId
                            }
                        );
                    }
                );

            return userId;
        }

        /// <summary>
        /// Returns the contact rows produced by the email query above, so a group id gives the
        /// emails of its members. A plain user id gives at most the user's own row.
        /// </summary>
        public async Task<IEnumerable<UserContactEmail>> GetEmailRecordsForUser(string userId)
        {
            return await PerformActionOnOpenConnection<IEnumerable<UserContactEmail>>
            (
                async connection =>
                {
                    return await connection.QueryAsync<UserContactEmail>(_sqlToGetRecordType, 
                        new { userId });
                }
            );
        }

        /// <summary>
        /// Reports whether the id belongs to a row with RecordType 'Group'; an unknown id gives
        /// false.
        /// </summary>
        public async Task<bool> IsGroup(string userId)
        {
            return await PerformActionOnOpenConnection<bool>
            (
                async connection =>
                {
                    return await connection.ExecuteScalarAsync<bool>(
                        _sqlToDetermineIfUserIdIsGroup,
                        new { userId }
                    );
                }
            );
        }

        /// <summary>
        /// Returns the member ids straight from GroupsMembers. An unknown or empty group gives an
        /// empty sequence.
        /// </summary>
        public async Task<IEnumerable<string>> GetGroupMemberIds(string groupId)
        {
            return await PerformActionOnOpenConnection<IEnumerable<string>>
            (
                async connection =>
                {
                    return await connection.QueryAsync<string>(_sqlToGetGroupMembers,
                        new { groupId }
                    );
                }
            );
        }

        /// <summary>
        /// Only the RecordType check makes this differ from Exists: a user or group id gives false
        /// here.
        /// </summary>
        public async Task<bool> TemplateExists(string templateId)
        {
            return await PerformActionOnOpenConnection<bool>
            (
                async connection =>
                {
                    return await connection.ExecuteScalarAsync<bool>(
                        _sqlToDetermineIfUserIdIsTemplate,
                        new { templateId }
                    );
                }
            );
        }


        /// <summary>
        /// ExecuteScalarAsync reads the first column of the first row, so this yields null if no
        /// row has SystemUser 'IEM'. That null is then written as CreatedBy or ModifiedBy.
        /// </summary>
        private static async Task<string> GetIemSystemUser(System.Data.IDbConnection connection)
        {
            return await connection.ExecuteScalarAsync<string>("(SELECT UserID FROM Users WHERE SystemUser = 'IEM')");
        }
    }
}
