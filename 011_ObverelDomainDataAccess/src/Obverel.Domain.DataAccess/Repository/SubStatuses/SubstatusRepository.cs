/*
 * Reads and writes substatus rows through SqlKata queries run with Dapper, storing names encoded
 * and decoding them on the way out. Search builds a base select, adds the caller's filters and
 * paging, and maps each row through a decode transform; GetById reuses Search. Create and Update
 * encode the name and stamp the user and local time, Delete passes the removed keys to an audit
 * procedure, and the count queries check existence and name uniqueness against the encoded name.
 */
using Dapper;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.SubStatus.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Substatuses;
using SqlKata;
using System.Data;
using System.Data.Common;
using static Obverel.Domain.Encoding.LegacyEncoding;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.DataAccess.Repository.SubStatuses;

public class SubstatusRepository : DapperRepository, ISubstatusRepository
{
    public SubstatusRepository(IDbConnection connection, ILogger<SubstatusRepository> logger) : base(connection, logger)
    {
    }

    #region Public Methods

    /// <summary>
    /// Paging gets a sort map that holds only the Id option. The filter tree is applied through
    /// AddFilters before paging, and each paged row is converted by SubStatusDecodeTransform.
    /// </summary>
    public async Task<Paged<ViewSubstatus>> Search(SubstatusRootFilter filter)
    {
        var sortingMapping = new Dictionary<SubstatusSortOptions, string>
        {
            { SubstatusSortOptions.Id, "Id" }
        };

        var query = GetBaseQuery()
                .AddAdvancedFilter(filter.Filter, AddFilters)
                .AddPaging(filter, sortingMapping);

        return await _connection.QueryPagedResourceAsync<PagedSubstatus, ViewSubstatus>(Compile(query), SubStatusDecodeTransform);
    }

    /// <summary>
    /// Ids of zero or below return null without a query. Otherwise an Equal filter on the one id
    /// goes through Search, and Single throws when there is no match or more than one.
    /// </summary>
    public async Task<ViewSubstatus?> GetById(int id)
    {
        if (id <= 0)
        {
            return null;
        }

        var filter = new SubstatusRootFilter()
        {
            Filter = new SubstatusFilter()
            {
                Id = new()
                {
                    Type = IntMatchType.Equal,
                    Values = [id]
                }
            }
        };

        var result = await Search(filter);
        return result.Items.Single();
    }

    /// <summary>
    /// Passing true to AsInsert makes SqlKata return the generated identity, which
    /// ExecuteScalarAsync&lt;int&gt; reads as the new id. The name is stored encoded so that later
    /// lookups, which encode their input, match it.
    /// </summary>
    public async Task<int> Create(CreateSubstatus substatus, string initiatingUserId)
    {
        var query = new Query(TableNames.SubStatus)
            .AsInsert(new
            {
                SubStatus = StringAsDoubledApostropheHtml.Encode(substatus.Name),
                substatus.DisplayOrder,
                CreatedBy = initiatingUserId,
                CreatedDate = DateTime.Now,
            }, true);

        var operation = Compile(query);

        return await _connection.ExecuteScalarAsync<int>(operation.Sql, operation.NamedBindings);
    }

    public async Task Update(UpdateSubstatus substatus, string initiatingUserId)
    {
        var query = new Query(TableNames.SubStatus)
            .AsUpdate(new
            {
                SubStatus = StringAsDoubledApostropheHtml.Encode(substatus.Name),
                substatus.DisplayOrder,
                ModifiedBy = initiatingUserId,
                ModifiedDate = DateTime.Now
            })
            .Where(ColumnNames.SubStatusId, substatus.Id);

        var operation = Compile(query);

        await _connection.ExecuteScalarAsync(operation.Sql, operation.NamedBindings);
    }

    public async Task Delete(int id, string initiatingUserId)
    {
        // Table and column names come from constants, while id and user id are bound by Dapper.
        // OUTPUT writes each deleted key into the table variable declared first, and the procedure
        // then gets those keys with the user id. If nothing matches, it still runs with an empty
        // key set.
        var query = $@"
                DECLARE @rowKeysDeleted ctAdminAuditHistory_RowKeys;
                DELETE FROM [{TableNames.SubStatus}]
                OUTPUT '{TableNames.SubStatus}' AS ChangedTable, [DELETED].[{ColumnNames.SubStatusId}] AS RowKey INTO @rowKeysDeleted
                WHERE [{TableNames.SubStatus}].[{ColumnNames.SubStatusId}] = @id;
                EXECUTE spAdminAuditHistory_SetInitiatingUserIdForDeletes @initiatingUserId, @rowKeysDeleted";

        await _connection.ExecuteAsync(query, new { id, initiatingUserId });
    }

    /// <summary>
    /// Null or empty input returns false. Duplicates count against the list length: for [4, 4] with
    /// row 4 present, count is 1 against 2, so the result is false.
    /// </summary>
    public async Task<bool> DoAllExist(List<int> substatusIds)
    {
        if (substatusIds == null || substatusIds.Count == 0)
        {
            return false;
        }

        var query = new Query(TableNames.SubStatus)
                .AsCount()
                .WhereIn(ColumnNames.SubStatusId, substatusIds);

        var operation = Compile(query);

        int count = await _connection.ExecuteScalarAsync<int>(operation.Sql, operation.NamedBindings);

        return count == substatusIds.Count;
    }

    /// <summary>
    /// Compares against the encoded form of the name because names are stored encoded.
    /// </summary>
    public async Task<bool> IsUnique(string name)
    {
        var query = new Query(TableNames.SubStatus)
            .AsCount()
            .Where(TableNames.SubStatus, StringAsDoubledApostropheHtml.Encode(name));

        var operation = Compile(query);
        var count = await _connection.ExecuteScalarAsync<int>(operation.Sql, operation.NamedBindings);

        return count == 0;
    }

    /// <summary>
    /// Excludes the row with the given id, so a row being updated may keep its own name.
    /// </summary>
    public async Task<bool> IsUnique(int id, string name)
    {
        var query = new Query(TableNames.SubStatus)
            .AsCount()
            .Where(TableNames.SubStatus, StringAsDoubledApostropheHtml.Encode(name))
            .WhereNot(ColumnNames.SubStatusId, id);

        var operation = Compile(query);
        int count = await _connection.ExecuteScalarAsync<int>(operation.Sql, operation.NamedBindings);

        return count == 0;
    }

    public async Task<bool> DoesExist(int id)
    {
        var query = new Query(TableNames.SubStatus)
            .Where(ColumnNames.SubStatusId, id)
            .AsCount();

        var operation = Compile(query);
        int count = await _connection.ExecuteScalarAsync<int>(operation.Sql, operation.NamedBindings);

        return count > 0;
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Adds the TotalItems value that IPagedSql requires, so the paged helper can read a total next
    /// to each row.
    /// </summary>
    private sealed class PagedSubstatus : ViewSubstatus, IPagedSql
    {
        public int TotalItems { get; set; }
    }
    /// <summary>
    /// A row with Id 0 becomes null. Otherwise only Name is decoded and the other fields are copied
    /// as they are.
    /// </summary>
    private static ViewSubstatus? SubStatusDecodeTransform(PagedSubstatus encodedSubstatus)
    {
        if (encodedSubstatus.Id == 0)
        {
            return null;
        }

        return new ViewSubstatus
        {
            Id = encodedSubstatus.Id,
            Name = StringAsDoubledApostropheHtml.Decode(encodedSubstatus.Name),
            DisplayOrder = encodedSubstatus.DisplayOrder,
            CreatedBy = encodedSubstatus.CreatedBy,
            CreatedByUserIid = encodedSubstatus.CreatedByUserIid,
            CreatedDate = encodedSubstatus.CreatedDate,
            ModifiedBy = encodedSubstatus.ModifiedBy,
            ModifiedByUserIid = encodedSubstatus.ModifiedByUserIid,
            ModifiedDate = encodedSubstatus.ModifiedDate
        };
    }

    /// <summary>
    /// s.{...} is SqlKata's expanded column form. Each column is aliased to a ViewSubstatus
    /// property name so that Dapper can bind it. The extensions are given the CreatedBy and
    /// ModifiedBy columns and the property names to fill.
    /// </summary>
    private static Query GetBaseQuery()
    {
        return new Query($"{TableNames.SubStatus} AS s")
                .Select("s.{" + $"{ColumnNames.SubStatusId} AS {nameof(ViewSubstatus.Id)}, " +
                    $"{ColumnNames.SubStatus} AS {nameof(ViewSubstatus.Name)}, " +
                    $"{nameof(ViewSubstatus.DisplayOrder)}, " +
                    $"{nameof(ViewSubstatus.CreatedBy)}, " +
                    $"{nameof(ViewSubstatus.CreatedDate)}, " +
                    $"{nameof(ViewSubstatus.ModifiedBy)}, " +
                    $"{nameof(ViewSubstatus.ModifiedDate)}" + "}")
                .WithCreatedByUserNumber("s.CreatedBy", nameof(ViewSubstatus.CreatedByUserIid))
                .WithModifiedByUserNumber("s.ModifiedBy", nameof(ViewSubstatus.ModifiedByUserIid));
    }

    /// <summary>
    /// Every condition gets filter.IsOr to decide how it combines with the others. The Name filter
    /// is given the encoder so its value is compared in stored form.
    /// </summary>
    private static Query AddFilters(Query query, SubstatusFilter filter)
    {
        return query.DefaultIntFilter(filter.Id, $"s.{ColumnNames.SubStatusId}", filter.IsOr)
            .DefaultIntFilter(filter.Iid, $"s.{ColumnNames.SubStatusId}", filter.IsOr)
                .DefaultStringFilter(filter.Name, $"s.{ColumnNames.SubStatus}", StringAsDoubledApostropheHtml.Encode, filter.IsOr)
                .DefaultFloatFilter(filter.DisplayOrder, $"s.{nameof(ViewSubstatus.DisplayOrder)}", filter.IsOr)
                .DefaultDateFilter(filter.CreatedDate, $"s.{nameof(ViewSubstatus.CreatedDate)}", filter.IsOr)
                .DefaultDateFilter(filter.ModifiedDate, $"s.{nameof(ViewSubstatus.ModifiedDate)}", filter.IsOr)
                .WithCreatedByFilter(filter.CreatedByUserIid, filter.IsOr)
                .WithModifiedByFilter(filter.ModifiedByUserIid, filter.IsOr);
    }

    #endregion

}
