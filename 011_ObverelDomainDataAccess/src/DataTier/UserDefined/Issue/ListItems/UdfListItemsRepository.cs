/*
 * Reads and writes list items of user-defined fields in the UDListData table, building SQL with
 * SqlKata and running it through Dapper on the injected connection. Search starts from
 * GetBaseQuery, which joins the parent field, task group and creating and modifying users, then
 * applies AddSimpleFilters through the advanced-filter extension and adds paging. Each row is
 * mapped by ConvertQueriedToViewUdfListItem, which decodes the names that AddSimpleFilters encodes
 * when filtering. DoesExist reuses Search, and the uniqueness checks query UDListData by parent
 * field and display name.
 */
using SqlKata;

using Obverel.Domain.Models.Filters;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Microsoft.Extensions.Logging;
using System.Data;
using Dapper;

using Obverel.Domain.DataAccess.Repository.UserDefined.Issue.ListItems.Interfaces;
using Obverel.Domain.Encoding;
using Obverel.Domain.Models;
using Obverel.Domain.Models.UserDefinedFields.Issue.ListItems;

using QueriedUdfListItem = Obverel.Domain.DataAccess.Models.Issues.QueriedUdfListItem;

namespace Obverel.Domain.DataAccess.Repository.UserDefined.Issue.ListItems;

public class UdfListItemsRepository : DapperRepository, IUdfListItemsRepository
{
    public UdfListItemsRepository(IDbConnection connection, ILogger<UdfListItemsRepository> logger) : base(connection, logger) { }

    /// <summary>
    /// Only DisplayOrder is listed as a sortable column, so this map is the sole source of column
    /// names for the paging clause.
    /// </summary>
    public async Task<Paged<ViewUdfListItem>> Search(AdvancedUdfListItemRootFilter rootFilter)
    {
        var sortColumnMappingDictionary = new Dictionary<UdfListItemSortOption, string>
        {
            [UdfListItemSortOption.DisplayOrder] = "DisplayOrder",
        };

        Query query = GetBaseQuery()
            .AddAdvancedFilter(rootFilter.Filter, AddSimpleFilters)
            .AddPaging(rootFilter, sortColumnMappingDictionary);

        SqlResult result = Compile(query);

        // Rows are read as PagedQueriedUdfListItem so the total count can travel with each row,
        // and each row is converted to the view model by ConvertQueriedToViewUdfListItem.
        Paged<ViewUdfListItem> pagedQueryUdfListItems =
            await _connection.QueryPagedResourceAsync
                                            <PagedQueriedUdfListItem, ViewUdfListItem>
                                            (result, ConvertQueriedToViewUdfListItem);

        // Builds a new Paged from the total and items of the paged result.
        var viewUdfListItems = new Paged<ViewUdfListItem>(
                                                        pagedQueryUdfListItems.TotalItems,
                                                        pagedQueryUdfListItems.Items);

        return viewUdfListItems;
    }

    /// <summary>
    /// Inserts one row and returns its new key: passing true to AsInsert makes SqlKata append a
    /// select of the generated identity, which ExecuteScalarAsync reads as an int. A null display
    /// order or reference number is stored as 0.
    /// </summary>
    public async Task<int> Create(CreateUdfListItem listItem, string initiatingUserId)
    {
        Query query = new Query("UDListData").AsInsert(new
            {
                UdfieldsId = listItem.ParentUserDefinedFieldIid,
                DisplayName = listItem.Name,
                DisplayOrder = listItem.DisplayOrder ?? 0,
                ReferenceNbr = listItem.ReferenceNumber ?? 0,
                Active = listItem.IsActive,
                TaskGroupIid = listItem.TaskGroupIid,
                CreatedBy = initiatingUserId
            }, true);

        SqlResult result = Compile(query);

        return await _connection.ExecuteScalarAsync<int>(result.Sql, result.NamedBindings);
    }

    /// <summary>
    /// Inserts all items in one multi-row INSERT statement; nothing is returned, so the new keys
    /// are not known to the caller.
    /// </summary>
    public async Task CreateMany(IEnumerable<CreateUdfListItem> listItems, string initiatingUserId)
    {
        // The order of these names must match the order of values in each row array below, since
        // SqlKata pairs them by position.
        string[] insertedColumnNames = { "DisplayName", "UDFieldsID", "Active", "DisplayOrder", "ReferenceNbr", "TaskGroupIid", "CreatedBy" };

        IEnumerable<object[]> insertedRows = listItems
                                                            .Select(li => new object[] {
                                                            li.Name,
                                                            li.ParentUserDefinedFieldIid,
                                                            li.IsActive,
                                                            li.DisplayOrder ?? 0,
                                                            li.ReferenceNumber ?? 0,
                                                            li.TaskGroupIid,
                                                            initiatingUserId
                                                            });

        Query query = new Query("UDListData")
            .AsInsert(columns: insertedColumnNames , values: insertedRows);

        SqlResult result = Compile(query);

        await _connection.ExecuteAsync(result.Sql, result.NamedBindings);
    }

    /// <summary>
    /// Overwrites the editable columns of the row whose UDListID equals listItem.Iid, writing
    /// DisplayOrder and ReferenceNumber as given and recording the initiating user as ModifiedBy.
    /// </summary>
    public async Task Update(UpdateUdfListItem listItem, string initiatingUserId)
    {
        Query query = new Query("UDListData").AsUpdate(new
        {
            DisplayName = listItem.Name,
            listItem.DisplayOrder,
            ReferenceNbr = listItem.ReferenceNumber,
            Active = listItem.IsActive,
            listItem.TaskGroupIid,
            ModifiedBy = initiatingUserId
        }).Where("UDListID",listItem.Iid);

        SqlResult result = Compile(query);

        await _connection.ExecuteAsync(result.Sql, result.NamedBindings);
    }

    /// <summary>
    /// The delete SQL is compiled by the base-class helper, which is given the key column and the
    /// initiating user for admin auditing.
    /// </summary>
    public async Task DeleteListData(int iid, string initiatingUserId)
    {
        Query query = new Query("UDListData").Where("UDListID", iid);
        SqlResult result = CompileDeleteForAdminAuditing(query, "UDListID", initiatingUserId);
        await _connection.ExecuteAsync(result.Sql, result.NamedBindings);
    }

    /// <summary>
    /// Removes issue values that point at the list item through their ValueList column.
    /// </summary>
    public async Task DeleteIssueData(int iid, string initiatingUserId)
    {
        Query query = new Query("UDIssueData").Where("ValueList", iid).AsDelete();
        SqlResult result = Compile(query);
        await _connection.ExecuteAsync(result.Sql, result.NamedBindings);
    }

    /// <summary>
    /// Runs Search with the given filter and compares the row total with the number of ids plus the
    /// number of nested filters. For example, a filter with three ids and no nested filters yields
    /// true when Search reports three or more rows.
    /// </summary>
    public async Task<bool> DoesExist(UdfListItemFilter filter)
    {
        var advancedUdfListItemRootFilter = new AdvancedUdfListItemRootFilter
        {
            Filter = filter
        };

        Paged<ViewUdfListItem> result = await Search(advancedUdfListItemRootFilter);

        // Null id values or null nested filters count as zero.
        int filterCount = (filter.Iid?.Values.Count ?? 0) + (filter.NestedFilters?.Count() ?? 0);

        return result.TotalItems >= filterCount;
    }

    /// <summary>
    /// No row with this name under this parent gives a null scalar, which Dapper reads as false, so
    /// the method returns true.
    /// </summary>
    public async Task<bool> IsUnique(int parentIid, string name)
    {

        Query query = new Query("UDListData")
                                .Where("UDFieldsID", parentIid)
                                .Where("DisplayName", name);

        SqlResult result = Compile(query);

        return !await _connection.ExecuteScalarAsync<bool>(result.Sql, result.NamedBindings);
    }

    /// <summary>
    /// Same check as the overload above, but the row with the given UDListID is excluded, so an
    /// item being renamed does not clash with itself.
    /// </summary>
    public async Task<bool> IsUnique(int iid, int parentIid, string name)
    {
            Query query = new Query("UDListData")
                .Where("UDFieldsID", parentIid)
                .Where("DisplayName", name)
                .WhereNot("UDListID", iid);

        SqlResult result = Compile(query);

        return !await _connection.ExecuteScalarAsync<bool>(result.Sql, result.NamedBindings);
    }

    /// <summary>
    /// Builds one query whose conditions are OR-ed pairs of parent field id and display name, so a
    /// single matching pair makes the result false. An empty list throws at listItems[0].
    /// </summary>
    public async Task<bool> AreUnique(List<KeyValuePair<int,string>> listItems)
    {
        Query query = new Query("UDListData").Where(new { UDFieldsID = listItems[0].Key, DisplayName = listItems[0].Value });

        if(listItems.Count > 1)
        {
            foreach (var listItem in listItems.Skip(1))
            {
                query.OrWhere((q) => q.Where(new { UDFieldsID = listItem.Key, DisplayName = listItem.Value }));
            }
        }

        SqlResult result = Compile(query);

        return !await _connection.ExecuteScalarAsync<bool>(result.Sql, result.NamedBindings);
    }

    /// <summary>
    /// Raw SQL with Dapper parameters; ModifiedDate is set from the database clock by GETDATE().
    /// </summary>
    public async Task SetActiveState(int id, bool isActive, string initiatingUserId)
    {
        string sql = @"UPDATE UDListData SET Active = @isActive, ModifiedBy = @initiatingUserId, ModifiedDate = GETDATE() WHERE UDListID = @id";

        await _connection.ExecuteAsync(sql, new { id, isActive, initiatingUserId });
    }

    /// <summary>
    /// Adds one condition per filter property, each joined by AND or OR as filter.IsOr selects.
    /// Referenced-entity filters match either the key column or the joined name column, with the
    /// search text encoded by the same legacy encoding the stored names use; the LI, UDF, TG, CU
    /// and MU aliases come from GetBaseQuery.
    /// </summary>
    protected static Query AddSimpleFilters(Query queryDefinition, UdfListItemFilter filter)
    {
        return queryDefinition
            .DefaultIntFilter(filter.Iid, "LI.UDListID", filter.IsOr)
            .AddReferencedEntityIntFilter(filter.ParentUserDefinedField, "LI.UdFieldsID", "UDF.DisplayName", LegacyEncoding.None.Encode, filter.IsOr)
            .DefaultStringFilter(filter.Name, "LI.DisplayName", filter.IsOr)
            .DefaultFloatFilter(filter.DisplayOrder, "LI.DisplayOrder", filter.IsOr)
            .DefaultIntFilter(filter.ReferenceNumber, "LI.ReferenceNbr", filter.IsOr)
            .DefaultBooleanFilter(filter.IsActive, "LI.Active", filter.IsOr)
            .AddReferencedEntityIntFilter(filter.TaskGroup, "LI.TaskGroupIid", "TG.TaskGroupDesc", LegacyEncoding.StringAsDoubledApostropheHtml.Encode, filter.IsOr)
            .AddReferencedEntityStringFilter(filter.CreatedByUser, "LI.CreatedBy", "CU.UserNbr", "CU.DisplayName", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Encode, filter.IsOr)
            .DefaultDateFilter(filter.CreatedDate, "LI.CreatedDate", filter.IsOr)
            .AddReferencedEntityStringFilter(filter.ModifiedByUser, "LI.ModifiedBy", "MU.UserNbr", "MU.DisplayName", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Encode, filter.IsOr)
            .DefaultDateFilter(filter.ModifiedDate, "LI.ModifiedDate", filter.IsOr);
    }

    /// <summary>
    /// Column aliases match the property names of QueriedUdfListItem so Dapper can map each row.
    /// Left joins keep list items whose parent field, task group or users are missing; the joined
    /// columns are then null.
    /// </summary>
    protected static Query GetBaseQuery()
    {
        Query query = new Query("UDListData AS LI").Select
        ("LI.UDListID AS Id",
        "LI.UDFieldsID AS ParentUserDefinedFieldIid",
        "UDF.DisplayName AS ParentUserDefinedFieldName",
        "LI.DisplayName AS Name",
        "LI.DisplayOrder",
        "LI.ReferenceNbr AS ReferenceNumber",
        "LI.Active AS IsActive",
        "LI.TaskGroupIid",
        "TG.TaskGroupDesc AS TaskGroupName",
        "LI.CreatedBy AS CreatedByUserId",
        "CU.UserNbr AS CreatedByUserIid",
        "CU.DisplayName AS CreatedByUserName",
        "LI.CreatedDate",
        "LI.ModifiedBy AS ModifiedByUserId",
        "MU.UserNbr AS ModifiedByUserIid",
        "MU.DisplayName AS ModifiedByUserName",
        "LI.ModifiedDate")
            .LeftJoin("UDFields as UDF", "LI.UDFieldsID","UDF.UDFieldsID","=")
            .LeftJoin("TaskGroups as TG", "LI.TaskGroupIid", "TG.TaskGroupID", "=")
            .LeftJoin("Users AS CU", "LI.CreatedBy", "CU.UserID", "=")
            .LeftJoin("Users AS MU", "LI.ModifiedBy", "MU.UserID", "=");

        return query;
    }

    /// <summary>
    /// Rows with an Id below 1 convert to null. TaskGroup is null when TaskGroupIid is null, and
    /// each user reference is null when its user id is null or empty; otherwise names are decoded
    /// with the encoding used for that column in AddSimpleFilters.
    /// </summary>
    protected ViewUdfListItem? ConvertQueriedToViewUdfListItem(QueriedUdfListItem queried)
    {
        if (queried.Id < 1)
        {
            return null;
        }

        var viewUdfListItem = new ViewUdfListItem
        {
            Iid = queried.Id,
            ParentUserDefinedField = new ReferencedEntityIntId
            {
                Id = queried.ParentUserDefinedFieldIid,
                Iid = queried.ParentUserDefinedFieldIid,
                Name = queried.ParentUserDefinedFieldName
            },
            Name = queried.Name,
            DisplayOrder = queried.DisplayOrder,
            ReferenceNumber = queried.ReferenceNumber,
            IsActive = queried.IsActive,
            TaskGroup = queried.TaskGroupIid == null ? null :
            new ReferencedEntityIntId
            {
                Id = (int)queried.TaskGroupIid,
                Iid = (int)queried.TaskGroupIid,
                Name = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(queried.TaskGroupName!),
            },
            CreatedByUser = string.IsNullOrEmpty(queried.CreatedByUserId) ? null :
            new ReferencedEntityStringId
            {
                Id = queried.CreatedByUserId,
                Iid = queried.CreatedByUserIid,
                Name = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Decode(queried.CreatedByUserName!),
            },
            CreatedDate = queried.CreatedDate,
            ModifiedByUser = string.IsNullOrEmpty(queried.ModifiedByUserId) ? null :
            new ReferencedEntityStringId
            {
                Id = queried.ModifiedByUserId,
                Iid = queried.ModifiedByUserIid,
                Name = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Decode(queried.ModifiedByUserName!),
            },
            ModifiedDate = queried.ModifiedDate
        };

        return viewUdfListItem;
    }

    /// <summary>
    /// Adds the TotalItems column expected by IPagedSql to the queried row type, so the paged query
    /// can report the overall count.
    /// </summary>
    protected class PagedQueriedUdfListItem : QueriedUdfListItem, IPagedSql
    {
        public int TotalItems { get; set; }
    }

}
