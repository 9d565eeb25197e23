/*
 * Reads and writes multi-select list choices for one entity type, which the subclass fixes through
 * the constructor. A UDEntityData row links an entity to a field, and UDEntityData_MultiSelect
 * rows name the chosen list items of that link. Get and GetPaged list each item of the
 * multi-select fields with a flag telling whether it is chosen. GetSelectedListItems and
 * GetFilteredListItems reuse a join that yields only chosen items. SetSelectedItems replaces the
 * choices inside a transaction using two MERGE statements, the second of which depends on the id
 * the first returns.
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
    /// <summary>
    /// Multi-select list values of the entities other than issues (issue templates, scheduled issues),
    /// kept in UDEntityData / UDEntityData_MultiSelect and told apart by their entity type id.
    /// </summary>
    public abstract class EntityMultiSelectListRepositoryBase : DapperRepository, IMultiSelectListRepository
    {
        /// <summary>
        /// Key that marks a multi-select field. The read queries compare it with UDFields.UDFKeyID,
        /// and SetSelectedItems writes it into UDEntityData.FieldType when it creates a row.
        /// </summary>
        private const int _multiSelectFieldKeyId = 10;

        /// <summary>
        /// Entity type given by the subclass. Every query and the first MERGE restrict UDEntityData
        /// to it, so subclasses share the tables without touching each other's rows.
        /// </summary>
        private readonly int _entityTypeId;
        /// <summary>
        /// Used only by SetSelectedItems, so that its two MERGE statements commit or fail together.
        /// </summary>
        private readonly ITransactionManager _transactionManager;

        protected EntityMultiSelectListRepositoryBase(
            int entityTypeId,
            ITransactionManager transactionManager,
            IDbConnection connection,
            ILogger<DapperRepository> logger
            ) : base(connection, logger)
        {
            _entityTypeId = entityTypeId;
            _transactionManager = transactionManager;
        }

        /// <summary>
        /// Lists the matching items, sorted by filter.Sorts, with no paging.
        /// </summary>
        public async Task<IEnumerable<MultiSelectListItem>> Get(MultiSelectListItemFilter filter)
        {
            var sqlResult = Compile(GetBaseQuery(filter).Sort(filter.Sorts));

            return await _connection.QueryAsync<MultiSelectListItem>(sqlResult.Sql, sqlResult.NamedBindings);
        }

        /// <summary>
        /// Same rows as Get, with paging added. The identity transform returns the rows unchanged.
        /// </summary>
        public async Task<Paged<MultiSelectListItem>> GetPaged(MultiSelectListItemFilter filter)
        {
            var sqlResult = Compile(GetBaseQuery(filter).Sort(filter.Sorts).AddPaging(filter));

            return await _connection.QueryPagedResourceAsync<MultiSelectListItem>(sqlResult, p => p);
        }

        /// <summary>
        /// Wraps fieldId in an Equals IntFilter so the shared selected-items join can be reused.
        /// The result is the chosen items of one field for one entity, ordered by DisplayOrder and
        /// then DisplayName.
        /// </summary>
        public async Task<IEnumerable<ExistingListItem>> GetSelectedListItems(int fieldId, int entityId)
        {
            var query = GetSelectedItemsBaseQuery(new() { Type = Obverel.Domain.Models.Filters.FieldFilters.IntMatchType.Equals, Values = [fieldId] }, entityId)
                .Select("ud1.{UDListID AS Id, UDFieldsID AS FieldId, DisplayName, DisplayOrder, Active, ReferenceNbr AS ReferenceNumber, CreatedBy, CreatedDate, ModifiedBy, ModifiedDate}")
                .OrderBy("ud1.DisplayOrder", "ud1.DisplayName");

            var sqlResult = Compile(query);

            return await _connection.QueryAsync<ExistingListItem>(sqlResult.Sql, sqlResult.NamedBindings);
        }

        /// <summary>
        /// When shouldIgnoreActiveStatus is false, the caller's Active filter is dropped and the
        /// query keeps active items. With an entityId, it also keeps items already chosen for that
        /// entity even if they are inactive. For example, an inactive item chosen for entity 5 is
        /// returned, while an inactive item not chosen is not. When shouldIgnoreActiveStatus is
        /// true, there is no active condition and filter.Active applies as given.
        /// </summary>
        public async Task<Paged<ExistingListItem>> GetFilteredListItems(ListItemFilter filter, bool shouldIgnoreActiveStatus, int? entityId)
        {
            // Clearing Active changes the filter object the caller passed in, not a copy.
            if (!shouldIgnoreActiveStatus && filter.Active is not null)
            {
                _logger.LogWarning($"The Active filter was provided, but is ignored in this context. (Class: {nameof(EntityMultiSelectListRepositoryBase)}, Method: {nameof(GetFilteredListItems)})");
                filter.Active = null;
            }

            // The SelectedItems CTE is built only when entityId has a value; When runs its
            // callback only then, so .Value is read only in that case. The nested Where becomes
            // "Active is true OR UDListID in SelectedItems", and it stays empty when active status
            // is ignored.
            var query = new Query("UDFields AS u")
                .When(entityId is not null, t => t.With("SelectedItems", GetSelectedItemsBaseQuery(filter.FieldId, entityId!.Value).Select("ud1.UDListID")))
                .Join("UDListData AS ud", "u.UDFieldsID", "ud.UDFieldsID", "=")
                .Where(q => q
                    .When(!shouldIgnoreActiveStatus, t => t.WhereTrue("ud.Active"))
                    .When(entityId is not null && !shouldIgnoreActiveStatus, t => t.OrWhereIn("ud.UDListID", new Query("SelectedItems").Select("UDListID")))
                )
                .Select("ud.{UDListID AS Id, UDFieldsID AS FieldId, DisplayName, DisplayOrder, Active, ReferenceNbr AS ReferenceNumber, CreatedBy, CreatedDate, ModifiedBy, ModifiedDate}");

            // Narrows the query by the filter's fields, all compared on the ud columns.
            query
                .DefaultIntFilter(filter.Id, "ud.UDListID")
                .DefaultIntFilter(filter.FieldId, "ud.UDFieldsID")
                .DefaultStringFilter(filter.DisplayName, "ud.DisplayName")
                .DefaultIntFilter(filter.DisplayOrder, "ud.DisplayOrder")
                .DefaultBooleanFilter(filter.Active, "ud.Active")
                .DefaultIntFilter(filter.ReferenceNumber, "ud.ReferenceNbr")
                .DefaultStringFilter(filter.CreatedBy, "ud.CreatedBy")
                .DefaultStringFilter(filter.ModifiedBy, "ud.ModifiedBy");

            // Paging and then sorting are added before compiling.
            var sqlResult = Compile(query.AddPaging(filter).Sort(filter.Sorts));

            return await _connection.QueryPagedResourceAsync<ExistingListItem>(sqlResult, p => p);
        }

        /// <summary>
        /// Replaces the chosen items of one field on one entity. Returns the EntityDataId of the
        /// link row, or null when an empty set removed the link or there was nothing to remove.
        /// </summary>
        public async Task<int?> SetSelectedItems(int entityId, int udFieldId, ICollection<int> selectedListItemIds)
        {
            return await _transactionManager.PerformActionInTransactionAsync(async () =>
            {
                // The count picks the MERGE branch: zero means remove the link row, and more than
                // zero means keep or create it.
                var selectedItemCount = selectedListItemIds.Count;

                // No link and count above 0 inserts a link. An existing link with count above 0 is
                // updated by setting ValueList to NULL, which also makes OUTPUT return its id. An
                // existing link with count 0 is deleted, and OUTPUT gives NULL from INSERTED. No
                // link with count 0 outputs no row, so the scalar is null.
                var entityDataId = await _connection.ExecuteScalarAsync<int?>(
    @"MERGE INTO [UDEntityData] AS TARGET
                USING (SELECT * FROM (VALUES (@entityTypeId, @entityId, @udFieldId, @selectedItemCount)) AS s (EntityTypeId, EntityId, UdFieldId, SelectedItemCount)) AS SOURCE
                    ON [TARGET].[EntityTypeId] = [SOURCE].[EntityTypeId] AND [TARGET].[EntityId] = [SOURCE].[EntityId] AND [TARGET].[UDFieldsID] = [SOURCE].[UdFieldId]
                WHEN NOT MATCHED BY TARGET AND @selectedItemCount > 0 THEN INSERT
	                (EntityTypeId, EntityId, UDFieldsID, FieldType) VALUES (@entityTypeId, @entityId, @udFieldId, @multiSelectFieldKeyId)
                WHEN MATCHED AND @selectedItemCount > 0 THEN UPDATE SET
	                [ValueList] = NULL
                WHEN MATCHED AND @selectedItemCount = 0 THEN DELETE
                OUTPUT [INSERTED].[EntityDataId];",
                    new { entityTypeId = _entityTypeId, entityId, udFieldId, selectedItemCount, multiSelectFieldKeyId = _multiSelectFieldKeyId });

                // The item rows are synced only when a link row was kept or created.
                if (entityDataId != null)
                {
                    // Inserts pairs missing from the table and deletes this link's rows that are
                    // not in the list, leaving shared ones untouched. For example, existing {3, 7}
                    // and new {7, 9} insert 9, delete 3 and keep 7. The ids travel as an
                    // IntegerIDTable table-valued parameter with an ID column. The NOT MATCHED BY
                    // SOURCE clause is limited to @entityDataId so other links' rows survive.
                    await _connection.ExecuteAsync(
    @"MERGE INTO [UDEntityData_MultiSelect] AS TARGET
                USING (SELECT @entityDataId [EntityDataId], [ID] [UDListID] FROM @selectedListItemIds) AS SOURCE
	                ON [TARGET].[EntityDataId] = [SOURCE].[EntityDataId] AND [TARGET].[UdListItemId] = [SOURCE].[UDListID]
                WHEN NOT MATCHED BY TARGET THEN INSERT
	                (EntityDataId, UdListItemId) VALUES ([SOURCE].[EntityDataId], [SOURCE].[UDListID])
                WHEN NOT MATCHED BY SOURCE AND [TARGET].[EntityDataId] = @entityDataId THEN DELETE;",
                        new
                        {
                            entityDataId,
                            selectedListItemIds = selectedListItemIds.Select(n => new { ID = n }).ConvertToDataTable().AsTableValuedParameter("IntegerIDTable")
                        });
                }

                return entityDataId;
            });
        }

        /// <summary>
        /// The ListItems CTE lists each item of each multi-select field. It left-joins the link
        /// rows of this entity type (one entity if EntityId is set) and their choice rows.
        /// IsSelected is 1 when a choice row joined. Without an EntityId filter, an item appears
        /// once per link row of its field, with EntityId null and IsSelected 0 when there are none.
        /// Filtering in the outer query lets the computed aliases, such as IsSelected, be tested.
        /// </summary>
        private Query GetBaseQuery(MultiSelectListItemFilter filter)
        {
            var cteBase = new Query("UDFields AS u")
                .Join("UDListData AS ud", "u.UDFieldsID", "ud.UDFieldsID", "=")
                .LeftJoin("UDEntityData AS ude", j => j
                    .On("u.UDFieldsID", "ude.UDFieldsID", "=")
                    .Where("ude.EntityTypeId", _entityTypeId)
                    .DefaultIntFilter(filter.EntityId, "ude.EntityId")
                )
                .LeftJoin("UDEntityData_MultiSelect AS udms", j => j
                    .On("ude.EntityDataId", "udms.EntityDataId", "=")
                    .On("ud.UDListID", "udms.UdListItemId", "=")
                )
                .Select("u.UDFieldsID AS FieldId")
                .Select("ud.{UDListID AS Id, DisplayName, DisplayOrder}")
                .Select("ude.EntityId AS EntityId")
                .SelectRaw("IIF([udms].[EntityDataId] IS NULL, 0, 1) AS IsSelected")
                .Where("u.UDFKeyID", _multiSelectFieldKeyId);

            var query = new Query("ListItems AS li")
                .With("ListItems", cteBase)
                .Select("li.{Id, FieldId, DisplayName, DisplayOrder, EntityId, IsSelected}");

            // The DisplayName filter is skipped when all its values are null or empty, so blank
            // search text does not narrow the list.
            query
                .DefaultIntFilter(filter.Id, "Id")
                .DefaultIntFilter(filter.FieldId, "FieldId")
                .When(filter.DisplayName is not null && !filter.DisplayName.Values.All(string.IsNullOrEmpty), t => t
                    .DefaultStringFilter(filter.DisplayName, "DisplayName")
                )
                .DefaultFloatFilter(filter.DisplayOrder, "DisplayOrder")
                .DefaultBooleanFilter(filter.IsSelected, "IsSelected");

            return query;
        }

        /// <summary>
        /// Inner joins keep only items chosen for the entity. Joining ud1 on both the field id and
        /// the list id ensures the item belongs to that field. No columns are selected, so each
        /// caller adds its own.
        /// </summary>
        private Query GetSelectedItemsBaseQuery(Obverel.Domain.Models.Filters.FieldFilters.IntFilter fieldIdFilter, int entityId)
        {
            return new Query("UDFields AS u")
                .Join("UDEntityData AS ude", "u.UDFieldsID", "ude.UDFieldsID", "=")
                .Join("UDEntityData_MultiSelect AS udms", "ude.EntityDataId", "udms.EntityDataId", "=")
                .Join("UDListData AS ud1", j => j
                    .On("u.UDFieldsID", "ud1.UDFieldsID", "=")
                    .On("udms.UdListItemId", "ud1.UDListID", "=")
                )
                .Where("ude.EntityTypeId", _entityTypeId)
                .Where("ude.EntityId", entityId)
                .DefaultIntFilter(fieldIdFilter, "ude.UDFieldsID");
        }
    }
}
