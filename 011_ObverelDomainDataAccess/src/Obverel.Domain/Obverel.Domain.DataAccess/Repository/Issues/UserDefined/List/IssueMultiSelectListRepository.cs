/*
 * Reads and writes the multi-select list values attached to issues, building SqlKata queries that
 * are compiled and run through Dapper on the injected connection. The read methods reuse
 * GetBaseQuery or GetSelectedItemsBaseQuery and differ only in projection, sorting and paging.
 * SetSelectedItems writes in two steps inside one transaction. First a MERGE on UDIssueData
 * creates, keeps or removes the row for the issue and field. Only when that yields an id does a
 * second MERGE bring UDIssueData_MultiSelect into line with the chosen item ids.
 */
using Dapper;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.Issues.UserDefined.List.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue.UserDefined.List;
using Obverel.Domain.Transactions;
using Microsoft.Extensions.Logging;
using SqlKata;
using System.Data;

namespace Obverel.Domain.DataAccess.Repository.Issues.UserDefined.List
{
    public class IssueMultiSelectListRepository : DapperRepository, IIssueMultiSelectListRepository
    {
        private readonly ITransactionManager _transactionManager;

        public IssueMultiSelectListRepository(
            ITransactionManager transactionManager,
            IDbConnection connection,
            ILogger<IssueMultiSelectListRepository> logger
            ) : base(connection, logger)
        {
            _transactionManager = transactionManager;
        }

        public async Task<IEnumerable<MultiSelectListItem>> Get(MultiSelectListItemFilter filter)
        {
            var query = GetBaseQuery(filter)
                .Sort(filter.Sorts);

            var sqlResult = Compile(query);

            return await _connection.QueryAsync<MultiSelectListItem>(
                sqlResult.Sql,
                sqlResult.NamedBindings
                );
        }

        public async Task<Paged<MultiSelectListItem>> GetPaged(MultiSelectListItemFilter filter)
        {
            var query = GetBaseQuery(filter)
                .Sort(filter.Sorts)
                .AddPaging(filter);

            var sqlResult = Compile(query);

            return await _connection.QueryPagedResourceAsync<MultiSelectListItem>(sqlResult, p => p);
        }

        public async Task<IEnumerable<ExistingListItem>> GetSelectedListItems(int fieldId, int entityId)
        {
            // The single field id is wrapped in an Equals IntFilter so the filter-based base query
            // can be reused, and only items actually selected for the entity are returned, ordered
            // by DisplayOrder and then DisplayName.
            var query = GetSelectedItemsBaseQuery(new() { Type = Obverel.Domain.Models.Filters.FieldFilters.IntMatchType.Equals, Values = [fieldId] }, entityId)
                .Select("ud1.{UDListID AS Id, UDFieldsID AS FieldId, DisplayName, DisplayOrder, Active, ReferenceNbr AS ReferenceNumber, CreatedBy, CreatedDate, ModifiedBy, ModifiedDate}")
                .OrderBy("ud1.DisplayOrder", "ud1.DisplayName");

            var sqlResult = Compile(query);

            return await _connection.QueryAsync<ExistingListItem>(
                sqlResult.Sql,
                sqlResult.NamedBindings
                );
        }

        public async Task<Paged<ExistingListItem>> GetFilteredListItems(ListItemFilter filter, bool shouldIgnoreActiveStatus, int? entityId)
        {
            // When active status is enforced, a caller-supplied Active filter is cleared so it
            // cannot conflict with the built-in rule below, which admits active items plus items
            // the entity already has selected.
            if (!shouldIgnoreActiveStatus && filter.Active is not null)
            {
                _logger.LogWarning($"The Active filter was provided, but is ignored in this context. (Class: {nameof(EntityMultiSelectListRepositoryBase)}, Method: {nameof(GetFilteredListItems)})");
                filter.Active = null;
            }

            var query = new Query("UDFields AS u")
                .When(entityId is not null, t => t.With("SelectedItems", GetSelectedItemsBaseQuery(filter.FieldId, entityId!.Value).Select("ud1.UDListID")))
                .Join("UDListData AS ud", "u.UDFieldsID", "ud.UDFieldsID", "=")
                .Where(q => q
                    .When(!shouldIgnoreActiveStatus, t => t
                        .WhereTrue("ud.Active")
                    )
                    .When(entityId is not null && !shouldIgnoreActiveStatus, t => t
                        .OrWhereIn("ud.UDListID", new Query("SelectedItems").Select("UDListID"))
                    )
                )
                .Select("ud.{UDListID AS Id, UDFieldsID AS FieldId, DisplayName, DisplayOrder, Active, ReferenceNbr AS ReferenceNumber, CreatedBy, CreatedDate, ModifiedBy, ModifiedDate}");

            ApplyListItemFilters(query, filter);

            var sqlResult = Compile(query
                .AddPaging(filter)
                .Sort(
                    filter.Sorts
                    )
                );

            return await _connection.QueryPagedResourceAsync<ExistingListItem>(
                sqlResult,
                p => p
                );
        }

        public async Task<int?> SetSelectedItems(int entityId, int udFieldId, ICollection<int> selectedListItemIds)
        {
            // Both MERGE statements run in one transaction, so a failure in the item sync also
            // undoes the change to the UDIssueData row.
            return await _transactionManager.PerformActionInTransactionAsync(async () =>
            {
                var issueDataId = await SetUdIssueData(entityId, udFieldId, selectedListItemIds);

                // A null id means no UDIssueData row was inserted or updated, for example when an
                // empty selection deletes the row, so the item sync is skipped. Selecting items 3
                // and 5 for a new issue inserts the row, returns its IssueDataID and then adds two
                // item rows.
                if (issueDataId != null)
                {
                    await SetUdIssueDataMultiSelectItems(issueDataId.Value, selectedListItemIds);
                }

                return issueDataId;
            });
        }

        private static Query GetBaseQuery(MultiSelectListItemFilter filter)
        {
            // Lists every item of fields whose UDFKeyID is 10. The entity filter sits inside the
            // left join, so items the entity has no data for still appear, with a null EntityId
            // and IsSelected 0. IsSelected becomes 1 only when a matching UDIssueData_MultiSelect
            // row exists.
            var cteBase = new Query("UDFields AS u")

                .Join("UDListData AS ud", "u.UDFieldsID", "ud.UDFieldsID", "=")
                .LeftJoin("UDIssueData AS udi", j => j
                    .On("u.UDFieldsID", "udi.UDFieldsID", "=")
                    .DefaultIntFilter(filter.EntityId, "udi.IssueNbr")
                )
                .LeftJoin("UDIssueData_MultiSelect AS udms", j => j
                    .On("udi.IssueDataID", "udms.IssueDataId", "=")
                    .On("ud.UDListID", "udms.UdListItemId", "=")
                )

                .Select("u.UDFieldsID AS FieldId")

                .Select("ud.{UDListID AS Id, DisplayName, DisplayOrder}")
                .Select("udi.IssueNbr AS EntityId")
                .SelectRaw("IIF([udms].[Id] IS NULL, 0, 1) AS IsSelected")

                .Where("u.UDFKeyID", 10);

            // Wrapping the joins in the ListItems CTE lets ApplyFilters and sorting use the plain
            // aliases Id, FieldId and IsSelected, including the computed IsSelected value.
            var query = new Query("ListItems AS li")

                .With("ListItems", cteBase)

                .Select("li.{Id, FieldId, DisplayName, DisplayOrder, EntityId, IsSelected}");

            ApplyFilters(query, filter);

            return query;
        }

        /// <summary>
        /// Inner joins keep only items recorded as selected for the entity. Joining UDListData on
        /// both field id and item id ensures each selected item belongs to the same field.
        /// </summary>
        private static Query GetSelectedItemsBaseQuery(Obverel.Domain.Models.Filters.FieldFilters.IntFilter fieldIdFilter, int entityId)
        {
            return new Query("UDFields AS u")

                .Join("UDIssueData AS ud", "u.UDFieldsID", "ud.UDFieldsID", "=")
                .Join("UDIssueData_MultiSelect AS udms", "ud.IssueDataID", "udms.IssueDataId", "=")
                .Join("UDListData AS ud1", j => j
                    .On("u.UDFieldsID", "ud1.UDFieldsID", "=")
                    .On("udms.UdListItemId", "ud1.UDListID", "=")
                )

                .Where("ud.IssueNbr", entityId)
                .DefaultIntFilter(fieldIdFilter, "ud.UDFieldsID");
        }

        private async Task<int?> SetUdIssueData(int issueNumber, int udFieldsId, IEnumerable<int> selectedListItemIds)
        {
            // The count decides the MERGE branch. With a count above zero a missing row is
            // inserted with UDFKeyID 10, the same value GetBaseQuery requires, and an existing row
            // has ValueList cleared. With a count of zero an existing row is deleted.
            var selectedItemCount = selectedListItemIds.Count();

            // OUTPUT INSERTED.IssueDataID gives the id for both insert and update, and null for
            // delete. When no branch fires there is no row, so the scalar is null.
            return await _connection.ExecuteScalarAsync<int?>(

    @"MERGE INTO [UDIssueData] AS TARGET
                USING (SELECT * FROM (VALUES (@issueNumber, @udFieldsId, @selectedItemCount)) AS s (IssueNumber, UdFieldId, SelectedItemCount)) AS SOURCE ON [TARGET].[IssueNbr] = [SOURCE].[IssueNumber] AND [TARGET].[UDFieldsID] = [SOURCE].[UdFieldId]
                WHEN NOT MATCHED BY TARGET AND @selectedItemCount > 0 THEN INSERT
	                (IssueNbr, UDFieldsID, UDFKeyID) VALUES (@issueNumber, @udFieldsId, 10)
                WHEN MATCHED AND @selectedItemCount > 0 THEN UPDATE SET
	                [ValueList] = NULL
                WHEN MATCHED AND @selectedItemCount = 0 THEN DELETE
                OUTPUT [INSERTED].[IssueDataID];",

                new
                {
                    issueNumber,
                    udFieldsId,
                    selectedItemCount
                });
        }

        private async Task SetUdIssueDataMultiSelectItems(int issueDataId, IEnumerable<int> selectedListItemIds)
        {
            // The ids become a one-column ID table sent as the IntegerIDTable table-valued
            // parameter, so any number of ids goes in a single call.
            var selectedListItemIdDataTable = selectedListItemIds.Select(n => new { ID = n }).ConvertToDataTable();

            // Pairs missing from the table are inserted. The extra IssueDataId condition on NOT
            // MATCHED BY SOURCE confines deletion to this issue's rows; without it, every other
            // issue's selections would count as unmatched and be deleted.
            await _connection.ExecuteAsync(
    @"MERGE INTO [UDIssueData_MultiSelect] AS TARGET
                USING (SELECT @issueDataId [IssueDataId], [ID] [UDListID] FROM @selectedListItemIds) AS SOURCE
	                ON [TARGET].[IssueDataId] = [SOURCE].[IssueDataId] AND [TARGET].[UdListItemId] = [SOURCE].[UDListID]
                WHEN NOT MATCHED BY TARGET THEN INSERT
	                (IssueDataId, UdListItemId) VALUES ([SOURCE].[IssueDataId], [SOURCE].[UDListID])
                WHEN NOT MATCHED BY SOURCE AND [TARGET].[IssueDataId] = @issueDataId THEN DELETE;",

                new
                {
                    issueDataId,
                    selectedListItemIds = selectedListItemIdDataTable.AsTableValuedParameter("IntegerIDTable")
                });
        }

        /// <summary>
        /// Filters target the CTE aliases. A DisplayName filter whose values are all null or empty,
        /// or which has no values at all, is skipped rather than applied.
        /// </summary>
        private static void ApplyFilters(Query query, MultiSelectListItemFilter filter)
        {
            query
                .DefaultIntFilter(filter.Id, "Id")
                .DefaultIntFilter(filter.FieldId, "FieldId")
                .When(filter.DisplayName is not null && !filter.DisplayName.Values.All(string.IsNullOrEmpty), t => t
                    .DefaultStringFilter(filter.DisplayName, "DisplayName")
                )
                .DefaultFloatFilter(filter.DisplayOrder, "DisplayOrder")
                .DefaultBooleanFilter(filter.IsSelected, "IsSelected");
        }

        /// <summary>
        /// Filters target the raw UDListData columns, because GetFilteredListItems queries the
        /// tables directly without a wrapping CTE.
        /// </summary>
        private static void ApplyListItemFilters(Query query, ListItemFilter filter)
        {
            query
                .DefaultIntFilter(filter.Id, "ud.UDListID")
                .DefaultIntFilter(filter.FieldId, "ud.UDFieldsID")
                .DefaultStringFilter(filter.DisplayName, "ud.DisplayName")
                .DefaultIntFilter(filter.DisplayOrder, "ud.DisplayOrder")
                .DefaultBooleanFilter(filter.Active, "ud.Active")
                .DefaultIntFilter(filter.ReferenceNumber, "ud.ReferenceNbr")
                .DefaultStringFilter(filter.CreatedBy, "ud.CreatedBy")
                .DefaultStringFilter(filter.ModifiedBy, "ud.ModifiedBy");
        }
    }
}
