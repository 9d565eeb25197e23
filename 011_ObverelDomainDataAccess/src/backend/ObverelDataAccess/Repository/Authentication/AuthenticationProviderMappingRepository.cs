/*
 * Stores authentication providers and the claim mappings that link each provider to user
 * templates, organizations, locations, departments and user properties, all run through Dapper on
 * the shared _connection from DapperRepository. Most list reads build a SqlKata Query, turn it
 * into SQL and named bindings with the base class's Compile, and pass both to QueryAsync. Each
 * insert sends the new row's Id out through an OUTPUT clause into a table variable and returns it
 * as a scalar. Deletes gather the removed row keys in a ctAdminAuditHistory_RowKeys variable and
 * hand them, with the initiating user id, to spAdminAuditHistory_SetInitiatingUserIdForDeletes.
 * Deleting a provider checks first that it exists and then clears its mapping rows in one batch.
 * Two helpers also read the site-wide button colors and decide whether ADFS single sign-on should
 * run.
 */
using Dapper;
using Obverel.Domain.DataAccess.Repository.Authentication.Interfaces;
using Obverel.Domain.Models.AuthenticationProvider;
using Microsoft.Extensions.Logging;
using SqlKata;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository.Authentication
{
    /// <summary>
    /// None of the methods here opens a transaction of its own, so a multi-statement batch runs
    /// under whatever transaction state the connection already has.
    /// </summary>
    public class AuthenticationProviderMappingRepository : DapperRepository, IAuthenticationProviderMappingRepository
    {
        /// <summary>
        /// Returns one BIT column, 1 when an AuthenticationProviders row has the given Id and 0
        /// otherwise, so ExecuteScalarAsync&lt;bool&gt; reads it as true or false. EXISTS stops at
        /// the first matching row.
        /// </summary>
        private const string _sqlToCheckIfAuthenticationProviderExists = @"
            SELECT CASE WHEN EXISTS(SELECT [Id]
                                    FROM [AuthenticationProviders]
                                    WHERE [Id] = @Id
                             ) THEN CAST(1 AS BIT)
                        ELSE CAST(0 AS BIT)
                   END AS DoesExist
        ";

        /// <summary>
        /// Reads the four button tags from SiteStyles rows whose Owner is NULL. PIVOT then turns
        /// those tag/value rows into a single row with one column per tag, and the aliases match
        /// the ButtonColors properties. MAX picks one value when a tag appears more than once, and
        /// a tag with no row gives NULL in its column.
        /// </summary>
        private const string _sqlToGetSystemButtonColors = @"
            ;WITH SystemButtonColors AS
                (
                    SELECT
                        [s].[Tag] [ColorName],
                        [s].[Value] [Color]
                    FROM [SiteStyles] [s]
                    WHERE [s].[Tag] IN ('Button_Background', 'ButtonBorder_Color', 'ButtonHover_Background', 'ButtonText_Color')
                          AND [s].[Owner] IS NULL
                )
                , FlattenedSystemButtonColors AS 
                (
                    SELECT
                        [f].[Button_Background] AS Background,
                        [f].[ButtonHover_Background] AS HoverBackground,
                        [f].[ButtonBorder_Color] AS Border,
                        [f].[ButtonText_Color] AS Text
                    FROM [SystemButtonColors]
                    PIVOT
                    (
                        MAX([Color])
                        for [ColorName] in ([Button_Background], [ButtonBorder_Color], [ButtonHover_Background], [ButtonText_Color])
                    ) f
                )
                SELECT * FROM FlattenedSystemButtonColors
        ";

        /// <summary>
        /// Counts every active row in AuthenticationProviders and every active row in ADParameters.
        /// It yields 1 only when exactly one provider and no AD row are active. For example, counts
        /// of 1 and 0 give 1, while 2 and 0, or 1 and 1, give 0.
        /// </summary>
        private const string _sqlToDetermineIfOnlyOneAdfsServerIsActive = @"
DECLARE @ActiveAdServers INT 
DECLARE @ActiveAdfsServers INT
SELECT @ActiveAdfsServers = COUNT(*) FROM AuthenticationProviders where Active = 1 
SELECT @ActiveAdServers = COUNT(*) FROM ADParameters where Active = 1 
SELECT 
	CASE
        WHEN @ActiveAdfsServers = 1 AND @ActiveAdServers = 0 
		    THEN 1
		ELSE 0
	END";
        /// <summary>
        /// Delete uses this as its guard. ExecuteScalarAsync reads the DoesExist bit from the
        /// single row the query returns.
        /// </summary>
        private async Task<bool> DoesAuthenticationProviderExist(Guid authenticationProviderId)
        {
            return
                (await _connection.ExecuteScalarAsync<bool>(
                        _sqlToCheckIfAuthenticationProviderExists,
                        new { Id = authenticationProviderId }
                    ));
        }

        /// <summary>
        /// The table name is spliced into the SQL text twice, once as the bracketed target and once
        /// as the ChangedTable literal, so only the fixed names passed by the Delete*Mapping
        /// wrappers in this class reach it. The id and user go in as parameters. If no row matches,
        /// the audit procedure still runs, but with an empty key set.
        /// </summary>
        private Task DeleteMapping(string table, Guid mappingId, string userId)
        {
            return _connection.ExecuteAsync(
                        $@"
            DECLARE @DeletesToAudit  ctAdminAuditHistory_RowKeys
            DELETE FROM [{table}] 
                OUTPUT '{table}' AS ChangedTable, DELETED.Id AS RowKey INTO @DeletesToAudit
                WHERE [Id] = @id
            EXEC spAdminAuditHistory_SetInitiatingUserIdForDeletes @initiatingUserId, @DeletesToAudit",
                        new { id = mappingId, initiatingUserId = userId }
                    );
        }

        /// <summary>
        /// Hands the connection and logger to DapperRepository, which exposes the connection as
        /// _connection.
        /// </summary>
        public AuthenticationProviderMappingRepository(IDbConnection connection, ILogger<AuthenticationProviderMappingRepository> logger)
            : base(connection, logger)
        {
        }

        /// <summary>
        /// The existence check and the delete batch are two separate round trips. A provider
        /// removed between them still passes the check, and the batch then deletes nothing.
        /// </summary>
        public async Task Delete(Guid id, string initiatingUserId)
        {
            if (await DoesAuthenticationProviderExist(id))
            {
                // ApplicationId and ClientSecretId are read before any DELETE runs, because after
                // the provider and application rows are gone those lookups would return nothing.
                // The batch removes the mapping rows first, then the provider, then its OAuth
                // application, then the ProtectedData row. The ProtectedData delete has no OUTPUT,
                // so it does not appear in the audit set. When the provider has no ApplicationId,
                // both variables stay NULL and the last two deletes match no rows.
                await _connection.ExecuteAsync(
                    @"
            DECLARE @DeletesToAudit  ctAdminAuditHistory_RowKeys
            DECLARE @ClientSecretId [UNIQUEIDENTIFIER];
            DECLARE @ApplicationId [UNIQUEIDENTIFIER];
            SELECT @ApplicationId = ApplicationId FROM [AuthenticationProviders] [ap] WHERE [ap].[Id] = @Id;
            SELECT @ClientSecretId = ClientSecretId FROM [AuthenticationOAuthApplications] [ap] WHERE [ap].[Id] = @ApplicationId;
            DELETE [AuthenticationTemplateMappings] 
                OUTPUT 'AuthenticationTemplateMappings' AS ChangedTable, DELETED.Id AS RowKey INTO @DeletesToAudit
                WHERE [AuthenticationProviderId] = @Id
            DELETE [AuthenticationOrganizationMappings] 
                OUTPUT 'AuthenticationOrganizationMappings' AS ChangedTable, DELETED.Id AS RowKey INTO @DeletesToAudit
                WHERE [AuthenticationProviderId] = @Id
            DELETE [AuthenticationLocationMappings] 
                OUTPUT 'AuthenticationLocationMappings' AS ChangedTable, DELETED.Id AS RowKey INTO @DeletesToAudit
                WHERE [AuthenticationProviderId] = @Id
            DELETE [AuthenticationDepartmentMappings] 
                OUTPUT 'AuthenticationDepartmentMappings' AS ChangedTable, DELETED.Id AS RowKey INTO @DeletesToAudit
                WHERE [AuthenticationProviderId] = @Id
            DELETE [AuthenticationUserPropertyMappings] 
                OUTPUT 'AuthenticationUserPropertyMappings' AS ChangedTable, DELETED.Id AS RowKey INTO @DeletesToAudit
                WHERE [AuthenticationProviderId] = @Id
            DELETE [AuthenticationProviders] 
                OUTPUT 'AuthenticationProviders' AS ChangedTable, DELETED.Id AS RowKey INTO @DeletesToAudit
                WHERE [Id] = @Id;
            DELETE [AuthenticationOAuthApplications] 
                OUTPUT 'AuthenticationOAuthApplications' AS ChangedTable, DELETED.Id AS RowKey INTO @DeletesToAudit
                WHERE [Id] = @ApplicationId;
            DELETE [ProtectedData] WHERE [Id] = @ClientSecretId;            
            EXEC spAdminAuditHistory_SetInitiatingUserIdForDeletes @initiatingUserId, @DeletesToAudit
        ",
                    new { Id = id, initiatingUserId }
                );
            }
            else
            {
                // Reached only when DoesAuthenticationProviderExist returns false, so nothing has
                // been deleted.
                throw new InvalidOperationException("Authentication Provider was not found to delete");
            }
        }

        /// <summary>
        /// The LEFT JOIN keeps mappings whose UserTemplateId has no matching Users row, and their
        /// UserTemplateName comes back null. The "ap.{...}" form expands to one column per listed
        /// name. Rows are sorted by PriorityOrder, with ties broken by Claim.
        /// </summary>
        public Task<IEnumerable<TemplateMapping>> GetTemplateMappingsForProvider(Guid providerId)
        {
            var query = Compile(
                new Query("AuthenticationTemplateMappings as ap")
                    .LeftJoin("Users as u", "u.UserID", "ap.UserTemplateId")
                    .Select("ap.{Id, AuthenticationProviderId, Claim, PartialValue, UserTemplateId, PriorityOrder, ExactMatch, ModifiedBy, ModifiedDate}")
                    .Select("u.DisplayName as UserTemplateName")
                    .Where("AuthenticationProviderId", providerId)
                    .OrderBy("ap.PriorityOrder", "ap.Claim")
                );

            return _connection.QueryAsync<TemplateMapping>(query.Sql, query.NamedBindings);
        }

        /// <summary>
        /// Unlike GetTemplateMappingsForProvider, this uses an inner join, so mappings without a
        /// matching Users row are dropped. The rows come back in no set order.
        /// </summary>
        public Task<IEnumerable<TemplateMapping>> GetAvailableTemplateMappingsForProvider(Guid providerId)
        {
            var query = Compile(
                new Query("AuthenticationTemplateMappings as ap")
                    .Join("Users as u", "u.UserID", "ap.UserTemplateId")
                    .Select("ap.{Id, AuthenticationProviderId, Claim, PartialValue, UserTemplateId, PriorityOrder, ExactMatch, ModifiedBy, ModifiedDate}")
                    .Select("u.DisplayName as UserTemplateName")
                    .Where("AuthenticationProviderId", providerId)
                );

            return _connection.QueryAsync<TemplateMapping>(query.Sql, query.NamedBindings);
        }

        public Task<Guid> InsertTemplateMapping(InsertTemplateMapping mapping)
        {
            return _connection.ExecuteScalarAsync<Guid>(@"DECLARE @createdId TABLE (Id UNIQUEIDENTIFIER NOT NULL)
            INSERT INTO [AuthenticationTemplateMappings] 
                (AuthenticationProviderId, Claim, PartialValue, UserTemplateId, PriorityOrder, ExactMatch, ModifiedBy, ModifiedDate)
                OUTPUT INSERTED.Id INTO @createdId
                VALUES (@AuthenticationProviderId, @Claim, @PartialValue, @UserTemplateId, @PriorityOrder, @ExactMatch, @ModifiedBy, GetDate())
            SELECT Id FROM @createdId",
                    mapping
            );
        }

        public Task<Guid> UpdateTemplateMapping(InsertTemplateMapping mapping)
        {
            return _connection.ExecuteScalarAsync<Guid>(@"UPDATE [AuthenticationTemplateMappings] 
                SET AuthenticationProviderId = @AuthenticationProviderId,
                Claim = @Claim,
                PartialValue = @PartialValue,
                PriorityOrder = @PriorityOrder,
                ExactMatch = @ExactMatch,
                ModifiedBy = @ModifiedBy,
                ModifiedDate = GetDate(),
                UserTemplateId = @UserTemplateId
                WHERE Id = @Id
            SELECT @Id", mapping);
        }

        /// <summary>
        /// Delegates to DeleteMapping with a fixed table name, so the deletion is audited under the
        /// given user.
        /// </summary>
        public Task DeleteTemplateMapping(Guid mappingId, string userId)
        {
            return DeleteMapping("AuthenticationTemplateMappings", mappingId, userId);
        }

        /// <summary>
        /// Same shape as GetTemplateMappingsForProvider. The LEFT JOIN leaves OrganizationName null
        /// for unmatched organizations, and rows are sorted by PriorityOrder and then Claim.
        /// </summary>
        public Task<IEnumerable<OrganizationMapping>> GetOrganizationMappingsForProvider(Guid providerId)
        {
            var query = Compile(
                new Query("AuthenticationOrganizationMappings as ap")
                    .LeftJoin("Organizations as o", "o.OrganizationId", "ap.OrganizationId")
                    .Select("ap.{Id, AuthenticationProviderId, Claim, PartialValue, OrganizationId, PriorityOrder, ExactMatch, ModifiedBy, ModifiedDate}")
                    .Select("o.{OrganizationName}")
                    .Where("AuthenticationProviderId", providerId)
                    .OrderBy("ap.PriorityOrder", "ap.Claim")
                );

            return _connection.QueryAsync<OrganizationMapping>(query.Sql, query.NamedBindings);
        }

        /// <summary>
        /// The inner join drops mappings whose OrganizationId has no Organizations row, and the
        /// rows are left unsorted.
        /// </summary>
        public Task<IEnumerable<OrganizationMapping>> GetAvailableOrganizationMappingsForProvider(Guid providerId)
        {
            var query = Compile(
                new Query("AuthenticationOrganizationMappings as ap")
                    .Join("Organizations as o", "o.OrganizationId", "ap.OrganizationId")
                    .Select("ap.{Id, AuthenticationProviderId, Claim, PartialValue, OrganizationId, PriorityOrder, ExactMatch, ModifiedBy, ModifiedDate}")
                    .Select("o.{OrganizationName}")
                    .Where("AuthenticationProviderId", providerId)
                );

            return _connection.QueryAsync<OrganizationMapping>(query.Sql, query.NamedBindings);
        }

        public Task<Guid> InsertOrganizationMapping(InsertOrganizationMapping mapping)
        {
            return _connection.ExecuteScalarAsync<Guid>(@"DECLARE @createdId TABLE (Id UNIQUEIDENTIFIER NOT NULL)
            INSERT INTO [AuthenticationOrganizationMappings] 
                (AuthenticationProviderId, Claim, PartialValue, OrganizationId, PriorityOrder, ExactMatch, ModifiedBy, ModifiedDate)
                OUTPUT INSERTED.Id INTO @createdId
                VALUES (@AuthenticationProviderId, @Claim, @PartialValue, @OrganizationId, @PriorityOrder, @ExactMatch, @ModifiedBy, GetDate())
            SELECT Id FROM @createdId",
                mapping
            );
        }

        public Task<Guid> UpdateOrganizationMapping(InsertOrganizationMapping mapping)
        {
            return _connection.ExecuteScalarAsync<Guid>(@"UPDATE [AuthenticationOrganizationMappings] 
                SET AuthenticationProviderId = @AuthenticationProviderId,
                Claim = @Claim,
                PartialValue = @PartialValue,
                PriorityOrder = @PriorityOrder,
                ExactMatch = @ExactMatch,
                ModifiedBy = @ModifiedBy,
                ModifiedDate = GetDate(),
                OrganizationId = @OrganizationId
                WHERE Id = @Id
            SELECT @Id", mapping);
        }

        /// <summary>
        /// Audited delete of a single organization mapping through DeleteMapping.
        /// </summary>
        public Task DeleteOrganizationMapping(Guid mappingId, string userId)
        {
            return DeleteMapping("AuthenticationOrganizationMappings", mappingId, userId);
        }

        /// <summary>
        /// The LEFT JOIN keeps mappings that lack a matching location, with LocationName null. Rows
        /// are ordered by PriorityOrder and then Claim.
        /// </summary>
        public Task<IEnumerable<LocationMapping>> GetLocationMappingsForProvider(Guid providerId)
        {
            var query = Compile(
                new Query("AuthenticationLocationMappings as ap")
                    .LeftJoin("Locations as l", "l.LocationId", "ap.LocationId")
                    .Select("ap.{Id, AuthenticationProviderId, Claim, PartialValue, LocationId, PriorityOrder, ExactMatch, ModifiedBy, ModifiedDate}")
                    .Select("l.{LocationName}")
                    .Where("AuthenticationProviderId", providerId)
                    .OrderBy("ap.PriorityOrder", "ap.Claim")
                );

            return _connection.QueryAsync<LocationMapping>(query.Sql, query.NamedBindings);
        }

        /// <summary>
        /// Returns the Id generated for the new location mapping row. ModifiedDate is stamped by
        /// the server.
        /// </summary>
        public Task<Guid> InsertLocationMapping(InsertLocationMapping mapping)
        {
            return _connection.ExecuteScalarAsync<Guid>(@"DECLARE @createdId TABLE (Id UNIQUEIDENTIFIER NOT NULL)
            INSERT INTO [AuthenticationLocationMappings] 
                (AuthenticationProviderId, Claim, PartialValue, LocationId, PriorityOrder, ExactMatch, ModifiedBy, ModifiedDate)
                OUTPUT INSERTED.Id INTO @createdId
                VALUES (@AuthenticationProviderId, @Claim, @PartialValue, @LocationId, @PriorityOrder, @ExactMatch, @ModifiedBy, GetDate())
            SELECT Id FROM @createdId",
                mapping
            );
        }

        /// <summary>
        /// Overwrites every editable column, including AuthenticationProviderId, so the caller must
        /// send the full mapping and not just the changed fields.
        /// </summary>
        public Task<Guid> UpdateLocationMapping(InsertLocationMapping mapping)
        {
            return _connection.ExecuteScalarAsync<Guid>(@"UPDATE [AuthenticationLocationMappings] 
                SET AuthenticationProviderId = @AuthenticationProviderId,
                Claim = @Claim,
                PartialValue = @PartialValue,
                PriorityOrder = @PriorityOrder,
                ExactMatch = @ExactMatch,
                ModifiedBy = @ModifiedBy,
                ModifiedDate = GetDate(),
                LocationId = @LocationId
                WHERE Id = @Id
            SELECT @Id", mapping);
        }

        /// <summary>
        /// Audited delete of a single location mapping through DeleteMapping.
        /// </summary>
        public Task DeleteLocationMapping(Guid mappingId, string userId)
        {
            return DeleteMapping("AuthenticationLocationMappings", mappingId, userId);
        }

        /// <summary>
        /// The LEFT JOIN gives a null DepartmentName when the department row is missing. Rows are
        /// ordered by PriorityOrder and then Claim.
        /// </summary>
        public Task<IEnumerable<DepartmentMapping>> GetDepartmentMappingsForProvider(Guid providerId)
        {
            var query = Compile(
                new Query("AuthenticationDepartmentMappings as ap")
                    .LeftJoin("Departments as d", "d.DepartmentId", "ap.DepartmentId")
                    .Select("ap.{Id, AuthenticationProviderId, Claim, PartialValue, DepartmentId, PriorityOrder, ExactMatch, ModifiedBy, ModifiedDate}")
                    .Select("d.{DepartmentName}")
                    .Where("AuthenticationProviderId", providerId)
                    .OrderBy("ap.PriorityOrder", "ap.Claim")
                );

            return _connection.QueryAsync<DepartmentMapping>(query.Sql, query.NamedBindings);
        }

        /// <summary>
        /// Returns the Id generated for the new department mapping row.
        /// </summary>
        public Task<Guid> InsertDepartmentMapping(InsertDepartmentMapping mapping)
        {
            return _connection.ExecuteScalarAsync<Guid>(@"DECLARE @createdId TABLE (Id UNIQUEIDENTIFIER NOT NULL)
            INSERT INTO [AuthenticationDepartmentMappings] 
                (AuthenticationProviderId, Claim, PartialValue, DepartmentId, PriorityOrder, ExactMatch, ModifiedBy, ModifiedDate)
                OUTPUT INSERTED.Id INTO @createdId
                VALUES (@AuthenticationProviderId, @Claim, @PartialValue, @DepartmentId, @PriorityOrder, @ExactMatch, @ModifiedBy, GetDate())
            SELECT Id FROM @createdId",
                mapping
            );
        }

        /// <summary>
        /// Returns the passed Id even when no row has that Id.
        /// </summary>
        public Task<Guid> UpdateDepartmentMapping(InsertDepartmentMapping mapping)
        {
            return _connection.ExecuteScalarAsync<Guid>(@"UPDATE [AuthenticationDepartmentMappings] 
                SET AuthenticationProviderId = @AuthenticationProviderId,
                Claim = @Claim,
                PartialValue = @PartialValue,
                PriorityOrder = @PriorityOrder,
                ExactMatch = @ExactMatch,
                ModifiedBy = @ModifiedBy,
                ModifiedDate = GetDate(),
                DepartmentId = @DepartmentId
                WHERE Id = @Id
            SELECT @Id", mapping);
        }

        /// <summary>
        /// Audited delete of a single department mapping through DeleteMapping.
        /// </summary>
        public Task DeleteDepartmentMapping(Guid mappingId, string userId)
        {
            return DeleteMapping("AuthenticationDepartmentMappings", mappingId, userId);
        }

        /// <summary>
        /// REVERSE followed by SUBSTRING(...,0,2) keeps only the last character of the parameter
        /// name, so 'labelUsersUDef2' becomes 'UDF2' and joins to the property named UDF2. A
        /// matching label replaces the stored Name. Enabled is 1 when the UseUsersUDef value is
        /// 'True' or when there is no such parameter, which covers every property not named UDF1 to
        /// UDF3. It is 0 for any other value.
        /// </summary>
        public Task<IEnumerable<MappableUserProperty>> GetMappableUserProperties()
        {
            return _connection.QueryAsync<MappableUserProperty>(@";WITH UdfLabels AS
(
    SELECT 'UDF' + SUBSTRING(REVERSE([Parameter]),0,2) AS [Name], [ParameterValue] AS [Value] FROM [Parameters]
    WHERE [Parameter] IN ('labelUsersUDef1','labelUsersUDef2','labelUsersUDef3')
),
UdfEnabled AS
(
    SELECT 'UDF' + SUBSTRING(REVERSE([Parameter]),0,2) AS [Name], [ParameterValue] AS [Enabled] FROM [Parameters]
    WHERE [Parameter] IN ('UseUsersUDef1','UseUsersUDef2','UseUsersUDef3')
)
SELECT [ap].[Id]
    , COALESCE ([l].[Value],[ap].[Name]) AS [Name]
    , CASE COALESCE ([e].[Enabled], 'True') WHEN 'True' THEN 1 ELSE 0 END AS [Enabled]
FROM [MappableUserProperties] [ap]
LEFT OUTER JOIN [UdfLabels] [l] ON [ap].[Name] = [l].[Name]
LEFT OUTER JOIN [UdfEnabled] [e] ON [ap].[Name] = [e].[Name]");
        }

        /// <summary>
        /// Returns the raw mapping columns without joining property names, sorted by Claim. An
        /// unknown provider gives an empty list.
        /// </summary>
        public Task<IEnumerable<UserPropertyMapping>> GetUserPropertyMappingsForProvider(Guid providerId)
        {
            return _connection.QueryAsync<UserPropertyMapping>(
                    @"SELECT [ap].[Id]
                        , [ap].[AuthenticationProviderId]
                        , [ap].[Claim]
                        , [ap].[MappableUserPropertyId]
                        , [ap].[ModifiedBy]
                    FROM [AuthenticationUserPropertyMappings] [ap] 
                    WHERE [ap].[AuthenticationProviderId] = @providerId
                    ORDER BY ap.Claim",
                    new { providerId }
                );
        }

        /// <summary>
        /// Uses the same OUTPUT-into-table-variable pattern as the other inserts, but with no
        /// PriorityOrder, ExactMatch or PartialValue columns.
        /// </summary>
        public Task<Guid> InsertUserPropertyMapping(UserPropertyMapping mapping)
        {
            return _connection.ExecuteScalarAsync<Guid>(@"DECLARE @createdId TABLE (Id UNIQUEIDENTIFIER NOT NULL)
            INSERT INTO [AuthenticationUserPropertyMappings] 
                (AuthenticationProviderId, Claim, MappableUserPropertyId, ModifiedBy, ModifiedDate)
                OUTPUT INSERTED.Id INTO @createdId
                VALUES (@AuthenticationProviderId, @Claim, @MappableUserPropertyId, @ModifiedBy, GetDate())
            SELECT Id FROM @createdId",
                mapping
            );
        }

        /// <summary>
        /// Echoes the given Id, so a missing row still returns a value.
        /// </summary>
        public Task<Guid> UpdateUserPropertyMapping(UserPropertyMapping mapping)
        {
            return _connection.ExecuteScalarAsync<Guid>(@"UPDATE [AuthenticationUserPropertyMappings] 
                SET AuthenticationProviderId = @AuthenticationProviderId,
                Claim = @Claim,
                MappableUserPropertyId = @MappableUserPropertyId,
                ModifiedBy = @ModifiedBy,
                ModifiedDate = GetDate()
                WHERE Id = @Id
                SELECT @Id", mapping);
        }

        /// <summary>
        /// The extra filter MappableUserPropertyId &gt; 2 means mappings for property ids 1 and 2
        /// are never removed here. For those rows the call still completes and sends an empty key
        /// set to the audit procedure.
        /// </summary>
        public Task DeleteUserPropertyMapping(Guid mappingId, string userId)
        {
            return _connection.ExecuteAsync(
                @"
            DECLARE @DeletesToAudit  ctAdminAuditHistory_RowKeys
            DELETE FROM [AuthenticationUserPropertyMappings] 
                OUTPUT 'AuthenticationUserPropertyMappings' AS ChangedTable, DELETED.Id AS RowKey INTO @DeletesToAudit
                WHERE [Id] = @id AND MappableUserPropertyId > 2
            EXEC spAdminAuditHistory_SetInitiatingUserIdForDeletes @initiatingUserId, @DeletesToAudit",
                new { id = mappingId, initiatingUserId = userId }
            );
        }

        /// <summary>
        /// QueryFirstAsync throws when the query yields no row, and the error is not caught here.
        /// </summary>
        public Task<ButtonColors> GetSystemButtonColors()
        {
            return _connection.QueryFirstAsync<ButtonColors>(_sqlToGetSystemButtonColors);
        }

        /// <summary>
        /// Any exception from the query, such as a failed connection, is swallowed and turned into
        /// false, so callers cannot tell an error from a "no" answer.
        /// </summary>
        public async Task<bool> DetermineIfAdfsSsoShouldOccur()
        {
            bool result;
            try
            {
                // The query yields 0 or 1, and > 0 turns it into a bool.
                result = (await _connection.QueryFirstAsync<int>(_sqlToDetermineIfOnlyOneAdfsServerIsActive)) > 0;
            }
            catch
            {
                result = false;
            }
            return result;
        }
    }
}
