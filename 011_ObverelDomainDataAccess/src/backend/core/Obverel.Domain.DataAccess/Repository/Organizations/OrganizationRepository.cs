/*
 * Reads and writes organization records, their contact users, logos, memberships and organization
 * user-defined fields (UDFs) over one shared IDbConnection, using Dapper for execution and SqlKata
 * to build most SQL. Organization reads start from GetBaseOrganizationQuery, then have filters,
 * joins or paging added. Text is HTML-encoded through LegacyEncoding before it is written and
 * decoded after it is read, so callers see plain text. Paged reads first load the enabled UDF
 * definitions with their list options, then use them to turn each flat row with fixed UDF columns
 * into an ExistingOrganization with a Udf collection. Contact users arrive from callers as user
 * numbers and are resolved to UserID strings before updates.
 */
using Dapper;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.QueryBuilder;
using Obverel.Domain.DataAccess.QueryBuilder.Organizations;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Encoding;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Menus;
using Obverel.Domain.Models.Organization;
using Obverel.Domain.Models.User;
using Obverel.Domain.Models.UserDefinedFields;
using Microsoft.Extensions.Logging;
using SqlKata;
using SqlKata.Compilers;
using System.Data;

namespace Obverel.Domain.DataAccess.Repository.Organizations
{
    /// <summary>
    /// Serves both the organization repository interface and UDF definition retrieval. Every query
    /// runs on the connection and logger handed to the base DapperRepository, and Compile turns
    /// SqlKata queries into SQL plus named bindings.
    /// </summary>
    public class OrganizationRepository : DapperRepository, IOrganizationRepository, IUdfDefinitionRetrievalRepository
    {
        public OrganizationRepository(
            IDbConnection connection,
            ILogger<OrganizationRepository> logger) : base(connection, logger)
        { }

        /// <summary>
        /// Returns null when no organization has this id. A returned name is HTML-decoded, so it
        /// matches the decoded names that the paged path produces.
        /// </summary>
        public async Task<ExistingOrganization?> GetOrganizationAsync(int organizationId)
        {
            // The base query already left-joins the three contact users, so a single row carries
            // the contact numbers and display names as well.
            var compiled = Compile(GetBaseOrganizationQuery().Where(CoreOrganizationFields.Id, organizationId));
            var organization = await _connection.QueryFirstOrDefaultAsync<ExistingOrganization>(compiled.Sql, compiled.NamedBindings);
            
            if (organization != null)
            {
                organization.Name = LegacyEncoding.StringAsHtml.Decode(organization.Name);
            }
            
            return organization;
        }

        /// <summary>
        /// Builds the same query as GetOrganizationAsync but runs it synchronously, and the row
        /// comes back without the name-decoding step.
        /// </summary>
        public ExistingOrganization? GetOrganization(int organizationId)
        {
            var compiled = Compile(GetBaseOrganizationQuery().Where(CoreOrganizationFields.Id, organizationId));
            return _connection.QueryFirstOrDefault<ExistingOrganization>(compiled.Sql, compiled.NamedBindings);
        }

        /// <summary>
        /// Lists organizations returned by fnUserOrganizations for the user whose stored name
        /// contains the given fragment, sorted by stored name, with ids and decoded names only.
        /// </summary>
        public async Task<IEnumerable<ExistingOrganization>> GetOrganizationMembershipsForUser(string userId, string partialOrganizationName)
        {
            // The fragment is encoded before being wrapped in % wildcards because stored names are
            // HTML-encoded. A search for "A&B" therefore becomes "%A&amp;B%" and matches the
            // stored form. The match is case-insensitive.
            var compiled = Compile(new Query()
                .FromRaw("fnUserOrganizations(?) AS v", userId)
                .Join(
                    "Organizations AS o",
                    "v.OrganizationID",
                    "o.OrganizationID")
                .Select(
                    $"o.OrganizationID AS {nameof(ExistingOrganization.Id)}",
                    $"o.OrganizationName AS {nameof(ExistingOrganization.Name)}")
                .WhereLike(
                    "o.OrganizationName",
                    $"%{LegacyEncoding.StringAsHtml.Encode(partialOrganizationName)}%",
                    caseSensitive: false)
                .OrderBy("o.OrganizationName"));

            // Dapper fills only Id and Name, because those are the two aliased columns.
            var organizations = await _connection.QueryAsync<ExistingOrganization>(compiled.Sql, compiled.NamedBindings);

            // Each row is copied into a new object with its name decoded. Select is lazy, so the
            // copying happens when the caller enumerates the result.
            return organizations.Select(o =>
            {
                var organization = new ExistingOrganization()
                {
                    Id = o.Id
                };

                organization.Name = LegacyEncoding.StringAsHtml.Decode(o.Name);

                return organization;
            });
        }

        /// <summary>
        /// Gets all organization that a user is a member of and that they have permission
        /// to be able to view. Unsure of the difference between this and GetOrganizationMembershipsForUser, but
        /// client devs are using this one for the Create New Issue screens.
        /// 
        /// Left as is during conversion of SP to Core. Noting the difference only.
        /// </summary>
        public async Task<IEnumerable<ExistingOrganization>> GetViewableOrganizationsForUser(string userId, string partialOrganizationName)
        {
            // Identical to GetOrganizationMembershipsForUser except that the source function is
            // fnOrganizationsUserCanView, so the result depends on view permission rather than on
            // the user's organization list.
            var compiled = Compile(new Query()
                .FromRaw("fnOrganizationsUserCanView(?) AS v", userId)
                .Join(
                    "Organizations AS o",
                    "v.OrganizationID",
                    "o.OrganizationID")
                .Select(
                    $"o.OrganizationID AS {nameof(ExistingOrganization.Id)}",
                    $"o.OrganizationName AS {nameof(ExistingOrganization.Name)}")
                .WhereLike(
                    "o.OrganizationName",
                    $"%{LegacyEncoding.StringAsHtml.Encode(partialOrganizationName)}%",
                    caseSensitive: false)
                .OrderBy("o.OrganizationName"));

            // Fills only Id and Name from the two aliased columns.
            var organizations = await _connection.QueryAsync<ExistingOrganization>(compiled.Sql, compiled.NamedBindings);
            
            // Decoding is deferred until the caller enumerates the result.
            return organizations.Select(o =>
            {
                var organization = new ExistingOrganization()
                {
                    Id = o.Id
                };

                organization.Name = LegacyEncoding.StringAsHtml.Decode(o.Name);

                return organization;
            });
        }

        /// <summary>
        /// Returns the organizations the user can view whose name matches the fragment, with the
        /// excluded ids removed. It also returns a total computed from every viewable organization,
        /// whatever the fragment.
        /// </summary>
        public async Task<FilteredOrganizationIdsAndNamesWithUnfilteredTotal> GetFilteredOrganizationsIdAndNameWithExclusions(string partialOrganizationName, IEnumerable<int> organizationIdsToExclude, string userId)
        {
            // This count has no name filter. Its value, less the number of excluded ids, becomes
            // UnfilteredTotal.
            string unfilteredTotalSql = @"
                SELECT COUNT(*) AS UnfilteredTotal
                    FROM fnOrganizationsUserCanView(@userId) AS ov 
                    INNER JOIN [Organizations] AS [o] ON [ov].[OrganizationID] = [o].[OrganizationID];
            ";

            // The @userId and @organizationFilter placeholders are filled from the anonymous
            // object below, whose property names must match them.
            string sql = @"
                SELECT [o].[OrganizationID] AS [Id], [o].[OrganizationName] AS [Name]
                    FROM fnOrganizationsUserCanView(@userId) AS ov 
                    INNER JOIN [Organizations] AS [o] ON [ov].[OrganizationID] = [o].[OrganizationID]
                    WHERE [o].[OrganizationName] LIKE @organizationFilter
                    ORDER BY [o].[OrganizationName];
            ";

            // The same parameter object serves both statements. The count statement ignores the
            // extra organizationFilter value.
            var sqlParameters = new
            {
                userId,
                organizationFilter = $"%{LegacyEncoding.StringAsHtml.Encode(partialOrganizationName)}%"
            };

            // The first statement runs before the count statement; both run on the same
            // connection, one after the other.
            var results = await _connection.QueryAsync<OrganizationIdAndName>(sql, sqlParameters);
            
            // The exclusion is applied in memory after the query and is evaluated lazily. An empty
            // exclusion list keeps every row.
            results = results.Where(g => !organizationIdsToExclude.Contains(g.Id));
            
            // The subtraction uses the length of the exclusion list itself. For example, 12
            // viewable organizations and an exclusion list of 3 ids give 9, counting any duplicate
            // ids in the list as well.
            var unfilteredTotal = (await _connection.ExecuteScalarAsync<int>(unfilteredTotalSql, sqlParameters)) - organizationIdsToExclude.Count();
            
            // Names are decoded as the caller enumerates, so the projection is rebuilt each time
            // FilteredOrganizations is enumerated.
            var organizationModels = results.Select(om => new OrganizationIdAndName()
                {
                    Id = om.Id,
                    Name = LegacyEncoding.StringAsHtml.Decode(om.Name)
                });

            return new FilteredOrganizationIdsAndNamesWithUnfilteredTotal()
            {
                FilteredOrganizations = organizationModels,
                UnfilteredTotal = unfilteredTotal
            };
        }

        /// <summary>
        /// Same shape as GetFilteredOrganizationsIdAndNameWithExclusions, but the source is
        /// vwOrganizationMemberships rows for the user rather than fnOrganizationsUserCanView.
        /// Membership alone decides which organizations appear.
        /// </summary>
        public async Task<FilteredOrganizationIdsAndNamesWithUnfilteredTotal> GetFilteredOrganizationsIdAndNameWithExclusionsAsUserAdmin(string partialOrganizationName, IEnumerable<int> organizationIdsToExclude, string userId)
        {
            // Counts every membership row for the user, with no name filter. The code below
            // subtracts the exclusion count from it.
            string unfilteredTotalSql = @"
                SELECT COUNT(*) AS UnfilteredCount
                    FROM vwOrganizationMemberships AS ov 
                    INNER JOIN [Organizations] AS [o] ON [ov].[MemberOrgId] = [o].[OrganizationID]
                    WHERE [ov].[UserID] = @userId;
            ";

            // MemberOrgId is the view's column holding the organization id; it is joined to
            // Organizations to get names.
            string sql = @"
                SELECT [o].[OrganizationID] AS [Id], [o].[OrganizationName] AS [Name]
                    FROM vwOrganizationMemberships AS ov 
                    INNER JOIN [Organizations] AS [o] ON [ov].[MemberOrgId] = [o].[OrganizationID]
                    WHERE [ov].[UserID] = @userId
                        AND [o].[OrganizationName] LIKE @organizationFilter
                    ORDER BY [o].[OrganizationName];
            ";

            // One parameter object serves both statements, so its property names must stay equal
            // to the placeholders.
            var sqlParameters = new
            {
                userId,
                organizationFilter = $"%{LegacyEncoding.StringAsHtml.Encode(partialOrganizationName)}%"
            };

            // Rows come back sorted by stored name before the in-memory exclusion.
            var results = await _connection.QueryAsync<OrganizationIdAndName>(sql, sqlParameters);

            // The exclusion is applied lazily to the fetched rows.
            results = results.Where(g => !organizationIdsToExclude.Contains(g.Id));

            // For example, 5 memberships and 2 excluded ids give an UnfilteredTotal of 3.
            var unfilteredTotal = (await _connection.ExecuteScalarAsync<int>(unfilteredTotalSql, sqlParameters)) - organizationIdsToExclude.Count();

            // Names are decoded when FilteredOrganizations is enumerated.
            var organizationModels = results.Select(om => new OrganizationIdAndName()
            {
                Id = om.Id,
                Name = LegacyEncoding.StringAsHtml.Decode(om.Name)
            });

            // The filtered list and the total come from separate queries, so they can differ in
            // size.
            return new FilteredOrganizationIdsAndNamesWithUnfilteredTotal()
            {
                FilteredOrganizations = organizationModels,
                UnfilteredTotal = unfilteredTotal
            };
        }

        // fn_IsUserRestrictedFromEditingIssuesForOrg(@userId, @organizationId)
        public async Task<bool> IsUserRestrictedFromEditingIssuesForOrg(string userId, int accessToOrganization)
        {
            // XOR with 1 flips the bit flag. An organization where
            // AllowIssueEditingWithEditPermissions is 1 yields 0, meaning not restricted; a flag
            // of 0 yields 1, meaning restricted.
            var query = @"
                SELECT [oucv].[AllowIssueEditingWithEditPermissions] ^ 1
                    FROM [fnOrganizationsUserCanView](@userId) [oucv]
                    WHERE [oucv].[OrganizationID] = @accessToOrganization";

            // When the user cannot view the organization there is no row, the nullable result is
            // null, and the method returns false. QuerySingleOrDefault throws if the function
            // returns more than one row for that organization.
            return await _connection.QuerySingleOrDefaultAsync<bool?>(query, new { userId, accessToOrganization }) 
                ?? false;
        }

        /// <summary>
        /// Reads one option of the first organization list UDF from its own table, or returns null
        /// when no option has this id. The stored text is returned as it is, without decoding.
        /// </summary>
        public async Task<OrganizationUdfOption?> GetUdfListOneOptionById(int optionId)
        {
            // The aliases Id and DisplayText must match the property names of
            // OrganizationUdfOption for Dapper to fill them.
            return await _connection.QuerySingleOrDefaultAsync<OrganizationUdfOption?>(@"SELECT OrgUserDef1ID AS Id, OrgUserDef1 AS DisplayText FROM OrganizationsUserDef1 WHERE OrgUserDef1ID = @optionId",
                new { optionId });
        }

        /// <summary>
        /// Same lookup against the second list UDF's table and columns.
        /// </summary>
        public async Task<OrganizationUdfOption?> GetUdfListTwoOptionById(int optionId)
        {
            return await _connection.QuerySingleOrDefaultAsync<OrganizationUdfOption?>(@"SELECT OrgUserDef2ID AS Id, OrgUserDef2 AS DisplayText FROM OrganizationsUserDef2 WHERE OrgUserDef2ID = @optionId",
                new { optionId });
        }

        /// <summary>
        /// Same lookup against the third list UDF's table and columns.
        /// </summary>
        public async Task<OrganizationUdfOption?> GetUdfListThreeOptionById(int optionId)
        {
            return await _connection.QuerySingleOrDefaultAsync<OrganizationUdfOption?>(@"SELECT OrgUserDef3ID AS Id, OrgUserDef3 AS DisplayText FROM OrganizationsUserDef3 WHERE OrgUserDef3ID = @optionId",
                new { optionId });
        }

        /// <summary>
        /// Same lookup against the fourth list UDF's table and columns.
        /// </summary>
        public async Task<OrganizationUdfOption?> GetUdfListFourOptionById(int optionId)
        {
            return await _connection.QuerySingleOrDefaultAsync<OrganizationUdfOption?>(@"SELECT OrgUserDef4ID AS Id, OrgUserDef4 AS DisplayText FROM OrganizationsUserDef4 WHERE OrgUserDef4ID = @optionId",
                new { optionId });
        }

        /// <summary>
        /// Same lookup against the fifth list UDF's table and columns.
        /// </summary>
        public async Task<OrganizationUdfOption?> GetUdfListFiveOptionById(int optionId)
        {
            return await _connection.QuerySingleOrDefaultAsync<OrganizationUdfOption?>(@"SELECT OrgUserDef5ID AS Id, OrgUserDef5 AS DisplayText FROM OrganizationsUserDef5 WHERE OrgUserDef5ID = @optionId",
                new { optionId });
        }

        /// <summary>
        /// Delegates the logo change to the sp_OrganizationLogos_Upd stored procedure. The logo
        /// type and filename are passed through without encoding.
        /// </summary>
        public async Task UpdateLogo(int organizationId, string logoType, string logoFilename, string initiatingUserId)
        {
            // With CommandType.StoredProcedure, Dapper sends each anonymous-object property as a
            // parameter named after the property.
            await _connection.ExecuteAsync(
                "sp_OrganizationLogos_Upd",
                new
                {
                    // for the sake of routemap generator, the parameters of this
                    // anonymous type need to be in the same order as the SP
                    organizationId = organizationId,
                    logoType = logoType,
                    logoFilename = logoFilename,
                    initiatingUserId = initiatingUserId
                },
                commandType: CommandType.StoredProcedure);
        }

        /// <summary>
        /// Returns null when the user id matches no user. When it matches, the COALESCE calls turn
        /// missing columns into empty strings, so Filename and Url are never null.
        /// </summary>
        public async Task<Logo?> GetTitleBarLogoFilenameAndUrlForUser(string userId)
        {
            // The organization is found through the user's PrimaryOrganizationId. A user whose
            // primary organization row is missing produces no row from the inner join.
            return await _connection.QueryFirstOrDefaultAsync<Logo?>(@"
                SELECT COALESCE(o.TitleBarLogo, '') AS Filename, COALESCE(o.TitleBarLogoLink, '') AS Url
                    FROM Organizations o
                        JOIN Users u ON o.OrganizationID = u.PrimaryOrganizationId
                    WHERE u.UserID = @userId
                ", new { userId });
        }

        /// <summary>
        /// Same as the title-bar lookup but reads the left-menu logo columns.
        /// </summary>
        public async Task<Logo?> GetMainMenuLogoFilenameAndUrlForUser(string userId)
        {
            // The inner join on PrimaryOrganizationId means users without a matching organization
            // give null.
            return await _connection.QueryFirstOrDefaultAsync<Logo?>(@"
                SELECT COALESCE(o.LeftMenuLogo, '') AS Filename, COALESCE(o.LeftMenuLogoLink, '') AS Url
                    FROM Organizations o
                        JOIN Users u ON o.OrganizationID = u.PrimaryOrganizationId
                    WHERE u.UserID = @userId
                ", new { userId });
        }

        /// <summary>
        /// Returns the primary organization's site title, or an empty string when the column is
        /// null. When no row matches the user, Dapper yields the default for string, which is null.
        /// </summary>
        public async Task<string> GetSiteTitleForUser(string userId)
        {
            // The title is returned still encoded. Update stores it with StringAsHtml, and only
            // the paged conversion decodes it.
            return await _connection.QueryFirstOrDefaultAsync<string>(@"
                SELECT COALESCE(o.SiteTitle, '')
                    FROM Organizations o
                        JOIN Users u ON o.OrganizationID = u.PrimaryOrganizationId
                    WHERE u.UserID = @userId
                ", new { userId });
        }

        /// <summary>
        /// Returns every organization from the base query as Dapper maps the columns, with no
        /// decoding and no UDF conversion applied.
        /// </summary>
        public async Task<IEnumerable<ExistingOrganization>> GetAllOrganizations()
        {
            var compiled = Compile(GetBaseOrganizationQuery());
            return await _connection.QueryAsync<ExistingOrganization>(compiled.Sql, compiled.NamedBindings);
        }

        /// <summary>
        /// Overwrites every editable column of one organization, resolving the three contact user
        /// numbers to UserIDs first. Any column not listed in the update keeps its old value.
        /// </summary>
        public async Task Update(UpdateOrganization organization, string initiatingUser)
        {
            // An empty string is what gets written when a contact number is zero or negative,
            // which clears that contact link.
            string primaryContactUserId = "";
            string secondaryContactUserId = "";
            string tertiaryContactUserId = "";
            SqlResult updateCompiled;
            
            // Each positive user number is looked up separately. If no user has that number,
            // ExecuteScalarAsync yields null, and that null is written.
            if (organization.ContactUserNumber > 0)
            {
                // Selects the UserID of the user whose UserNbr matches. UserNbr is unique per user
                // only if the database enforces it; the scalar call returns the first column of
                // the first row.
                var compiledContactUserCommand = Compile(new Query("Users AS u")
                    .Where("u.UserNbr", organization.ContactUserNumber)
                    .Select("UserID")
                );

                primaryContactUserId = await _connection.ExecuteScalarAsync<string>(compiledContactUserCommand.Sql, compiledContactUserCommand.NamedBindings);
            }

            // The secondary contact is resolved the same way and also defaults to an empty string.
            if (organization.SecondaryContactUserNumber > 0)
            {
                var compiledSecondaryContactUserCommand = Compile(new Query("Users AS u")
                    .Where("u.UserNbr", organization.SecondaryContactUserNumber)
                    .Select("UserID")
                );

                secondaryContactUserId = await _connection.ExecuteScalarAsync<string>(compiledSecondaryContactUserCommand.Sql, compiledSecondaryContactUserCommand.NamedBindings);
            }

            // The tertiary contact is resolved the same way and also defaults to an empty string.
            if (organization.TertiaryContactUserNumber > 0)
            {
                var compiledTertiaryContactUserCommand = Compile(new Query("Users AS u")
                    .Where("u.UserNbr", organization.TertiaryContactUserNumber)
                    .Select("UserID")
                );

                tertiaryContactUserId = await _connection.ExecuteScalarAsync<string>(compiledTertiaryContactUserCommand.Sql, compiledTertiaryContactUserCommand.NamedBindings);
            }
            
            // Name and SiteTitle use StringAsHtml while most other text uses
            // StringAsDoubledApostropheHtml. The read side in
            // ConvertOldOrganizationModelToNewModel decodes each field with the matching codec, so
            // the two must stay paired. ModifiedDate uses the server's local clock.
            updateCompiled = Compile(new Query("Organizations")
                .Where("OrganizationId", organization.Id)
                .AsUpdate(new
                {
                    OrganizationName = LegacyEncoding.StringAsHtml.Encode(organization.Name),
                    OrgContactPerson = LegacyEncoding.StringAsDoubledApostropheHtml.Encode(organization.ContactPerson),
                    ObverelUser = primaryContactUserId,
                    SecondaryContactUser = secondaryContactUserId,
                    TertiaryContactUser = tertiaryContactUserId,
                    Address1 = LegacyEncoding.StringAsDoubledApostropheHtml.Encode(organization.Address1),
                    Address2 = LegacyEncoding.StringAsDoubledApostropheHtml.Encode(organization.Address2),
                    City = LegacyEncoding.StringAsDoubledApostropheHtml.Encode(organization.City),
                    State = LegacyEncoding.StringAsDoubledApostropheHtml.Encode(organization.State),
                    Zip = LegacyEncoding.StringAsDoubledApostropheHtml.Encode(organization.Zip),
                    Phone = LegacyEncoding.StringAsDoubledApostropheHtml.Encode(organization.Phone),
                    WebAddress = LegacyEncoding.StringAsDoubledApostropheHtml.Encode(organization.WebAddress),
                    IemEmailDomain = LegacyEncoding.StringAsDoubledApostropheHtml.Encode(organization.EmailDomain),
                    InternalIssues = organization.IsInternal,
                    Note = LegacyEncoding.StringAsDoubledApostropheHtml.Encode(organization.Note),
                    SiteTitle = LegacyEncoding.StringAsHtml.Encode(organization.SiteTitle),
                    ModifiedBy = initiatingUser,
                    ModifiedDate = DateTime.Now,
                    EmailFromName = LegacyEncoding.StringAsDoubledApostropheHtml.Encode(organization.ReplyToEmailName),
                    EmailFromAddress = LegacyEncoding.StringAsDoubledApostropheHtml.Encode(organization.ReplyToEmailAddress),
                    OrgEmail = LegacyEncoding.StringAsDoubledApostropheHtml.Encode(organization.Email),
                    OrgUDef1 = LegacyEncoding.StringAsDoubledApostropheHtml.Encode(organization.Udf.GetTextValueForDatabaseOperation((int)OrganizationUdfMapping.UdfId.Text1)),
                    OrgUDef2 = LegacyEncoding.StringAsDoubledApostropheHtml.Encode(organization.Udf.GetTextValueForDatabaseOperation((int)OrganizationUdfMapping.UdfId.Text2)),
                    OrgUDef3 = LegacyEncoding.StringAsDoubledApostropheHtml.Encode(organization.Udf.GetTextValueForDatabaseOperation((int)OrganizationUdfMapping.UdfId.Text3)),
                    OrgUDef4 = LegacyEncoding.StringAsDoubledApostropheHtml.Encode(organization.Udf.GetTextValueForDatabaseOperation((int)OrganizationUdfMapping.UdfId.Text4)),
                    OrgUDef5 = LegacyEncoding.StringAsDoubledApostropheHtml.Encode(organization.Udf.GetTextValueForDatabaseOperation((int)OrganizationUdfMapping.UdfId.Text5)),
                    OrgUDefDate1 = organization.Udf.GetDateValueForDatabaseOperation((int)OrganizationUdfMapping.UdfId.Date1),
                    OrgUDefDate2 = organization.Udf.GetDateValueForDatabaseOperation((int)OrganizationUdfMapping.UdfId.Date2),
                    OrgUDefID1 = organization.Udf.GetListValueForDatabaseOperation((int)OrganizationUdfMapping.UdfId.List1),
                    OrgUDefID2 = organization.Udf.GetListValueForDatabaseOperation((int)OrganizationUdfMapping.UdfId.List2),
                    OrgUDefID3 = organization.Udf.GetListValueForDatabaseOperation((int)OrganizationUdfMapping.UdfId.List3),
                    OrgUDefID4 = organization.Udf.GetListValueForDatabaseOperation((int)OrganizationUdfMapping.UdfId.List4),
                    OrgUDefID5 = organization.Udf.GetListValueForDatabaseOperation((int)OrganizationUdfMapping.UdfId.List5)
                })
            );

            // A single UPDATE statement. An unknown organization id changes no rows and raises no
            // error.
            await _connection.ExecuteAsync(updateCompiled.Sql, updateCompiled.NamedBindings);
        }

        /// <summary>
        /// Pages organizations that match the filter. It returns ExistingOrganization items that
        /// carry decoded text and a Udf collection built from the enabled UDF definitions.
        /// </summary>
        public async Task<Paged<ExistingOrganization>> GetPaged(OrganizationFilter filter)
        {
            // The definitions are loaded before the page so that every row converter sees the same
            // set. A UDF that is not enabled is left out of every item's Udf.
            var udfDefinitions = await GetUdfDefinitions();

            var filteredQ = GetFilteredAndPagedQuery(filter);

            var compiled = Compile(filteredQ);

            // Rows are read as PagedExistingOrganizationOldUdf, which adds TotalItems to the flat
            // UDF fields. Each row then passes through the converter, which maps a row with Id 0
            // to null.
            return await _connection.QueryPagedResourceAsync<PagedExistingOrganizationOldUdf, ExistingOrganization>(compiled,
                (org => ConvertOldOrganizationModelToNewModel(org, udfDefinitions))
            );
        }

        /// <summary>
        /// Finds the primary organization of the first user that matches the user filter. It
        /// returns null when none matches and decodes the name when one does.
        /// </summary>
        public async Task<ExistingOrganization?> GetPrimaryForUser(UserFilter filter)
        {
            // The "O" alias in the join condition must match the alias used in
            // GetBaseOrganizationQuery.
            var query = GetBaseOrganizationQuery()
                .Join("Users AS u", "u.PrimaryOrganizationId", "O.OrganizationID", type: "inner join");

            // AddUserFilters changes the query object in place, so the compile below includes the
            // filters.
            AddUserFilters(filter, query);

            var compiled = Compile(query);

            var organization = await _connection.QueryFirstOrDefaultAsync<ExistingOrganization>(compiled.Sql, compiled.NamedBindings);

            if (organization != null)
            {
                organization.Name = LegacyEncoding.StringAsHtml.Decode(organization.Name);
            }
            
            return organization;
        }

        /// <summary>
        /// Enabled UDF definitions, with list-type definitions replaced by ListUdfDefinition
        /// instances carrying their options.
        /// </summary>
        public async Task<IEnumerable<UdfDefinition>> GetUdfDefinitions()
        {
            var baseResult = await GetBaseUdfs();

            return await AttachUdfListOptions(baseResult);
        }

        /// <summary>
        /// Reuses the full enabled-definition lookup and picks the id. It returns null for a
        /// disabled or unknown UDF, and list UDFs come back without options.
        /// </summary>
        public async Task<UdfDefinition?> GetUserDefinedFieldDefinitionWithoutListOptions(int udfListId)
        {
            return (await GetBaseUdfs())
                .FirstOrDefault(ud => ud.Id == udfListId);
        }

        /// <summary>
        /// Pages the options of one organization list UDF. Ids outside the List1 to List5 range are
        /// rejected before any SQL is built.
        /// </summary>
        public async Task<Paged<ListUdfOption>> GetPagedUserDefinedFieldListOptions(int udfListId, ListUdfOptionFilter filter)
        {
            // The check compares the enum values numerically, so it assumes the five list ids form
            // one continuous range.
            if (udfListId < ((int)OrganizationUdfMapping.UdfId.List1) || udfListId > (int)OrganizationUdfMapping.UdfId.List5)
                {
                    throw new ArgumentException("Parameter $udfListId must be a valid Organization UDF List Id", nameof(udfListId));
                }
                
                    // The mapping supplies the option table name and its id and value column
                    // names, which are pasted into the SQL as identifiers.
                    var tableInfo = OrganizationUdfMapping.GetListOptionTableAndFields(udfListId);
                
                    // The copy lets a DisplayOrder sort be appended without changing the filter
                    // object the caller passed in.
                    var filterCopy = new ListUdfOptionFilter(filter);
                    // When Sorts is null, the "?." gives null and "== true" is false, so nothing
                    // is added. When Sorts exists but has no DisplayOrder entry, one is appended
                    // using the direction of filterCopy.Sort.
                    if (!filterCopy.Sorts?.Any(s => s.Field == ListUdfOptionSortOptions.DisplayOrder) == true)
    {
                        filterCopy.Sorts!.Add(new Sort<ListUdfOptionSortOptions>(
                            ListUdfOptionSortOptions.DisplayOrder, filterCopy.Sort.Direction));
    }

    // Selects id, value and DisplayOrder under the ListUdfOption property names. Filtering reads
    // the caller's filter and matches on the value column, while paging and sorting read the copy.
    var filteredQ = new Query($"{tableInfo.Table} AS ulo")
    .Select(
        $"{tableInfo.IdField} AS {nameof(ListUdfOption.Id)}",
        $"{tableInfo.ValueField} AS {nameof(ListUdfOption.Value)}",
        $"{nameof(ListUdfOption.DisplayOrder)}")
    .AddFilters(filter, tableInfo.ValueField)
    .AddPaging(filterCopy);

                    // Compiles through the repository's Compile, like the other SqlKata queries.
                    var compiled = Compile(filteredQ);

                    // A row with Id 0 becomes null in the mapped result. Any other row gets its
                    // value decoded with the same codec that create and update use for encoding.
                    return await _connection.QueryPagedResourceAsync<PagedListUdfOption, ListUdfOption>(compiled,
                        (listUdfOption => listUdfOption.Id != 0
                            ? new ListUdfOption()
                            {
                                Id = listUdfOption.Id,
                                DisplayOrder = listUdfOption.DisplayOrder,
                                Value = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(listUdfOption.Value)
                            }
                            : null));
 }

        /// <summary>
        /// Saves each option in input order, one awaited statement at a time. It returns the
        /// results in the same order; an empty input returns an empty list and runs no SQL.
        /// </summary>
        public async Task<IEnumerable<ListUdfOption>> SaveListUserDefinedFieldOptions(int udfListId, IEnumerable<ListUdfOption> udfListOptions, string initiatingUserId)
        {
            var savedOptions = new List<ListUdfOption>();

            // A failure part-way leaves the options saved before it in place, because each
            // statement runs on its own.
            foreach (var option in udfListOptions)
            {
                // Update existing
                if (option.Id > 0)
                {
                    // Any positive id is treated as an existing row and updated by id.
                    savedOptions.Add(await UpdateListUserDefinedFieldOption(udfListId, option, initiatingUserId));
                }
                // Create new
                else
                {
                    // Zero and negative ids both go to insert. The returned option carries the id
                    // the database assigned.
                    savedOptions.Add(await CreateListUserDefinedFieldOption(udfListId, option, initiatingUserId));
                }
            }

            return savedOptions;
        }

        /// <summary>
        /// Deletes one option row from the table of the given list UDF. It returns true when the
        /// statement runs and false after logging any exception, including one from an unknown list
        /// id.
        /// </summary>
        public async Task<bool> DeleteListUserDefinedFieldOption(int udfListId, int udfListOptionId)
        {
            try
            {
                var tableInfo = OrganizationUdfMapping.GetListOptionTableAndFields(udfListId);

                var query = new Query(tableInfo.Table)
                    .Where(tableInfo.IdField, udfListOptionId)
                    .AsDelete();

                // Compiled with a new SqlServerCompiler directly rather than through Compile, so
                // the SQL Server dialect is fixed here.
                var compiled = new SqlServerCompiler().Compile(query);

                // Deleting an id that does not exist still runs without error and returns true.
                await _connection.ExecuteAsync(compiled.Sql, compiled.NamedBindings);

                return true;
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"Something went wrong trying to delete a UDF List Option (Id={udfListOptionId}) on UDF List (Id={udfListId}) on Organizations", e);
                return false;
            }
        }

        /// <summary>
        /// Updates value, display order and ModifiedBy of one option. It returns the same option
        /// object it was given, not a row re-read from the database.
        /// </summary>
        private async Task<ListUdfOption> UpdateListUserDefinedFieldOption(int udfListId, ListUdfOption option, string initiatingUserId)
        {
            // An unknown list id fails inside the mapping, before any SQL is built.
            var tableInfo = OrganizationUdfMapping.GetListOptionTableAndFields(udfListId);

            // A dictionary is used because the value column name is only known at run time from
            // the mapping.
            var query = Compile(new Query(tableInfo.Table)
                .Where(tableInfo.IdField, option.Id)
                .AsUpdate(new Dictionary<string, object>()
                {
                    { tableInfo.ValueField, LegacyEncoding.StringAsDoubledApostropheHtml.Encode(option.Value) },
                    { "DisplayOrder", option.DisplayOrder },
                    { "ModifiedBy", initiatingUserId }
                }));

            await _connection.ExecuteAsync(query.Sql, query.NamedBindings);

            return option;
        }

        /// <summary>
        /// Inserts one option and reads it back in the same batch, so the returned object has the
        /// new identity id.
        /// </summary>
        private async Task<ListUdfOption> CreateListUserDefinedFieldOption(int udfListId, ListUdfOption option, string initiatingUserId)
        {
            var tableInfo = OrganizationUdfMapping.GetListOptionTableAndFields(udfListId);

            // The insert sets the same three columns as the update; the id is left to the table's
            // identity column.
            var insertQuery = Compile(new Query(tableInfo.Table)
                .AsInsert(new Dictionary<string, object>()
                {
                    { tableInfo.ValueField, LegacyEncoding.StringAsDoubledApostropheHtml.Encode(option.Value) },
                    { "DisplayOrder", option.DisplayOrder },
                    { "ModifiedBy", initiatingUserId }
                })
            );

            // SCOPE_IDENTITY gives the identity created by the insert in the same batch and scope.
            // The insert and this select therefore have to be sent together, as done below.
            var selectQuery = @$"
                SELECT {tableInfo.IdField} AS Id, {tableInfo.ValueField} AS Value, DisplayOrder
                    FROM {tableInfo.Table}
                    WHERE {tableInfo.IdField} = SCOPE_IDENTITY()
            ";

            // Both statements run as one command using the insert's bindings. The select has no
            // bindings of its own, so none are missing.
            return await _connection.QuerySingleOrDefaultAsync<ListUdfOption>($"{insertQuery.Sql}; {selectQuery};", insertQuery.NamedBindings);
        }

        /// <summary>
        /// Adds users, given by user number, as members of one organization. Users already listed
        /// for that organization are skipped in the database, so repeated calls do not add
        /// duplicate rows.
        /// </summary>
        public async Task AddMemberships(int organizationId, IEnumerable<UserOrganizationMembership> memberships, string initiatingUser)
        {
            // Column names, types and their order must match the user-defined table type
            // OrganizationMemberships that the parameter is sent as.
            var membershipTable = new DataTable();
            membershipTable.Columns.Add("UserNbr", typeof(int));
            membershipTable.Columns.Add("UserId", typeof(string));
            membershipTable.Columns.Add("OrganizationId", typeof(int));
            membershipTable.Columns.Add("CanViewUsers", typeof(bool));
            membershipTable.Columns.Add("AllowIssueEditingWithEditPermissions", typeof(bool));

            foreach (var membership in memberships)
            {
                // Values are positional and must follow the column order above. Iid fills the
                // UserNbr column.
                membershipTable.Rows.Add(
                    membership.Iid,
                    string.Empty, // Legacy code sets this as '' and never does anything with it? Setting it just in case.
                    organizationId,
                    membership.CanViewUsers,
                    membership.AllowIssueEditingWithEditPermissions);
            }

            // Maps each new row to a UserID through its user number and adds @initiatingUser as a
            // constant column. Numbers with no matching user drop out at the inner join.
            var selectQuery = new Query()
                .Select(
                    "nm.OrganizationId",
                    "u.UserID",
                    "nm.CanViewUsers",
                    "nm.AllowIssueEditingWithEditPermissions")
                .SelectRaw("@initiatingUser")
                .FromRaw("@newMemberships AS nm")
                .Join("Users AS u", "nm.UserNbr", "u.UserNbr")
                .WhereNotIn("u.UserID",
                    new Query("OrganizationsMembers AS om")
                        .Select("om.UserID")
                        .Where("om.OrganizationId", "=", organizationId));

            // Combines the bindings SqlKata made for the select with the table-valued parameter
            // and the initiating user, whose names match the @newMemberships and @initiatingUser
            // raw SQL. This relies on the compiled insert below using the same placeholder names
            // as the select compiled here.
            var queryParameters = Compile(selectQuery)
                .NamedBindings
                .Append(new KeyValuePair<string, object>("newMemberships", membershipTable.AsTableValuedParameter("OrganizationMemberships")))
                .Append(new KeyValuePair<string, object>("initiatingUser", initiatingUser));

            // An INSERT fed by the select. Its five target columns line up in order with the
            // select's five output columns, ending with the initiating user in ModifiedBy.
            var insertQuery = new Query("OrganizationsMembers")
                .AsInsert(new[] {
                    "OrganizationId",
                    "UserId",
                    "CanViewUsers",
                    "AllowIssueEditingWithEditPermissions",
                    "ModifiedBy"},
                    selectQuery);

            var compiled = Compile(insertQuery);

            // An empty membership list sends an empty table, and the insert adds no rows.
            await _connection.ExecuteAsync(compiled.Sql, queryParameters);
        }

        /// <summary>
        /// Removes an organization through sp_Organizations_Del. The procedure also receives the
        /// organization that affected users should take as their new primary one.
        /// </summary>
        public Task Delete(int targetOrganizationId, int usersNewPrimaryOrganizationId, string initiatingUser)
        {
            // param order matters on SP call
            return _connection.ExecuteAsync(
                "sp_Organizations_Del",
                new
                {
                    targetOrganizationId = targetOrganizationId,
                    usersNewPrimaryOrganizationId = usersNewPrimaryOrganizationId,
                    initiatingUser = initiatingUser
                },
                commandType: CommandType.StoredProcedure);
        }

        /// <summary>
        /// Runs the full base organization query and tests only for a non-null row.
        /// </summary>
        public async Task<bool> ExistsAsync(int organizationId)
        {
            return (await GetOrganizationAsync(organizationId)) != null;
        }

        /// <summary>
        /// True only when every id in the list exists. A null or empty list returns false without
        /// querying.
        /// </summary>
        public async Task<bool> DoAllExist(List<int> organizationIds)
        {
            if (organizationIds == null || organizationIds.Count == 0)
            {
                return false;
            }

            // Counts the organizations whose id is in the list.
            var compiled = Compile(new Query("Organizations")
                .AsCount()
                .WhereIn(CoreOrganizationFields.Id, organizationIds));

            var count = await _connection.ExecuteScalarAsync<int>(compiled.Sql, compiled.NamedBindings);
            
            // Compares against the list length, so repeated ids make the result false. For
            // example, [4, 4] with organization 4 present counts 1, not 2.
            return count == organizationIds.Count;
        }

        /// <summary>
        /// True when at least one membership row links this user id to this organization id.
        /// </summary>
        public async Task<bool> IsUserMemberOfOrganization(string userId, int organizationId)
        {
            var compiled = Compile(new Query("OrganizationsMembers")
                .AsCount()
                .Where("UserID", userId)
                .Where(CoreOrganizationFields.Id, organizationId));

            var count = await _connection.ExecuteScalarAsync<int>(compiled.Sql, compiled.NamedBindings);

            return count > 0;
        }

        /// <summary>
        /// Applies a partial update to one organization, then returns it re-read through the paged
        /// path. The result has the same decoding and UDFs as GetPaged, or is null if the
        /// organization is no longer found.
        /// </summary>
        public async Task<ExistingOrganization?> Patch(PatchOrganizationRequest organization, string initiatingUserId)
        {
            // Without this Where, the update would apply to every organization.
            var query = new Query("Organizations")
                .Where("OrganizationId", organization.OrganizationId);

            // The innermost call builds the columns from the patch request. Each wrapping call
            // then adds one contact column for its patch path, resolving the user number to a
            // UserID through GetUserIdFromNbr: primary first, then secondary, then tertiary.
            var columnsToUpdate = await PatchQueryBuilder.AddStringFromIntColumn(
                PatchQueryBuilder.AddStringFromIntColumn(
                    PatchQueryBuilder.AddStringFromIntColumn(
                        OrganizationQueryBuilder.GetOrganizationColumnsToUpdate(organization, initiatingUserId),
                        organization, "ObverelUser", "/ContactUserNumber", this.GetUserIdFromNbr),
                    organization, "SecondaryContactUser", "/SecondaryContactUserNumber", this.GetUserIdFromNbr),
                organization, "TertiaryContactUser", "/TertiaryContactUserNumber", this.GetUserIdFromNbr);

            var compiled = Compile(query
                .AsUpdate(columnsToUpdate));

            // All chosen columns are written in one UPDATE statement.
            await _connection.ExecuteAsync(compiled.Sql, compiled.NamedBindings);

            // A filter with only Id set is expected to yield at most this one organization. The
            // first item of the page, if any, is returned.
            return (await GetPaged(new OrganizationFilter()
            {
                Id = organization.OrganizationId
            })).Items.FirstOrDefault();
        }

        // SP OrganizationProp$GetRecordSet
        private static Query GetBaseOrganizationQuery()
        {
            // Each value is aliased to the matching ExistingOrganization or
            // ExistingOrganizationOldUdf member name so that Dapper can map it. The contact users
            // are left joins, so an organization with no contact, or a contact id that matches no
            // user, still returns with null contact columns.
            return new Query("Organizations AS O")
                .Select(
                    $"O.{CoreOrganizationFields.Id} AS {nameof(ExistingOrganization.Id)}",
                    $"O.{CoreOrganizationFields.Name} AS {nameof(ExistingOrganization.Name)}",
                    $"O.{CoreOrganizationFields.Address1}",
                    $"O.{CoreOrganizationFields.Address2}",
                    $"O.{CoreOrganizationFields.City}",
                    $"O.{CoreOrganizationFields.State}",
                    $"O.{CoreOrganizationFields.Zip}",
                    $"O.{CoreOrganizationFields.Phone}",
                    $"O.{CoreOrganizationFields.WebAddress}",
                    $"O.{CoreOrganizationFields.EmailDomain} AS {nameof(ExistingOrganization.EmailDomain)}",
                    $"O.{CoreOrganizationFields.IsInternal} AS {nameof(ExistingOrganization.IsInternal)}",
                    $"O.{CoreOrganizationFields.Note}",
                    $"O.{CoreOrganizationFields.ContactPerson} AS {nameof(ExistingOrganization.ContactPerson)}",
                    $"cu.UserNbr AS {nameof(ExistingOrganization.ContactUserNumber)}",
                    $"cu.DisplayName AS {nameof(ExistingOrganization.ContactUserDisplayName)}",
                    $"cu2.UserNbr AS {nameof(ExistingOrganization.SecondaryContactUserNumber)}",
                    $"cu2.DisplayName AS {nameof(ExistingOrganization.SecondaryContactUserDisplayName)}",
                    $"cu3.UserNbr AS {nameof(ExistingOrganization.TertiaryContactUserNumber)}",
                    $"cu3.DisplayName AS {nameof(ExistingOrganization.TertiaryContactUserDisplayName)}",
                    $"O.{CoreOrganizationFields.Email} AS {nameof(ExistingOrganization.Email)}",
                    $"O.{CoreOrganizationFields.SiteTitle}",
                    "O.TitleBarLogo", // Not sure there's a setter for these
                    "O.LeftMenuLogo",
                    $"O.{CoreOrganizationFields.ReplyToEmailName} AS {nameof(ExistingOrganization.ReplyToEmailName)}",
                    $"O.{CoreOrganizationFields.ReplyToEmailAddress} AS {nameof(ExistingOrganization.ReplyToEmailAddress)}",
                    // Udfs
                    $"O.{CoreOrganizationFields.Text1} AS {nameof(ExistingOrganizationOldUdf.Text1)}",
                    $"O.{CoreOrganizationFields.Text2} AS {nameof(ExistingOrganizationOldUdf.Text2)}",
                    $"O.{CoreOrganizationFields.Text3} AS {nameof(ExistingOrganizationOldUdf.Text3)}",
                    $"O.{CoreOrganizationFields.Text4} AS {nameof(ExistingOrganizationOldUdf.Text4)}",
                    $"O.{CoreOrganizationFields.Text5} AS {nameof(ExistingOrganizationOldUdf.Text5)}",
                    $"O.{CoreOrganizationFields.List1} AS {nameof(ExistingOrganizationOldUdf.List1)}",
                    $"O.{CoreOrganizationFields.List2} AS {nameof(ExistingOrganizationOldUdf.List2)}",
                    $"O.{CoreOrganizationFields.List3} AS {nameof(ExistingOrganizationOldUdf.List3)}",
                    $"O.{CoreOrganizationFields.List4} AS {nameof(ExistingOrganizationOldUdf.List4)}",
                    $"O.{CoreOrganizationFields.List5} AS {nameof(ExistingOrganizationOldUdf.List5)}",
                    $"O.{CoreOrganizationFields.Date1} AS {nameof(ExistingOrganizationOldUdf.Date1)}",
                    $"O.{CoreOrganizationFields.Date2} AS {nameof(ExistingOrganizationOldUdf.Date2)}",
                    // End of UDFs
                    $"O.{CoreOrganizationFields.ModifiedBy}",
                    $"O.{CoreOrganizationFields.ModifiedDate}",
                    $"O.{CoreOrganizationFields.CreatedBy}",
                    $"O.{CoreOrganizationFields.CreatedDate}")
                .WithCreatedByUserNumber("O.CreatedBy", "CreatedByUserNumber")
                .WithModifiedByUserNumber("O.ModifiedBy", "ModifiedByUserNumber")
                .WithSla("org", "O.OrganizationID")
                .LeftJoin("Users AS cu", "O.ObverelUser", "cu.UserID")
                .LeftJoin("Users AS cu2", "O.SecondaryContactUser", "cu2.UserID")
                .LeftJoin("Users AS cu3", "O.TertiaryContactUser", "cu3.UserID");
        }

        // SP spOrg_SelectPaged
        private static Query GetFilteredAndPagedQuery(OrganizationFilter filter)
        {
            // Starts from the same column set and joins as the single-organization reads, so paged
            // items and single reads share one row shape.
            var query = GetBaseOrganizationQuery();

            // Filters are added before paging so that paging applies to the filtered set.
            return query
                .AddFilters(filter)
                .AddPaging(filter);
        }

        /// <summary>
        /// Adds one condition for each user filter the caller set, all referring to the "u" alias,
        /// so the query must already join Users AS u. The query is changed in place and nothing is
        /// returned.
        /// </summary>
        private static void AddUserFilters(UserFilter filter, Query queryDefinitions)
        {
            // Primary organization name filtering compares against O.OrganizationName after
            // encoding the search value, because stored names are HTML-encoded. IsAgent compares a
            // computed flag that is 1 only for UserTypeID 1.
            queryDefinitions.DefaultStringFilter(filter.UserId, "u.UserID")
                .DefaultIntFilter(filter.PrimaryOrganizationId, "u.PrimaryOrganizationID")
                .DefaultIntFilter(filter.UserNumber, "u.UserNbr")
                .AddReferencedEntityIntFilter(filter.PrimaryOrganization, "u.PrimaryOrganizationID", "O.OrganizationName",
                    LegacyEncoding.StringAsHtml.Encode)
                .DefaultStringFilter(filter.DisplayName, (FilterColumn)"u.DisplayName")
                .DefaultStringFilter(filter.RecordType, (FilterColumn)"u.RecordType")
                .DefaultBooleanFilterRaw(filter.IsAgent, "(IIF(U.UserTypeID = 1, 1, 0) = ?)");
        }

        /// <summary>
        /// Adds a WHERE condition for each organization UDF filter, choosing the column by UDF
        /// group. A null list adds nothing.
        /// </summary>
        private static void AddUdfFilters(IEnumerable<IOrganizationUdfFilter>? filters, Query queryDefinition)
        {
            if (filters == null)
            {
                return;
            }

            foreach (var udfFilter in filters)
            {
                // Text filters use the UDF id directly as the column suffix, and the search value
                // is encoded to match the stored text.
                if (IsUdfFilterText(udfFilter))
                {
                    queryDefinition.DefaultStringFilter(GetStringFilter(udfFilter), $"O.OrgUDef{udfFilter.Id}",
                        LegacyEncoding.StringAsDoubledApostropheHtml.Encode);
                }

                // Date and list ids are turned into 1-based suffixes by subtracting the first id
                // of their group. The Date1 id therefore maps to OrgUDefDate1, and the List1 id to
                // OrgUDefID1.
                if (IsUdfFilterDate(udfFilter))
                {
                    queryDefinition.DefaultDateFilter(GetDateFilter(udfFilter), $"O.OrgUDefDate{udfFilter.Id - (int)OrganizationUdfMapping.UdfId.Date1 + 1}");
                }

                if (IsUdfFilterList(udfFilter))
                {
                    queryDefinition.DefaultIntFilter(GetIntFilter(udfFilter), $"O.OrgUDefID{udfFilter.Id - (int)OrganizationUdfMapping.UdfId.List1 + 1}");
                }
            }
        }

        /// <summary>
        /// True when the filter's id is one of the five list UDF ids.
        /// </summary>
        private static bool IsUdfFilterList(IOrganizationUdfFilter udf)
        {
            return new List<int>()
            {
                (int)OrganizationUdfMapping.UdfId.List1,
                (int)OrganizationUdfMapping.UdfId.List2,
                (int)OrganizationUdfMapping.UdfId.List3,
                (int)OrganizationUdfMapping.UdfId.List4,
                (int)OrganizationUdfMapping.UdfId.List5
            }.Any(listUdf => listUdf == udf.Id);
        }

        /// <summary>
        /// True when the filter's id is one of the two date UDF ids.
        /// </summary>
        private static bool IsUdfFilterDate(IOrganizationUdfFilter udf)
        {
            return new List<int>()
            {
                (int)OrganizationUdfMapping.UdfId.Date1,
                (int)OrganizationUdfMapping.UdfId.Date2
            }.Any(dateUdf => dateUdf == udf.Id);
        }

        /// <summary>
        /// True when the filter's id is one of the five text UDF ids.
        /// </summary>
        private static bool IsUdfFilterText(IOrganizationUdfFilter udf)
        {
            return new List<int>()
            {
                (int)OrganizationUdfMapping.UdfId.Text1,
                (int)OrganizationUdfMapping.UdfId.Text2,
                (int)OrganizationUdfMapping.UdfId.Text3,
                (int)OrganizationUdfMapping.UdfId.Text4,
                (int)OrganizationUdfMapping.UdfId.Text5
            }.Any(textUdf => textUdf == udf.Id);
        }

        /// <summary>
        /// Returns null when the filter is not a string UDF filter or its inner filter is not a
        /// StringFilter.
        /// </summary>
        private static StringFilter? GetStringFilter(IOrganizationUdfFilter filter)
        {
            return (filter as UdfFilter<List<string>?, StringMatchType>)?.Filter as StringFilter;
        }

        /// <summary>
        /// Returns null unless the filter is a date UDF filter holding a DateFilter.
        /// </summary>
        private static DateFilter? GetDateFilter(IOrganizationUdfFilter filter)
        {
            return (filter as UdfFilter<List<DateTime>?, DateMatchType>)?.Filter as DateFilter;
        }

        /// <summary>
        /// Returns null unless the filter is an int UDF filter holding an IntFilter.
        /// </summary>
        private static IntFilter? GetIntFilter(IOrganizationUdfFilter filter)
        {
            return (filter as UdfFilter<List<int>?, IntMatchType>)?.Filter as IntFilter;
        }

        // spOrgUDefDef_SelectPaged (in a way)
        private async Task<IEnumerable<UdfDefinition>> GetBaseUdfs()
        {
            // Maps each of the twelve organization UDF ids to its settings name and type. Use plus
            // the name and Label plus the name are looked up in Parameters.
            var BaseOrgUdfSettingNames = new List<UdfReferenceModel>()
                {
                    new (OrganizationUdfMapping.UdfId.Text1, "OrgUDef1", UdfType.Text),
                    new (OrganizationUdfMapping.UdfId.Text2, "OrgUDef2", UdfType.Text),
                    new (OrganizationUdfMapping.UdfId.Text3, "OrgUDef3", UdfType.Text),
                    new (OrganizationUdfMapping.UdfId.Text4, "OrgUDef4", UdfType.Text),
                    new (OrganizationUdfMapping.UdfId.Text5, "OrgUDef5", UdfType.Text),
                    new (OrganizationUdfMapping.UdfId.Date1, "OrgUDefDate1", UdfType.DateOnly),
                    new (OrganizationUdfMapping.UdfId.Date2, "OrgUDefDate2", UdfType.DateOnly),
                    new (OrganizationUdfMapping.UdfId.List1, "OrgUDefDrop1", UdfType.List),
                    new (OrganizationUdfMapping.UdfId.List2, "OrgUDefDrop2", UdfType.List),
                    new (OrganizationUdfMapping.UdfId.List3, "OrgUDefDrop3", UdfType.List),
                    new (OrganizationUdfMapping.UdfId.List4, "OrgUDefDrop4", UdfType.List),
                    new (OrganizationUdfMapping.UdfId.List5, "OrgUDefDrop5", UdfType.List)
                };

            // Builds the 24 parameter names: twelve Use entries and twelve Label entries.
            var usedParameterNames = BaseOrgUdfSettingNames.Select(o => $"Use{o.Name}")
                .Union(BaseOrgUdfSettingNames.Select(o => $"Label{o.Name}"));

            // Dapper expands the IN @Ids list into one parameter per name.
            var parameters = await _connection.QueryAsync<Parameter>(
                "SELECT Parameter AS Name, ParameterValue AS Value FROM Parameters WHERE Parameter IN @Ids",
                new { Ids = usedParameterNames });

            // Both inner joins must succeed, so a UDF without either its Use row or its Label row
            // is dropped. For example, UseOrgUDef1 = "1" and LabelOrgUDef1 = "Region" yield a
            // Text1 definition named Region. A Use value of "False", "0" or anything else drops it
            // as well.
            return BaseOrgUdfSettingNames
                // join UDF mapped data with parameters to get label
                .Join(parameters,
                    (l => $"Use{l.Name}"),
                    (active => active.Name),
                    ((l, active) => new { l, active }))
                .Join(parameters,
                    (a => $"Label{a.l.Name}"),
                    (label => label.Name),
                    ((a, label) => new { a, label }))
                // make sure it's enabled
                .Where(a => a.a.active.Value == "True" || a.a.active.Value == "1")
                .Select(a => new UdfDefinition()
                {
                    Id = (int)a.a.l.Id,
                    DisplayName = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(a.label.Value),
                    Type = a.a.l.Type
                });
        }

        /// <summary>
        /// Loads every list option of the five organization list UDFs in one query, then hands each
        /// definition to AttachOptionsToUdfDefinitions.
        /// </summary>
        private async Task<IEnumerable<UdfDefinition>> AttachUdfListOptions(
            IEnumerable<UdfDefinition> baseResult)
        {
            // Not entirely sure why this is so hardcoded, but this is mostly a
            // direct copy from spOrgUDefDef_SelectPaged as to not introduce new errors
            
            var udfListQuery = UdfHardCodedListQueryBuilder
                .GenerateUdfListQuery("Organizations", 8, 8)
                .AddUdfListUnion("Organizations", 9, 8)
                .AddUdfListUnion("Organizations", 10, 8)
                .AddUdfListUnion("Organizations", 11, 8)
                .AddUdfListUnion("Organizations", 12, 8);

            // Compiled with a new SqlServerCompiler directly, as in the delete method.
            var udfListQueryCompiled = new SqlServerCompiler().Compile(udfListQuery);

            var options = await _connection
                .QueryAsync<ListUdfOptionMappingModel>(udfListQueryCompiled.Sql, udfListQueryCompiled.NamedBindings);

            // Select is lazy, so each enumeration of the result rebuilds the list definitions from
            // the options already loaded.
            return baseResult.Select(b => AttachOptionsToUdfDefinitions(b, options));
        }

        /// <summary>
        /// Adds TotalItems to the option shape so the paged reader can receive the total count
        /// alongside each row.
        /// </summary>
        private class PagedListUdfOption : ListUdfOption, IPagedSql
        {
            public int TotalItems { get; set; } = 0;
        }

        /// <summary>
        /// Converts one flat paged row into the public model. It returns null for Id 0, decodes
        /// stored text with the codec its write path used, and builds the Udf list only from
        /// enabled definitions.
        /// </summary>
        private ExistingOrganization? ConvertOldOrganizationModelToNewModel(ExistingOrganizationOldUdf organization, IEnumerable<UdfDefinition> udfDefinitions)
        {
            if (organization.Id == 0)
            {
                return null;
            }

            // Contact display names are HTML-encoded here rather than decoded, unlike the other
            // text fields.
            var model = new ExistingOrganization()
            {
                Id = organization.Id,
                Name = LegacyEncoding.StringAsHtml.Decode(organization.Name),
                Udf = GetUdfs(organization, udfDefinitions),
                Email = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(organization.Email),
                ContactPerson = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(organization.ContactPerson),
                ContactUserNumber = organization.ContactUserNumber,
                ContactUserDisplayName = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Encode(organization.ContactUserDisplayName),
                SecondaryContactUserNumber = organization.SecondaryContactUserNumber,
                SecondaryContactUserDisplayName = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Encode(organization.SecondaryContactUserDisplayName),
                TertiaryContactUserNumber = organization.TertiaryContactUserNumber,
                TertiaryContactUserDisplayName = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Encode(organization.TertiaryContactUserDisplayName),
                Address1 = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(organization.Address1),
                Address2 = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(organization.Address2),
                City = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(organization.City),
                State = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(organization.State),
                Zip = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(organization.Zip),
                Phone = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(organization.Phone),
                WebAddress = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(organization.WebAddress),
                EmailDomain = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(organization.EmailDomain),
                IsInternal = organization.IsInternal,
                Note = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(organization.Note),
                SiteTitle = LegacyEncoding.StringAsHtml.Decode(organization.SiteTitle),
                ReplyToEmailName = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(organization.ReplyToEmailName),
                ReplyToEmailAddress = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(organization.ReplyToEmailAddress),
                ServiceLevel = organization.ServiceLevel,
                ServiceLevelId = organization.ServiceLevelId,
                ModifiedDate = organization.ModifiedDate,
                ModifiedByUserNumber = organization.ModifiedByUserNumber,
                CreatedBy = organization.CreatedBy,
                CreatedByUserNumber = organization.CreatedByUserNumber,
                CreatedDate = organization.CreatedDate
            };

            return model;
        }

        /// <summary>
        /// Combines the flat UDF fields with TotalItems for QueryPagedResourceAsync.
        /// </summary>
        private class PagedExistingOrganizationOldUdf : ExistingOrganizationOldUdf, IPagedSql
        {
            public int TotalItems { get; set; } = 0;
        }

        // Note: Sorry future me, it's really hard to read the parenthesis on these
        //       select blocks in VS Code
        private UdfDefinition AttachOptionsToUdfDefinitions(UdfDefinition b, IEnumerable<ListUdfOptionMappingModel> options)
        {
            if (b.Type != UdfType.List)
            {
                return b;
            }

            // Options are matched by their Udf column equal to the definition id. The filtering,
            // decoding and ordering are lazy and run each time Options is enumerated.
            return new ListUdfDefinition()
            {
                DisplayName = b.DisplayName,
                Type = b.Type,
                Id = b.Id,
                Options = options
                    .Where(o => o.Udf == b.Id)
                    .Select(o => new ListUdfOption()
                        {
                            DisplayOrder = o.DisplayOrder,
                            Id = o.Id,
                            Value = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(o.Value)
                        })
                    .OrderBy(o => o.DisplayOrder)
            };
        }

        /// <summary>
        /// An immutable triple of UDF id, settings name and type, used only by GetBaseUdfs.
        /// </summary>
        private class UdfReferenceModel
        {
            public OrganizationUdfMapping.UdfId Id { get; }
            public string Name { get; }
            public UdfType Type { get; }

            public UdfReferenceModel(OrganizationUdfMapping.UdfId id, string name, UdfType type)
            {
                Id = id;
                Name = name;
                Type = type;
            }
        }

        /// <summary>
        /// An option row that also records which UDF it belongs to, so options from the unioned
        /// lists can be grouped by definition id.
        /// </summary>
        private class ListUdfOptionMappingModel : ListUdfOption
        {
            /// <summary>
            /// Compared with UdfDefinition.Id to choose the options of each list definition.
            /// </summary>
            public int Udf { get; set; }
        }

        /// <summary>
        /// Holds one row from Parameters; Dapper fills these fields from the Name and Value
        /// aliases.
        /// </summary>
        private class Parameter
        {
            public string Name;
            public string Value;
        }

        /// <summary>
        /// Flat row shape with one field for each fixed UDF column, filled from the aliases in
        /// GetBaseOrganizationQuery before conversion.
        /// </summary>
        private class ExistingOrganizationOldUdf : ExistingOrganization
        {
            public string Text1;
            public string Text2;
            public string Text3;
            public string Text4;
            public string Text5;

            /// <summary>
            /// List fields hold the selected option id.
            /// </summary>
            public int List1;
            public int List2;
            public int List3;
            public int List4;
            public int List5;

            /// <summary>
            /// Date fields are non-nullable DateTime, so the row's date values land here as
            /// DateTime.
            /// </summary>
            public DateTime Date1;
            public DateTime Date2;
        }

        /// <summary>
        /// Builds the Udf collection in the order date, text, then list, passing the definitions so
        /// each helper can decide whether to include its value. Text values are decoded on the way
        /// in.
        /// </summary>
        private static IEnumerable<UserDefinedFieldValue>? GetUdfs(ExistingOrganizationOldUdf organization, IEnumerable<UdfDefinition> udfDefinitions)
        {
            var udfs = new List<UserDefinedFieldValue>();
            udfs.AddDateUdfToListIfEnabled(organization.Date1, udfDefinitions, (int)OrganizationUdfMapping.UdfId.Date1);
            udfs.AddDateUdfToListIfEnabled(organization.Date2, udfDefinitions, (int)OrganizationUdfMapping.UdfId.Date2);

            udfs.AddTextUdfToListIfEnabled(organization.Text1, udfDefinitions, (int)OrganizationUdfMapping.UdfId.Text1, LegacyEncoding.StringAsDoubledApostropheHtml.Decode);
            udfs.AddTextUdfToListIfEnabled(organization.Text2, udfDefinitions, (int)OrganizationUdfMapping.UdfId.Text2, LegacyEncoding.StringAsDoubledApostropheHtml.Decode);
            udfs.AddTextUdfToListIfEnabled(organization.Text3, udfDefinitions, (int)OrganizationUdfMapping.UdfId.Text3, LegacyEncoding.StringAsDoubledApostropheHtml.Decode);
            udfs.AddTextUdfToListIfEnabled(organization.Text4, udfDefinitions, (int)OrganizationUdfMapping.UdfId.Text4, LegacyEncoding.StringAsDoubledApostropheHtml.Decode);
            udfs.AddTextUdfToListIfEnabled(organization.Text5, udfDefinitions, (int)OrganizationUdfMapping.UdfId.Text5, LegacyEncoding.StringAsDoubledApostropheHtml.Decode);

            udfs.AddListUdfToListIfEnabled(organization.List1, udfDefinitions, (int)OrganizationUdfMapping.UdfId.List1);
            udfs.AddListUdfToListIfEnabled(organization.List2, udfDefinitions, (int)OrganizationUdfMapping.UdfId.List2);
            udfs.AddListUdfToListIfEnabled(organization.List3, udfDefinitions, (int)OrganizationUdfMapping.UdfId.List3);
            udfs.AddListUdfToListIfEnabled(organization.List4, udfDefinitions, (int)OrganizationUdfMapping.UdfId.List4);
            udfs.AddListUdfToListIfEnabled(organization.List5, udfDefinitions, (int)OrganizationUdfMapping.UdfId.List5);

            // Null entries are removed, so the returned list holds only real values and may be
            // empty.
            udfs.RemoveAll(u => u == null);

            return udfs;
        }

        /// <summary>
        /// Returns the UserID of the user with this number, or null when none matches. Patch uses
        /// it to resolve contact user numbers.
        /// </summary>
        private Task<string> GetUserIdFromNbr(int iid)
        {
            return _connection.ExecuteScalarAsync<string>("SELECT userId FROM Users WHERE UserNbr = @userNbr", new{userNbr = iid});
        }
    }
}
