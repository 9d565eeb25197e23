/*
 * Reads and writes authentication provider rows in SQL Server through SqlKata-built queries run by
 * Dapper. BaseQuery joins each provider to its application row, either Office 365 or OAuth/OIDC,
 * and to the users who created and last modified it. Every read path builds on that query and
 * folds the flat user columns into nested CreatedBy and ModifiedBy objects through Transform or
 * TransformPaged. Add and Update write the provider row and then re-read it with GetById, so
 * callers get the joined view. Delete removes the provider, its mapping rows and its OAuth
 * application in one SQL batch and records the deleted keys for auditing.
 */
using Microsoft.Extensions.Logging;
using SqlKata;
using SqlKata.Extensions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.Encodings.Web;
using System.Threading.Tasks;
using Dapper;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.Authentication.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.AuthenticationProvider;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.OAuth;
using ViewAuthenticationProvider = Obverel.Domain.Models.OAuth.ViewAuthenticationProvider;
using Obverel.Domain.Encoding;

namespace Obverel.Domain.DataAccess.Repository.Authentication
{
    /// <summary>
    /// Uses the connection held by DapperRepository and that base's Compile method to turn SqlKata
    /// queries into SQL text and parameters.
    /// </summary>
    public class AuthenticationProvidersRepository : DapperRepository, IAuthenticationProvidersRepository
    {
        /// <summary>
        /// Maps each public sort option to the column or alias that AddPaging orders by; the
        /// entries are plain strings converted to SortMapping. The created and modified user
        /// options map to CreatedById, CreatedByName, ModifiedById and ModifiedByName, the names
        /// the row classes below carry for the joined user data. A sort option with no entry here
        /// has no column to order by.
        /// </summary>
        private readonly Dictionary<AuthenticationProviderSortOptions, SortMapping> _sortMappings = new()
        {
            [AuthenticationProviderSortOptions.Id] = "Id",
            [AuthenticationProviderSortOptions.Name] = "Name",
            [AuthenticationProviderSortOptions.IsActive] = "IsActive",
            [AuthenticationProviderSortOptions.Domain] = "Domain",
            [AuthenticationProviderSortOptions.ButtonName] = "ButtonName",
            [AuthenticationProviderSortOptions.ButtonBackgroundColor] = "ButtonBackgroundColor",
            [AuthenticationProviderSortOptions.ButtonHoverBackgroundColor] = "ButtonHoverBackgroundColor",
            [AuthenticationProviderSortOptions.ButtonBorderColor] = "ButtonBorderColor",
            [AuthenticationProviderSortOptions.ButtonTextColor] = "ButtonTextColor",
            [AuthenticationProviderSortOptions.ClientId] = "ClientId",
            [AuthenticationProviderSortOptions.ProviderType] = "ProviderType",
            [AuthenticationProviderSortOptions.CreatedByUserId] = "CreatedById",
            [AuthenticationProviderSortOptions.CreatedByUserName] = "CreatedByName",
            [AuthenticationProviderSortOptions.CreatedDate] = "CreatedDate",
            [AuthenticationProviderSortOptions.ModifiedByUserId] = "ModifiedById",
            [AuthenticationProviderSortOptions.ModifiedByUserName] = "ModifiedByName",
            [AuthenticationProviderSortOptions.ModifiedDate] = "ModifiedDate",
        };

        /// <summary>
        /// Passes the connection and logger to DapperRepository; this class keeps no other state
        /// besides the sort map.
        /// </summary>
        public AuthenticationProvidersRepository(IDbConnection connection, ILogger<AuthenticationProvidersRepository> logger) : base(connection, logger)
        {
        }

        /// <summary>
        /// Base query for retrieving authentication provider information with all metadata 
        /// </summary>
        /// <returns></returns>
        private static Query BaseQuery()
        {
            // Each left join carries a ProviderType condition, so a provider joins only the
            // application table its type belongs to, and the other side's columns come back NULL.
            // Both joins use ap.ApplicationId because that one column points into either table.
            // The IIF columns choose per row which joined table supplies Name, ClientId and the
            // URLs. For Office 365 rows the OAuth-only fields become '' and for other rows
            // TenantId becomes '' and the two Office 365 enum fields become 0. Those IIF columns
            // sit inside ForSqlServer, so they are only emitted when the query is compiled for SQL
            // Server.
            var q = new Query("AuthenticationProviders as ap")
                .LeftJoin(
                    "Office365Applications as o365", 
                    j => j.WhereColumns("o365.id", "=", "ap.ApplicationId")
                        .WhereRaw($"ap.ProviderType = {(int)ProviderType.Office365}")
                )
                .LeftJoin(
                    "AuthenticationOAuthApplications as oIdApp", 
                    j => j.WhereColumns("oIdApp.id", "=", "ap.ApplicationId").WhereRaw($"ap.ProviderType IN ({(int)ProviderType.GenericOidc}, {(int)ProviderType.Oauth})")
                )
                .Select(
                    "ap.{Id, Active as IsActive, ButtonName, Domain, ProviderType, ApplicationId, CreatedDate, ModifiedDate}"
                )
                .ForSqlServer(query => query
                    .SelectRaw($"IIF([ap].[ProviderType] = {(int)ProviderType.Office365}, '', [oIdApp].[ProviderUrl]) AS [ProviderUrl]")
                    .SelectRaw($"IIF([ap].[ProviderType] = {(int)ProviderType.Office365}, '', [oIdApp].[TokenUrl]) AS [TokenUrl]")
                    .SelectRaw($"IIF([ap].[ProviderType] = {(int)ProviderType.Office365}, '', [oIdApp].[DiscoveryUrl]) AS [DiscoveryUrl]")
                    .SelectRaw($"IIF([ap].[ProviderType] = {(int)ProviderType.Office365}, '', [oIdApp].[Scopes]) AS [Scopes]")
                    .SelectRaw($"IIF([ap].[ProviderType] = {(int)ProviderType.Office365}, [o365].[Name], [oIdApp].[Name]) AS [Name]")
                    .SelectRaw($"IIF([ap].[ProviderType] = {(int)ProviderType.Office365}, [o365].[ClientId], [oIdApp].[ClientId]) AS [ClientId]")
                    .SelectRaw($"IIF([ap].[ProviderType] = {(int)ProviderType.Office365}, [o365].[TenantId], '') AS [TenantId]")
                    .SelectRaw($"IIF([ap].[ProviderType] = {(int)ProviderType.Office365}, [o365].[AzureInstanceType], 0) AS [AzureInstanceType]")
                    .SelectRaw($"IIF([ap].[ProviderType] = {(int)ProviderType.Office365}, [o365].[AuthMethod], 0) AS [O365AuthMethod]")
                )
                .ReferencedEntitySelect("modified", "DisplayName", "UserId", "UserNbr", "ModifiedBy")
                .LeftJoin("Users AS modified", "modified.UserId", "ap.ModifiedBy", "=")
                .ReferencedEntitySelect("created", "DisplayName", "UserId", "UserNbr", "CreatedBy")
                .LeftJoin("Users AS created", "created.UserId", "ap.createdBy", "=")
                .Select("ap.ButtonBackgroundColor")
                .Select("ap.ButtonHoverBackgroundColor")
                .Select("ap.ButtonBorderColor")
                .Select("ap.ButtonTextColor");
            // The returned query has no WHERE, ordering or paging; callers add those, so it must
            // stay free of filters.
            return q;
        }

        /// <summary>
        /// Adds the secret and certificate id columns on top of BaseQuery, and only GetByIdInternal
        /// calls it, so Search, GetById and GetByDomain never select these ids. Office 365 rows
        /// take all three from o365. Other rows take ClientSecretId from the OAuth application, and
        /// their certificate columns are NULL.
        /// </summary>
        private Query AddInternalFields(Query query)
        {
            return query.ForSqlServer(q =>
            {
                return q
                    .SelectRaw($"IIF([ap].[ProviderType] = {(int)ProviderType.Office365}, [o365].[ClientSecretId], [oidApp].[ClientSecretId]) AS [ClientSecretId]")
                    .SelectRaw($"IIF([ap].[ProviderType] = {(int)ProviderType.Office365}, [o365].[CertificateId], NULL) AS [CertificateId]")
                    .SelectRaw($"IIF([ap].[ProviderType] = {(int)ProviderType.Office365}, [o365].[CertificatePasswordId], NULL) AS [CertificatePasswordId]");
            });
        }

        /// <summary>
        /// Dapper's QuerySingleAsync throws when the id matches no row or more than one, so an
        /// unknown id ends in an exception rather than null. TransformPaged then fills the nested
        /// user objects; it returns null only if the row's Id is Guid.Empty.
        /// </summary>
        public async Task<ViewAuthenticationProvider> GetById(Guid id, System.Threading.CancellationToken cancellationToken = default)
        {
            var (sql, param) = Compile(BaseQuery().Where("ap.id", id));
            return TransformPaged(await _connection.QuerySingleAsync<PagedViewAuthenticationProvider>(new CommandDefinition(sql, param, cancellationToken: cancellationToken)));
        }

        /// <summary>
        /// Domains MUST be unique per authentication provider,
        /// but instead of enforcing it for the first record
        /// created, I am opting to do a couple other things
        ///  1. If zero or more than one records are found,
        ///     throw exceptions. That way there is at
        ///     least a trackable record if this assumption is wrong
        ///     and any code that relies on this will fail outright
        ///  2. There is no code currently  creating multiple rows with
        ///     the same domain
        /// </summary>
        /// <param name="domain"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<ViewAuthenticationProvider> GetByDomain(string domain, System.Threading.CancellationToken cancellationToken = default)
        {
            // Goes through Search so the domain match uses the same filter and paging code as
            // every other lookup; MatchAny is given the single domain value.
            var result = await Search(
                new AuthenticationProviderRootFilter()
                {
                    Filter = new AuthenticationProviderFilter()
                    {
                        Domain = StringFilter.MatchAny(domain)
                    }
                }, 
                cancellationToken
                );


            // A null result, null Items or an empty list all mean the domain is not configured,
            // and the caller gets null rather than an exception.
            if (result?.Items == null || !result.Items.Any())
            {
                return null;
            }

            // Two or more matching rows stop the call with an exception instead of picking one
            // arbitrarily, since domains are treated as unique per provider.
            if (result.Items.Count > 1)
            {
                throw new InvalidOperationException($"Multiple authentication providers found for domain: {domain}");
            }

            return result.Items.First();
        }

        public async Task<ViewAuthenticationProviderInternal> GetByIdInternal(Guid id, System.Threading.CancellationToken cancellationToken = default)
        {
            // Same as GetById but with the secret and certificate id columns added, read into the
            // internal row type. It likewise throws through QuerySingleAsync when no single row
            // matches.
            var (sql, param) = Compile(AddInternalFields(BaseQuery()).Where("ap.id", id));
            return Transform(await _connection.QuerySingleAsync<ExtendedViewAuthenticationProviderInternal>(new CommandDefinition(sql, param, cancellationToken: cancellationToken)));
        }

        public Task<Paged<ViewAuthenticationProvider>> Search(AuthenticationProviderRootFilter rootFilter, System.Threading.CancellationToken cancellationToken = default)
        {
            // The filter tree is turned into WHERE clauses, with AddSimpleFilters supplying each
            // leaf's conditions. Paging and sorting come after, using rootFilter's paging settings
            // and _sortMappings.
            var q = BaseQuery()
                .AddAdvancedFilter(rootFilter.Filter, AddSimpleFilters)
                .AddPaging(rootFilter, _sortMappings);
            var sqlResult = Compile(q);

            // QueryPagedResourceAsync receives the compiled SQL and maps each row through
            // TransformPaged. TotalItems on PagedViewAuthenticationProvider, through IPagedSql,
            // gives it a place to read the total count.
            return _connection.QueryPagedResourceAsync<PagedViewAuthenticationProvider, ViewAuthenticationProvider>(sqlResult, TransformPaged, cancellationToken);
        }

        /// <summary>
        /// Rebuilds the nested CreatedBy and ModifiedBy objects from the flat columns Dapper filled
        /// and returns the same row instance. A null row, or one whose Id is Guid.Empty, yields
        /// null.
        /// </summary>
        private static ViewAuthenticationProviderInternal Transform(ExtendedViewAuthenticationProviderInternal row)
        {
            if (row is null || row.Id == Guid.Empty) return null;

            row.ModifiedBy = new()
            {
                Id = row.ModifiedById,
                Name = row.ModifiedByName,
                Iid = row.ModifiedByIid,
            };

            row.CreatedBy = new()
            {
                Id = row.CreatedById,
                Name = row.CreatedByName,
                Iid = row.CreatedByIid,
            };

            return row;
        }

        /// <summary>
        /// Aliased columns are handled automatically
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        private static ViewAuthenticationProvider TransformPaged(PagedViewAuthenticationProvider row)
        {
            // Same folding as Transform, for the paged view type used by GetById, GetByDomain and
            // Search. A row whose Id is Guid.Empty becomes null rather than a half-filled
            // provider.
            if (row is null || row.Id == Guid.Empty) return null;

            row.ModifiedBy = new()
            {
                Id = row.ModifiedById,
                Name = row.ModifiedByName,
                Iid = row.ModifiedByIid,
            };

            row.CreatedBy = new()
            {
                Id = row.CreatedById,
                Name = row.CreatedByName,
                Iid = row.CreatedByIid,
            };

            return row;
        }

        private Query AddSimpleFilters(Query q, AuthenticationProviderFilter f)
        {
            // Every condition receives f.IsOr, which selects whether this filter's conditions join
            // with OR or AND. Name and ClientId filter on the same IIF expression that BaseQuery
            // selects, because a SELECT alias cannot be used in a SQL Server WHERE clause. Active
            // is filtered as ap.Active even though it is selected as IsActive. The created and
            // modified user filters match on user id, user number or display name through the
            // joined Users aliases. They pass LegacyEncoding's HTML encoder as the function
            // applied to the filter values.
            return q
                .DefaultGuidFilter(f.Id, "ap.id", f.IsOr)
                .DefaultStringFilter(f.Name, FilterColumn.Raw($"IIF([ap].[ProviderType] = {(int)ProviderType.Office365}, [o365].[Name], [oIdApp].[Name])"), f.IsOr)
                .DefaultBooleanFilter(f.IsActive, "ap.Active", f.IsOr)
                .DefaultStringFilter(f.Domain, "ap.Domain", f.IsOr)
                .DefaultStringFilter(f.ButtonName, "ap.ButtonName", f.IsOr)
                .DefaultStringFilter(f.ButtonBackgroundColor, "ap.ButtonBackgroundColor", f.IsOr)
                .DefaultStringFilter(f.ButtonHoverBackgroundColor, "ap.ButtonHoverBackgroundColor", f.IsOr)
                .DefaultStringFilter(f.ButtonBorderColor, "ap.ButtonBorderColor", f.IsOr)
                .DefaultStringFilter(f.ButtonTextColor, "ap.ButtonTextColor", f.IsOr)
                .DefaultStringFilter(f.ClientId, FilterColumn.Raw($"IIF([ap].[ProviderType] = {(int)ProviderType.Office365}, [o365].[ClientId], [oIdApp].[ClientID])"), f.IsOr)
                .DefaultEnumFilter(f.ProviderType, "ap.ProviderType", f.IsOr)
                .AddReferencedEntityStringFilter(f.CreatedBy, "created.UserId", "created.UserNbr", "created.DisplayName", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Encode, f.IsOr)
                .DefaultDateFilter(f.CreatedDate, "ap.CreatedDate", f.IsOr)
                .AddReferencedEntityStringFilter(f.ModifiedBy, "modified.UserId", "modified.UserNbr", "modified.DisplayName", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Encode, f.IsOr)
                .DefaultDateFilter(f.ModifiedDate, "ap.ModifiedDate", f.IsOr);
        }
        /// <summary>
        /// Inserts only the OAuth application row and does not link it to any provider. The id is
        /// generated here and returned as is, so the scalar the insert yields is ignored.
        /// CreatedDate is the server's local time from DateTime.Now. The caller is expected to
        /// place the returned id into a provider's ApplicationId.
        /// </summary>
        public async Task<Guid> AddAuthenticationOauthApplication(AuthenticationOauthApplication authenticationProvider, string initiatingUserId, System.Threading.CancellationToken cancellationToken = default)
        {
            var id = Guid.NewGuid();
            var query = new Query("AuthenticationOAuthApplications").AsInsert(new 
            {
                Id = id,
                Name = authenticationProvider.Name,
                TokenUrl = authenticationProvider.TokenUrl,
                ProviderUrl = authenticationProvider.ProviderUrl,
                DiscoveryUrl = authenticationProvider.DiscoveryUrl,
                Scopes = authenticationProvider.Scopes,
                ClientId = authenticationProvider.ClientId,
                ClientSecretId = authenticationProvider.ClientSecretId, 
                CreatedBy = initiatingUserId,
                CreatedDate = DateTime.Now
            }, returnId: true);

            var (sql, parameters) = Compile(query);
            await _connection.ExecuteScalarAsync<Guid>(new CommandDefinition(sql, parameters, cancellationToken: cancellationToken));
            return id;
        }
        public async Task UpdateAuthenticationOauthApplication(Guid id, AuthenticationOauthApplication authenticationProvider, string initiatingUserId, System.Threading.CancellationToken cancellationToken = default)
        {
            // Overwrites every editable column, including ClientSecretId, with the values given,
            // so null properties on the input become NULL in the row. Created fields are left
            // untouched. An id that matches no row updates nothing and raises no error.
            var query = new Query("AuthenticationOAuthApplications").AsUpdate(new
            {
                Name = authenticationProvider.Name,
                TokenUrl = authenticationProvider.TokenUrl,
                ProviderUrl = authenticationProvider.ProviderUrl,
                DiscoveryUrl = authenticationProvider.DiscoveryUrl,
                Scopes = authenticationProvider.Scopes,
                ClientId = authenticationProvider.ClientId,
                ClientSecretId = authenticationProvider.ClientSecretId,
                ModifiedBy = initiatingUserId,
                ModifiedDate = DateTime.Now
                
            }).Where("Id", id);

            var (sql, parameters) = Compile(query);
            await _connection.ExecuteAsync(new CommandDefinition(sql, parameters, cancellationToken: cancellationToken));
        }

        public async Task<ViewAuthenticationProvider> Add(SaveAuthenticationProviderRow authenticationProvider, string initiatingUserId, System.Threading.CancellationToken cancellationToken = default)
        {
            // The new id is created here so the row can be read back right after the insert.
            // Created and Modified fields both start with the same user and time.
            var id = Guid.NewGuid();
            var query = new Query("AuthenticationProviders").AsInsert(
                new
                {
                    Id = id,
                    ButtonName = authenticationProvider.ButtonName,
                    ButtonBackgroundColor = authenticationProvider.ButtonBackgroundColor,
                    ButtonHoverBackgroundColor = authenticationProvider.ButtonHoverBackgroundColor,
                    ButtonBorderColor = authenticationProvider.ButtonBorderColor,
                    ButtonTextColor = authenticationProvider.ButtonTextColor,
                    Domain = authenticationProvider.Domain,
                    ProviderType = authenticationProvider.ProviderType,
                    ApplicationId = authenticationProvider.ApplicationId,
                    Active = authenticationProvider.IsActive,
                    CreatedBy = initiatingUserId,
                    CreatedDate = DateTime.Now,
                    ModifiedBy = initiatingUserId, 
                    ModifiedDate = DateTime.Now
                }
            );

            var (sql, parameters) = Compile(query);

            // The insert is not compiled with returnId, and the scalar is discarded. The following
            // GetById returns the provider with its joined application and user data.
            await _connection.ExecuteScalarAsync(new CommandDefinition(sql, parameters, cancellationToken: cancellationToken));
            return await GetById(id, cancellationToken);
        }

        public async Task<ViewAuthenticationProvider> Update(SaveAuthenticationProviderRow authenticationProvider, string initiatingUserId, System.Threading.CancellationToken cancellationToken = default)
        {
            // Update base AuthenticationProvider
            var baseQuery = new Query("AuthenticationProviders").AsUpdate(
                new
                {
                    ButtonName = authenticationProvider.ButtonName,
                    ButtonBackgroundColor = authenticationProvider.ButtonBackgroundColor,
                    ButtonHoverBackgroundColor = authenticationProvider.ButtonHoverBackgroundColor,
                    ButtonBorderColor = authenticationProvider.ButtonBorderColor,
                    ButtonTextColor = authenticationProvider.ButtonTextColor,
                    Domain = authenticationProvider.Domain,
                    ProviderType = authenticationProvider.ProviderType,
                    ApplicationId = authenticationProvider.ApplicationId,
                    Active = authenticationProvider.IsActive,
                    ModifiedBy = initiatingUserId,
                    ModifiedDate = DateTime.Now
                }
            ).Where("Id", authenticationProvider.Id);

            // The update filters on authenticationProvider.Id, and CreatedBy and CreatedDate are
            // not in the column set, so they keep their original values.
            var (baseSql, baseParameters) = Compile(baseQuery);
            // The scalar returned is discarded. If the Id matches no row, nothing is updated, and
            // the GetById that follows throws through QuerySingleAsync.
            await _connection.ExecuteScalarAsync<Guid>(new CommandDefinition(baseSql, baseParameters, cancellationToken: cancellationToken));
            return await GetById(authenticationProvider.Id, cancellationToken);
        }


        public Task<Guid> InsertUserPropertyMapping(UserPropertyMapping mapping, System.Threading.CancellationToken cancellationToken = default)
        {
            // No Id column is supplied, so the Guid returned is whatever scalar the compiled
            // insert with returnId yields from the database. ModifiedBy comes from the mapping
            // itself rather than from an initiating user argument.
            var query = new Query("AuthenticationUserPropertyMappings").AsInsert(new
            {
                AuthenticationProviderId = mapping.AuthenticationProviderId,
                Claim = mapping.Claim,
                MappableUserPropertyId = mapping.MappableUserPropertyId,
                ModifiedBy = mapping.ModifiedBy,
                ModifiedDate = DateTime.Now
            }, returnId: true);

            var (sql, parameters) = Compile(query);
            return _connection.ExecuteScalarAsync<Guid>(new CommandDefinition(sql, parameters, cancellationToken: cancellationToken));
        }

        public async Task Delete(Guid providerId, string initiatingUserId, System.Threading.CancellationToken cancellationToken = default)
        {
            // The application id and client secret id are read into variables first because the
            // rows holding them are deleted later in the same batch. Mapping rows that reference
            // the provider go before the provider row itself. Each DELETE except the one on
            // ProtectedData writes its table name and row key into @DeletesToAudit, and the audit
            // procedure then gets those keys with the initiating user. For an Office 365 provider,
            // @ApplicationId points to a row this batch does not touch: the OAuth application
            // delete matches nothing, @ClientSecretId stays NULL, and no ProtectedData row is
            // removed.
            var sql = @"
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
            DELETE [AuthenticationOAuthApplications]
                OUTPUT 'AuthenticationOAuthApplications' AS ChangedTable, DELETED.Id AS RowKey INTO @DeletesToAudit
                WHERE [Id] = @ApplicationId;
            DELETE [AuthenticationProviders]
                OUTPUT 'AuthenticationProviders' AS ChangedTable, DELETED.Id AS RowKey INTO @DeletesToAudit
                WHERE [Id] = @Id;
            DELETE [ProtectedData] WHERE [Id] = @ClientSecretId;
            EXEC spAdminAuditHistory_SetInitiatingUserIdForDeletes @initiatingUserId, @DeletesToAudit
        ";

            // The anonymous object supplies @Id and @initiatingUserId; everything else in the
            // batch is declared inside the SQL.
            await _connection.ExecuteAsync(new CommandDefinition(sql, new { Id = providerId, initiatingUserId = initiatingUserId }, cancellationToken: cancellationToken));
        }

        /// <summary>
        /// Carries the flat user columns that Dapper fills by name, plus TotalItems so paged
        /// queries through IPagedSql can report a total count. TransformPaged moves the user fields
        /// into the nested objects.
        /// </summary>
        private class PagedViewAuthenticationProvider : ViewAuthenticationProvider, IPagedSql
        {
            public int TotalItems { get; set; }
            public string ModifiedById { get; set; }
            public string ModifiedByName { get; set; }
            public int ModifiedByIid { get; set; }
            public string CreatedById { get; set; }
            public string CreatedByName { get; set; }
            public int CreatedByIid { get; set; }
        }

        /// <summary>
        /// Same flat user columns for the internal view read by GetByIdInternal; it does not
        /// implement IPagedSql and is only used for single-row reads.
        /// </summary>
        private class ExtendedViewAuthenticationProviderInternal : ViewAuthenticationProviderInternal
        {
            public int TotalItems { get; set; }
            public string ModifiedById { get; set; }
            public string ModifiedByName { get; set; }
            public int ModifiedByIid { get; set; }
            public string CreatedById { get; set; }
            public string CreatedByName { get; set; }
            public int CreatedByIid { get; set; }
        }
    }
}
