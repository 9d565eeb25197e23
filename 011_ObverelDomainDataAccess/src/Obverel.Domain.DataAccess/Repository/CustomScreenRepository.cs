/*
 * Reads and maintains issue-form screens, the field rows placed on them and the field definitions
 * those rows point to, using SqlKata queries compiled by the base class and run through Dapper.
 * Screen reads first load the forms, then fetch the fields for every returned screen id in one
 * batched query and attach them to each form in memory. The active state is stored inverted in
 * Inactive and flipped with XOR when read. User-defined field writes insert a definition, then a
 * data row on screen 1 at the next display order. DeleteOrphanedIssueFormData removes data rows
 * left without a definition, such as those left by DeleteUserDefinedFieldFromIssueForms.
 */
using Dapper;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Models;
using Obverel.Domain.DataAccess.Models.IssueHub;
using Obverel.Domain.DataAccess.Repository.Common.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.IssueForm;
using Obverel.Domain.Models.UserDefinedFields;
using Microsoft.Extensions.Logging;
using SqlKata;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using UdfType = Obverel.Domain.Models.UserDefinedFields.UdfType;

namespace Obverel.Domain.DataAccess.Repository
{
    public class CustomScreenRepository : DapperRepository, ICustomScreenRepository, IActivatable
    {
        public CustomScreenRepository(IDbConnection connection, ILogger<CustomScreenRepository> logger) : base(connection, logger) { }

        public async Task<ViewIssueForm> GetDefault()
        {
            // The inner join keeps only the screen whose id equals the value of the
            // CustomScreenDefault parameter row. XOR with 1 turns Inactive into Active, e.g.
            // Inactive 1 gives Active 0.
            var defaultFormQuery = new Query("CustomScreens as cs")
                .Select(
                    "cs.CustomScreenID AS Id",
                    "cs.CustomScreen AS Name"
                )
                .SelectRaw("[cs].[Inactive]^1 AS Active")
                .Join("Parameters as p", q => q.WhereColumns("p.ParameterValue", "=", "cs.CustomScreenID")
                    .Where("Parameter", "CustomScreenDefault"), "inner join");

            var query = Compile(defaultFormQuery);

            // QuerySingleOrDefaultAsync throws if the join matches more than one screen.
            var form = await _connection.QuerySingleOrDefaultAsync<ViewIssueForm>(query.Sql, (Dictionary<string, object>)query.NamedBindings);
            var result = form;

            // Fields come from a separate query for this one form id and are then narrowed by
            // FormId to the same id.
            var fieldTask = GetFieldsForForms(new List<int> { result.Id });
            var fields = await fieldTask;
            result.Fields = fields.Where(x => x.FormId == result.Id);

            return result;
        }

        /// <summary>
        /// Adds TotalItems to the form shape so each paged row can carry the total match count,
        /// which QueryPagedResourceAsync reads from the first row.
        /// </summary>
        private class PagedViewIssueForm : ViewIssueForm, IPagedSql
        {
            public int TotalItems { get; set; }
        }

        public async Task<Paged<ViewIssueForm>?> Search(AdvancedIssueFormRootFilter filter)
        {
            // The advanced filter hands each simple condition to AddSimpleFilters, and paging is
            // added after filtering.
            var SqlQuery = new Query("CustomScreens as cs")
                .Select(
                    "cs.CustomScreenID AS Id",
                    "cs.CustomScreen AS Name"
                )
                .SelectRaw("[cs].[Inactive]^1 AS Active")
                .AddAdvancedFilter(filter.Filter, AddSimpleFilters)
                .AddPaging(filter);
            var query = Compile(SqlQuery);

            // Rows that are null or have Id 0 are dropped by DecodeAndFilterPagedSqlResultData,
            // while the total still comes from the first raw row.
            var results = await _connection.QueryPagedResourceAsync<PagedViewIssueForm, ViewIssueForm>(query, DecodeAndFilterPagedSqlResultData);

            // All fields for the page come from one query and are materialized, so the per-form
            // Where below filters an in-memory list instead of re-running SQL.
            var fields = (await GetFieldsForForms(results.Items.Select(x => x.Id))).ToList();

            foreach (var form in results.Items)
            {
                form.Fields = fields.Where(x => x.FormId == form.Id);
            }

            return new Paged<ViewIssueForm>(results.TotalItems, results.Items);
        }

        public async Task<int> GetIssueFormIidForIssueType(int issueTypeIid)
        {
            // TRY_PARSE yields NULL instead of failing when the parameter value is not an integer.
            var subquery = new Query("Parameters as p")
                .SelectRaw("TRY_PARSE([p].[ParameterValue] AS INT) as DefaultID")
                .Where("p.Parameter", "CustomScreenDefault");
            // The CASE falls back to the default screen when the issue type has no screen (NULL,
            // coalesced to 0) or its screen is inactive. For example, a type pointing at an
            // inactive screen 5 returns the default id. OUTER APPLY with no join condition
            // attaches the default id to each row. Inactive issue types are excluded, and for them
            // QueryFirstOrDefaultAsync returns 0.
            var SqlQuery = new Query("IssueTypes as it")
                .SelectRaw(@"CASE 
                    WHEN COALESCE([cs].[CustomScreenID], 0) = 0 OR [cs].[Inactive] = 1 THEN [dq].[DefaultID]
                    ELSE [cs].[CustomScreenID]
                END")
                .LeftJoin("CustomScreens as cs", "cs.CustomScreenID", "it.CustomScreenID", "=")
                .Join(subquery.As("dq"), j => j, "OUTER APPLY")
                .WhereRaw("COALESCE([it].[Inactive],0) = 0 ")
                .Where("it.IssueTypeID", issueTypeIid);
            var query = Compile(SqlQuery);
            return await _connection.QueryFirstOrDefaultAsync<int>(query.Sql, new Dictionary<string, object>(query.NamedBindings));
        }

        public async Task<bool> SetActiveStatus(int id, bool isActive, string initiatingUserId)
        {
            // Stores the requested state inverted in Inactive and stamps the modifying user and
            // local time.
            var SqlQuery = new Query("CustomScreens")
                .AsUpdate(new { Inactive = !isActive, LastModifiedBy = initiatingUserId, LastModifiedDate = DateTime.Now })
                .Where("CustomScreenID", id);
            var query = Compile(SqlQuery);
            await _connection.ExecuteAsync(query.Sql, (Dictionary<string, object>)query.NamedBindings);

            // Reads the state back instead of echoing isActive. XOR flips Inactive, so the caller
            // gets the Active value actually stored.
            var SqlQueryActive = new Query("CustomScreens")
                .SelectRaw("1 ^ Inactive")
                .Where("CustomScreenID", id);
            var queryActive = Compile(SqlQueryActive);
            return await _connection.ExecuteScalarAsync<bool>(queryActive.Sql, (Dictionary<string, object>)queryActive.NamedBindings);
        }

        /// <summary>
        /// Returns null for null rows and rows with Id 0. The paged extension then removes these
        /// nulls from the item list.
        /// </summary>
        private static ViewIssueForm? DecodeAndFilterPagedSqlResultData(PagedViewIssueForm pagedIssueView)
        {
            if (pagedIssueView == null || pagedIssueView.Id == 0)
            {
                return null;
            }

            return pagedIssueView;
        }

        /// <summary>
        /// Only the Id criterion is applied here, as an integer filter on cs.CustomScreenID, with
        /// IsOr passed through to DefaultIntFilter.
        /// </summary>
        private static Query AddSimpleFilters(Query query, AdvancedIssueFormFilter filter, Query baseQuery)
        {
            return query.DefaultIntFilter(filter.Id, "cs.CustomScreenID", filter.IsOr);
        }

        private async Task<IEnumerable<ViewIssueFormField>> GetFieldsForForms(IEnumerable<int> formIds)
        {
            // Joins each screen field row to its definition so one query returns the layout data
            // (order and required flags) together with the field's name and user-defined field
            // keys. WhereIn limits the result to the given screens.
            var SqlQuery = new Query("CustomScreenFieldData as csfd")
                .Select(
                    "csfd.CustomScreenFieldDataID AS Id",
                    "csfd.CustomScreenID AS FormId",
                    "csfd.DisplayOrder AS DisplayOrder",
                    "csfd.Required AS Required",
                    "csfd.RequiredOnClose AS RequiredOnClose",
                    "csf.FieldName AS Name",
                    "csf.CustomScreenFieldDefinitionID AS FieldId",
                    "csf.UDFieldsId as UDFId",
                    "csf.UDFKeyID as UDFKeyId"
                )
                .Join("CustomScreenFieldDefinitions as csf", "csf.CustomScreenFieldDefinitionID", "csfd.CustomScreenFieldId", "=", "inner join")
                .WhereIn("csfd.CustomScreenID", formIds);
            var (sql, parms) = Compile(SqlQuery);
            return await _connection.QueryAsync<ViewIssueFormField>(sql, parms);
        }

        public async Task<IEnumerable<PresenceOfFieldsOnIssuesCustomScreen>> GetFieldPresenceForIssueTypes(IEnumerable<int> issueTypeIds)
        {
            // Builds a table-valued parameter with ID and SmallIntValue columns, both filled with
            // the same issue type id in each row. A duplicate id produces a duplicate row.
            var paramTable = new DataTable();
            paramTable.Columns.Add("ID", typeof(int));
            paramTable.Columns.Add("SmallIntValue", typeof(int));
            foreach (var entry in issueTypeIds)
            {
                paramTable.Rows.Add(entry, entry);
            }

            var parameters = new DynamicParameters();
            parameters.Add("issueTypes", paramTable.AsTableValuedParameter());
            return await _connection.QueryAsync<PresenceOfFieldsOnIssuesCustomScreen>("GetFieldPresenceForIssueTypes"
                , parameters, commandType: CommandType.StoredProcedure);
        }

        public async Task<CustomScreen?> GetById(int id)
        {
            // Non-positive ids return null without querying; a missing row also gives null.
            if (id <= 0)
            {
                return null;
            }
            var query = @"
                    SELECT CustomScreenID AS Id, CustomScreen AS Name
                        FROM CustomScreens
                        WHERE CustomScreenID = @id
                ";

            return await _connection.QueryFirstOrDefaultAsync<CustomScreen>(
                query,
                new { id = id }
            );
        }

        public Task<int> InsertUserDefinedFieldDefinition(int userDefinedFieldIid, UdfType udfType, string displayName, string initiatingUserId)
        {
            // AsInsert with returnId true makes the compiled SQL return the new identity, which
            // ExecuteScalarAsync reads as the new definition id. The UdfType is stored as its
            // integer value.
            var udfDefinitionQuery = new Query("CustomScreenFieldDefinitions")
                .AsInsert(new
                {
                    FieldName = displayName,
                    UDFieldsID = userDefinedFieldIid,
                    UDFKeyID = (int)udfType,
                    VendorField = false,
                    Hidden = false,
                    CanBeHidden = true,
                    CreatedBy = initiatingUserId
                }, true);

            var query = Compile(udfDefinitionQuery);
            return _connection.ExecuteScalarAsync<int>(query.Sql, (Dictionary<string, object>)query.NamedBindings);
        }

        public async Task<int> InsertUserDefinedFieldFormData(int issueFormFieldIid, int displayOrder, string initiatingUserId)
        {
            // Links a field definition to screen 1, the same screen
            // GetNextDisplayOrderOnDefaultIssueForm reads, and returns the new row's identity.
            var udfDefinitionQuery = new Query("CustomScreenFieldData")
                .AsInsert(new
                {
                    CustomScreenID = 1,
                    CustomScreenFieldId = issueFormFieldIid,
                    DisplayOrder = displayOrder,
                    Required = false,
                    CreatedBy = initiatingUserId
                }, true);

            var query = Compile(udfDefinitionQuery);
            return await _connection.ExecuteScalarAsync<int>(query.Sql, (Dictionary<string, object>)query.NamedBindings);
        }

        public async Task UpdateUserDefinedFieldDisplayName(int userDefinedIid, string displayName, string initiatingUserId)
        {
            // Renames every definition row carrying this UDFieldsID.
            var SqlQuery = new Query("CustomScreenFieldDefinitions")
                .AsUpdate(new { FieldName = displayName, LastModifiedBy = initiatingUserId })
                .Where("UDFieldsID", userDefinedIid);
            var query = Compile(SqlQuery);
            await _connection.ExecuteAsync(query.Sql, (Dictionary<string, object>)query.NamedBindings);
        }

        public async Task<int> GetNextDisplayOrderOnDefaultIssueForm()
        {
            // Takes MAX plus one, so a highest order of 7 gives 8. With no rows, MAX returns NULL,
            // which Dapper maps to 0, giving 1.
            var SqlQuery = new Query("CustomScreenFieldData")
                .Where("CustomScreenID", 1)
                .SelectRaw("MAX(DisplayOrder)");
            var query = Compile(SqlQuery);
            return (await _connection.ExecuteScalarAsync<int>(query.Sql, (Dictionary<string, object>)query.NamedBindings)) + 1;
        }

        public async Task DeleteUserDefinedFieldFromIssueForms(int userDefinedFieldIid, string initiatingUserId)
        {
            // Deletes by UDFieldsID through the base's auditing delete compile, keyed on
            // CustomScreenFieldDefinitionID. Data rows that referenced these definitions remain
            // until DeleteOrphanedIssueFormData runs.
            var SqlQuery = new Query("CustomScreenFieldDefinitions")
                .Where("UDFieldsID", userDefinedFieldIid)
                .AsDelete();
            var query = CompileDeleteForAdminAuditing(SqlQuery, "CustomScreenFieldDefinitionID", initiatingUserId);
            await _connection.ExecuteAsync(query.Sql, (Dictionary<string, object>)query.NamedBindings);
        }

        public async Task DeleteOrphanedIssueFormData(string initiatingUserId)
        {
            // Deletes field data rows whose CustomScreenFieldID matches no remaining definition.
            var SqlQuery = new Query("CustomScreenFieldData")
                .WhereNotIn("CustomScreenFieldID"
                , new Query("CustomScreenFieldDefinitions").Select("CustomScreenFieldDefinitionID"))
                .AsDelete();
            var query = CompileDeleteForAdminAuditing(SqlQuery, "CustomScreenFieldDataID", initiatingUserId);
            await _connection.ExecuteAsync(query.Sql, (Dictionary<string, object>)query.NamedBindings);
        }
    }
}
