/*
 * Writes the user-defined field values of one issue to SQL Server, and reads the task groups
 * linked to given list items. Each save path turns the incoming models into plain row objects and
 * serializes them into a JSON array with System.Text.Json. It passes that single string to a
 * statement that unpacks it with OPENJSON, so a whole group of fields is written in one round
 * trip. Single-value fields go straight into UDIssueData, while multi-select and associated-issue
 * fields get a UDIssueData parent row plus rows in their own child tables. Every insert carries a
 * NOT EXISTS guard against rows already stored, and the read path builds its query with SqlKata
 * and runs it through Dapper.
 */
using System.Data;
using System.Globalization;
using System.Text.Json;
using Dapper;
using Obverel.Domain.Common;
using Obverel.Domain.DataAccess.Repository.Issues.UserDefined.IssueData.Interfaces;
using Obverel.Domain.Models.Issue.Create;
using Obverel.Domain.Models.Issue.UserDefined.IssueData;
using Obverel.Domain.Models.UserDefinedFields;
using Microsoft.Extensions.Logging;
using SqlKata;

namespace Obverel.Domain.DataAccess.Repository.Issues.UserDefined.IssueData;

/// <summary>
/// Receives the connection and logger through a primary constructor and hands both to
/// DapperRepository; the methods reach the connection through the inherited _connection field.
/// </summary>
public class UdfIssueDataRepository(
    IDbConnection connection,
    ILogger<UdfIssueDataRepository> logger
) : DapperRepository(connection, logger), IUdfIssueDataRepository {


    #region Public Methods

    /// <summary>
    /// Saves user-defined field (UDF) issue data: all single-value fields
    /// (List, Date, Text, YesNo, Decimal, Number, LargeText, Hyperlink) in one batch insert,
    /// then the multi-select and associated issue fields.
    /// </summary>
    /// <param name="udfIssueData">
    /// The UDF data to save, grouped by <see cref="UdfType"/>.
    /// </param>
    /// <param name="issueIid">
    /// The issue instance identifier (IssueNbr) to associate all UDF data records with.
    /// </param>
    /// <remarks>
    /// Fields with null or empty values are skipped. Rows that already exist
    /// (same IssueNbr + UdfId + UdfType) are skipped via
    /// a <c>NOT EXISTS</c> guard inside the insert statements.
    /// </remarks>
    public async Task SaveUdfIssueData(CreateUdfIssueData udfIssueData, int issueIid) {
        // The three steps are awaited one after another, so only one command runs on the shared
        // connection at a time. Basic fields need no parent row and go first; the multi-select and
        // associated steps create their own parent rows.
        await SaveBasicUdfIssueData(udfIssueData, issueIid);
        // The callee drops items without values, so an empty or all-blank list ends up as empty
        // JSON arrays, which produce no rows.
        await SaveMultiSelectIssueData(udfIssueData.MultiSelectList.ToList(), issueIid);
        await SaveAssociatedIssueData(udfIssueData.AssociatedIssue.ToList(), issueIid);
    }


    /// <summary>
    /// Filters basic single-value UDF models and saves them in a single batch insert.
    /// </summary>
    /// <param name="udfData">The source UDF container model.</param>
    /// <param name="issueIid">The ID of the issue to associate.</param>
    private async Task SaveBasicUdfIssueData(CreateUdfIssueData udfData, int issueIid)
    {
        // Yields one row per field that carries a value, taken from the eight single-value
        // collections in a fixed order: text kinds, then number, decimal, date and yes/no, then
        // the single-select list.
        var rows = FormatBasicUdfsForJson(udfData, issueIid);

        // Returns before touching the database when no field has a value, so a form with only
        // blanks costs no round trip.
        if (!rows.Any()) return;

        // Each JSON object becomes one UDIssueData row through the WITH clause. Properties left
        // null come out as SQL NULL, so a Text row fills only ValueString and a Number row fills
        // only ValueNumber. The serializer writes the BasicUdfInsertRow property names unchanged,
        // and JSON paths are case-sensitive, so renaming a property without changing its '$.' path
        // silently yields NULL in that column. The guard compares IssueNbr, UDFieldsID and
        // UDFKeyID (the type), so a field already stored for the issue keeps its old value instead
        // of being updated.
        await _connection.ExecuteAsync(
            "\r\n                INSERT INTO UDIssueData (IssueNbr, UDFieldsID, UDFKeyID, ValueString, ValueList, ValueDate, ValueNumber, ValueDecimal, ValueYesNo, ReferenceNbr)\r\n                SELECT \r\n                    IssueNbr, \r\n                    UdfId, \r\n                    UdfType, \r\n                    ValueString, \r\n                    ValueList, \r\n                    ValueDate, \r\n                    ValueNumber, \r\n                    ValueDecimal, \r\n                    ValueYesNo, \r\n                    ReferenceIid\r\n                FROM OPENJSON(@JsonData)\r\n                WITH (\r\n                    IssueNbr     INT '$.IssueNbr',\r\n                    UdfId        INT '$.UdfId',\r\n                    UdfType      INT '$.UdfType',\r\n                    ValueString  NVARCHAR(MAX) '$.ValueString',\r\n                    ValueList    INT '$.ValueList',\r\n                    ValueDate    DATETIME '$.ValueDate',\r\n                    ValueNumber  INT '$.ValueNumber',\r\n                    ValueDecimal DECIMAL(18,2) '$.ValueDecimal',\r\n                    ValueYesNo   BIT '$.ValueYesNo',\r\n                    ReferenceIid INT '$.ReferenceIid'\r\n                ) AS jsonData\r\n                WHERE NOT EXISTS (\r\n                    SELECT 1\r\n                    FROM UDIssueData\r\n                    WHERE IssueNbr = jsonData.IssueNbr\r\n                    AND UDFieldsID = jsonData.UdfId\r\n                    AND UDFKeyID   = jsonData.UdfType\r\n                )\r\n            ",
            new { JsonData = JsonSerializer.Serialize(rows) }
        );
    }

    /// <summary>
    /// Iterates through all basic UDF collections, extracts non-empty values,
    /// and bundles them into a flat list.
    /// </summary>
    private static List<BasicUdfInsertRow> FormatBasicUdfsForJson(CreateUdfIssueData udfData, int issueIid)
    {
        // Filled in place by AddUdfRows; the order of the calls below only decides the order of
        // objects in the JSON array, not which rows get inserted.
        var rows = new List<BasicUdfInsertRow>();

        // ---------------------------------------------------------
        // 1. ValueString Types
        // ---------------------------------------------------------
        AddUdfRows(rows, udfData.Text,
            u => !string.IsNullOrEmpty(u.Value),
            u => CreateRow(issueIid, u.UdfId, (int)u.UdfType, u.ReferenceIid, valueString: u.Value));

        // LargeText and Hyperlink use the same rule as Text: a null or empty string is skipped,
        // but a whitespace-only string passes the check and is stored.
        AddUdfRows(rows, udfData.LargeText,
            u => !string.IsNullOrEmpty(u.Value),
            u => CreateRow(issueIid, u.UdfId, (int)u.UdfType, u.ReferenceIid, valueString: u.Value));

        AddUdfRows(rows, udfData.Hyperlink,
            u => !string.IsNullOrEmpty(u.Value),
            u => CreateRow(issueIid, u.UdfId, (int)u.UdfType, u.ReferenceIid, valueString: u.Value));

        // ---------------------------------------------------------
        // 2. Primitive Value Types
        // ---------------------------------------------------------
        AddUdfRows(rows, udfData.Number,
            u => u.Value.HasValue,
            u => CreateRow(issueIid, u.UdfId, (int)u.UdfType, u.ReferenceIid, valueNumber: u.Value));

        // The double is written as a JSON number and OPENJSON converts it to DECIMAL(18,2), so
        // only two fractional digits reach the column; a value such as 12.345 loses its third
        // digit.
        AddUdfRows(rows, udfData.Decimal,
            u => u.Value.HasValue,
            u => CreateRow(issueIid, u.UdfId, (int)u.UdfType, u.ReferenceIid, valueDecimal: u.Value));

        // The date is turned into text with the invariant culture and an ISO 8601 layout with a
        // literal T and milliseconds, so the DATETIME conversion reads it the same way whatever
        // the culture of the thread or the language of the server. No offset or zone is written,
        // so the clock time as given is stored. DATETIME keeps milliseconds only in steps of about
        // 3 ms, so the last digit may be rounded.
        AddUdfRows(rows, udfData.Date,
            u => u.Value.HasValue,
            u => CreateRow(issueIid, u.UdfId, (int)u.UdfType, u.ReferenceIid,
                valueDate: u.Value?.ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture)));

        // The value becomes JSON true or false, which the BIT column takes as 1 or 0; a false
        // answer is kept because the filter tests HasValue, not the value itself.
        AddUdfRows(rows, udfData.YesNo,
            u => u.Value.HasValue,
            u => CreateRow(issueIid, u.UdfId, (int)u.UdfType, u.ReferenceIid, valueYesNo: u.Value));

        // ---------------------------------------------------------
        // 3. Single-Select List Type
        // ---------------------------------------------------------
        AddUdfRows(rows, udfData.List,
            u => u.Value.HasValue,
            u => CreateRow(issueIid, u.UdfId, (int)u.UdfType, u.ReferenceIid, valueList: u.Value));

        // Fields that were filtered out produce no row at all, so they leave no UDIssueData entry
        // for the issue.
        return rows;
    }

    /// <summary>
    /// Helper method to safely check for nulls and append a standard UDF row.
    /// </summary>
    private static void AddUdfRows<T>(
        List<BasicUdfInsertRow> rows,
        IEnumerable<T>? udfItems,
        Func<T, bool> hasValuePredicate,
        Func<T, BasicUdfInsertRow> rowFactory)
    {
        // A null collection counts as empty, so a category the caller left unset adds nothing and
        // does not throw.
        if (udfItems == null) return;
        // Where and Select are lazy, but AddRange enumerates them right away, so the predicate
        // runs once per item and the factory once per item that passed.
        rows.AddRange(udfItems.Where(hasValuePredicate).Select(rowFactory));
    }

    /// <summary>
    /// Private helper method to construct the insert row uniformly across all types.
    /// </summary>
    private static BasicUdfInsertRow CreateRow(
        int issueNbr, 
        int udfId, 
        int udfType, 
        int referenceIid, 
        string? valueString = null, 
        int? valueList = null, 
        string? valueDate = null, 
        int? valueNumber = null, 
        double? valueDecimal = null, 
        bool? valueYesNo = null)
    {
        // Callers use named optional arguments to set just their own value column; the other four
        // stay null. The issueNbr argument carries the issue identifier passed to the save, and
        // referenceIid ends up in ReferenceNbr.
        return new BasicUdfInsertRow
        {
            IssueNbr = issueNbr,
            UdfId = udfId,
            UdfType = udfType,
            ValueString = valueString,
            ValueList = valueList,
            ValueDate = valueDate,
            ValueNumber = valueNumber,
            ValueDecimal = valueDecimal,
            ValueYesNo = valueYesNo,
            ReferenceIid = referenceIid
        };
    }

    /// <summary>
    /// Saves multi-select issue UDF data using a parent table insert with OUTPUT mapping
    /// and a child JSON insert restricted by NOT EXISTS checks.
    /// </summary>
    /// <param name="udfData">The collection of multi-select data items to save.</param>
    /// <param name="issueIid">The issue instance identifier.</param>
    private async Task SaveMultiSelectIssueData(IEnumerable<CreateMultiSelectUdfIssueData> udfData, int issueIid) {
        // Only null ends the method early; an empty collection still runs the batch, with empty
        // JSON arrays that OPENJSON turns into zero rows.
        if (udfData == null) return;

        // 1. Map data for the base insert payload to UDIssueData
        List<CreateMultiSelectUdfIssueData> baseIssueUdfs = 
            FormatMultiSelectForBaseInsert(udfData, issueIid);
            
        // 2. Flatten values for the multi-value child table insert
        var multiSelectVals = baseIssueUdfs.SelectMany(udf =>
            udf.Values.Select(value => new { udf.UdfId, udf.IssueNbr, UdListItemId = value })
        );

        // Both inserts run in one batch so that @BaseInserts, which OUTPUT fills with the new
        // identity IssueDataID of each parent row, is still in scope for the child insert. The
        // child payload holds one object per selected item: a field 5 with values [11, 12] gives
        // two objects with UdfId 5 and UdListItemId 11 and 12. Child rows join @BaseInserts on
        // UdfId and IssueNbr, so items are added only under parent rows created by this batch; a
        // field whose parent row already existed gets no new items. SELECT DISTINCT collapses
        // identical parent entries in the payload.
        await _connection.ExecuteAsync(
            "\r\n                DECLARE @BaseInserts TABLE (IssueDataID INT, UDFieldsID INT, IssueNbr INT);\r\n                \r\n                INSERT INTO UDIssueData (IssueNbr, UDFieldsID, UDFKeyID, ReferenceNbr)\r\n                OUTPUT INSERTED.IssueDataID, INSERTED.UDFieldsID, INSERTED.IssueNbr INTO @BaseInserts\r\n                SELECT DISTINCT IssueNbr, UdfId, UdfType, ReferenceIid\r\n                FROM OPENJSON(@BaseJsonData)\r\n                WITH (\r\n                    IssueNbr     INT '$.IssueNbr',\r\n                    UdfId        INT '$.UdfId',\r\n                    UdfType      INT '$.UdfType',\r\n                    ReferenceIid INT '$.ReferenceIid'\r\n                ) AS baseData\r\n                WHERE NOT EXISTS (\r\n                    SELECT 1\r\n                    FROM UDIssueData existing\r\n                    WHERE existing.IssueNbr = baseData.IssueNbr\r\n                    AND existing.UDFieldsID = baseData.UdfId\r\n                    AND existing.UDFKeyID   = baseData.UdfType\r\n                );\r\n                \r\n                INSERT INTO UDIssueData_MultiSelect (IssueDataID, UdListItemId)\r\n                SELECT \r\n                    bi.IssueDataID,\r\n                    multiData.UdListItemId\r\n                FROM OPENJSON(@MultiSelectJsonData)\r\n                WITH (\r\n                    UdfId        INT '$.UdfId',\r\n                    IssueNbr     INT '$.IssueNbr',\r\n                    UdListItemId INT '$.UdListItemId'\r\n                ) AS multiData\r\n                INNER JOIN @BaseInserts bi ON bi.UDFieldsID = multiData.UdfId AND bi.IssueNbr = multiData.IssueNbr\r\n                WHERE NOT EXISTS (\r\n                    SELECT 1\r\n                    FROM UDIssueData_MultiSelect ms\r\n                    WHERE ms.IssueDataID = bi.IssueDataID\r\n                    AND ms.UdListItemId  = multiData.UdListItemId\r\n                );\r\n            ",
            new {
                BaseJsonData = JsonSerializer.Serialize(baseIssueUdfs),
                MultiSelectJsonData = JsonSerializer.Serialize(multiSelectVals)
            }
        );
    }
    
    /// <summary>
    /// Saves associated issue UDF data by analyzing the source models and
    /// formatting them for bulk SQL insertions.
    /// </summary>
    /// <param name="udfData">The enumerable collection of issue connection models.</param>
    /// <param name="issueIid">The parent issue instance identifier.</param>
    public async Task SaveAssociatedIssueData(IEnumerable<CreateAssociatedIssueUdfData> udfData, int issueIid) {
        // A null collection returns early; an empty one still runs both commands, which insert
        // nothing. Parent and child rows are written by two separate commands, and
        // UDAssociatedIssues is keyed by field, issue and associated issue number rather than by
        // IssueDataID. Associated numbers are therefore added even when the parent UDIssueData row
        // already existed, while a number already linked for that field and issue is skipped. The
        // anonymous property jsonData supplies @jsonData in both statements.
        if (udfData == null) return;

        // 1. Bind parent metadata and keep only models with values
        var baseUdfs = FormatAssociatedIssueForBaseInsert(udfData, issueIid);

        // 2. Execute base insert pass to guarantee structured context rows exist
        await _connection.ExecuteAsync(
            "\r\n                INSERT INTO UDIssueData (IssueNbr, UDFieldsID, UDFKeyID, ReferenceNbr)\r\n                SELECT IssueNbr, UdfId, UdfType, ReferenceIid\r\n                FROM OPENJSON(@JsonData)\r\n                WITH (\r\n                    IssueNbr     INT '$.IssueNbr',\r\n                    UdfId        INT '$.UdfId',\r\n                    UdfType      INT '$.UdfType',\r\n                    ReferenceIid INT '$.ReferenceIid'\r\n                ) AS jsonData\r\n                WHERE NOT EXISTS (\r\n                    SELECT 1\r\n                    FROM UDIssueData\r\n                    WHERE IssueNbr = jsonData.IssueNbr\r\n                    AND UDFieldsID = jsonData.UdfId\r\n                    AND UDFKeyID   = jsonData.UdfType\r\n                )\r\n            ",
            new { jsonData = JsonSerializer.Serialize(baseUdfs) }
        );

        // 3. Flatten collection items into individual row records for child table mapping
        var associatedVals = baseUdfs.SelectMany(udf =>
            udf.Values.Select(value => new { udf.UdfId, udf.IssueNbr, AssociatedIssueNumber = value })
        );

        // 4. Execute child table insert matching structured records
        await _connection.ExecuteAsync(
            "\r\n                INSERT INTO UDAssociatedIssues (\r\n                    UDFieldsId,\r\n                    IssueNbr,\r\n                    AssociatedIssueNbr\r\n                )\r\n                SELECT \r\n                    UdfId,\r\n                    IssueNbr,\r\n                    AssociatedIssueNumber\r\n                FROM OPENJSON(@jsonData)\r\n                WITH (\r\n                    IssueNbr              INT '$.IssueNbr',\r\n                    AssociatedIssueNumber INT '$.AssociatedIssueNumber',\r\n                    UdfId                 INT '$.UdfId'\r\n                ) AS jsonData\r\n                WHERE NOT EXISTS (\r\n                    SELECT 1\r\n                    FROM UDAssociatedIssues\r\n                    WHERE UDFieldsId       = jsonData.UdfId\r\n                    AND IssueNbr           = jsonData.IssueNbr\r\n                    AND AssociatedIssueNbr = jsonData.AssociatedIssueNumber\r\n                )\r\n            ",
            new { jsonData = JsonSerializer.Serialize(associatedVals) }
        );
    }

    /// <summary>
    /// Formats and structures associated issue UDF models for base database insert execution.
    /// </summary>
    /// <param name="udfData">The source collection of associated issue models.</param>
    /// <param name="issueIid">The issue number to assign to each model.</param>
    /// <returns>The models that have values, bound to the given issue.</returns>
    private static List<CreateAssociatedIssueUdfData> FormatAssociatedIssueForBaseInsert(
        IEnumerable<CreateAssociatedIssueUdfData> udfData, 
        int issueIid)
    {
        // Drops items whose Values is null or empty, and copies each kept item into a new model
        // with IssueNbr set to the issue being saved, so the caller's objects are left unchanged.
        // UdfId, ReferenceIid and the Values reference are carried over as they are.
        return udfData
            .Where(u => u.Values != null && u.Values.Any())
            .Select(ai => new CreateAssociatedIssueUdfData
            {
                UdfId = ai.UdfId,
                IssueNbr = issueIid,
                ReferenceIid = ai.ReferenceIid,
                Values = ai.Values
            })
            .ToList();
    }

    /// <summary>
    /// Formats multi-select UDF models for the base insert, skipping those without values.
    /// </summary>
    private static List<CreateMultiSelectUdfIssueData> FormatMultiSelectForBaseInsert(
        IEnumerable<CreateMultiSelectUdfIssueData> udfData, 
        int issueIid)
    {
        // Applies the same filter and copy to multi-select models. The result is serialized as the
        // parent payload and also flattened into the child payload, so both carry the same
        // IssueNbr and the join in the batch can match them.
        return udfData
            .Where(u => u.Values != null && u.Values.Any())
            .Select(ai => new CreateMultiSelectUdfIssueData
            {
                UdfId = ai.UdfId,
                IssueNbr = issueIid,
                ReferenceIid = ai.ReferenceIid,
                Values = ai.Values
            })
            .ToList();
    }

    /// <summary>
    /// Gets the active (non-inactive) task groups referenced by the given list items.
    /// </summary>
    /// <param name="listIds">The list IDs to check for active task associations.</param>
    /// <returns>Task group IDs of active tasks, ordered by the order of the given list IDs.</returns>
    public async Task<IEnumerable<int>> CheckListUdfsForActiveTasks(IEnumerable<int> listIds) {
        // Materialized once so the same ordered list feeds both the CASE expression and the IN
        // filter.
        var listIdArr = listIds.ToList();
        
        // Builds an ORDER BY that sorts rows by the position of their list ID in the input. For
        // IDs [7, 3] the text becomes CASE WHEN udl.UDListID = 7 THEN 0 WHEN udl.UDListID = 3 THEN
        // 1, and END is appended when the query is built.
        string orderClause = "CASE";
        for (int i = 0; i < listIdArr.Count; i++) {
            // The IDs are ints and are written into the SQL text as numbers; only the IN list and
            // the inactive flag go through bindings. A repeated ID takes the index of its first
            // WHEN, since CASE stops at the first true branch.
            orderClause += $" WHEN udl.UDListID = {listIdArr[i]} THEN {i}";
        }

        // The left join is followed by the TaskGroupInactive = false filter, so list rows whose
        // TaskGroupIid matches no task group have NULL there and are dropped, just like rows with
        // inactive groups. Several list rows can point to one task group, so the same ID can
        // appear more than once in the result.
        var query = new Query("UDListData as udl")
            .Select("udl.TaskGroupIid")
            .LeftJoin("TaskGroups AS tg", "tg.TaskGroupID", "udl.TaskGroupIid")
            .WhereIn("udl.UDListID", listIdArr)
            .Where("tg.TaskGroupInactive", false)
            .OrderByRaw(orderClause + " END");

        // Compile is inherited; its result carries the SQL text and the named bindings for the
        // WhereIn and Where values, which Dapper passes as parameters.
        var compiled = Compile(query);

        // Maps the single TaskGroupIid column of each row to an int; it cannot be NULL here,
        // because the filter keeps only rows that joined to a task group.
        return await _connection.QueryAsync<int>(compiled.Sql, compiled.NamedBindings);
    }

    #endregion Public Methods

    
    #region Private Methods

    /// <summary>
    /// Holds, as constants, the same four statement texts that the save methods pass to
    /// ExecuteAsync inline.
    /// </summary>
    private static class UdfIssueDataSql {
        public const string AssociatedIssueDataInsert = 
            "\r\n                INSERT INTO UDAssociatedIssues (\r\n                    UDFieldsId,\r\n                    IssueNbr,\r\n                    AssociatedIssueNbr\r\n                )\r\n                SELECT \r\n                    UdfId,\r\n                    IssueNbr,\r\n                    AssociatedIssueNumber\r\n                FROM OPENJSON(@jsonData)\r\n                WITH (\r\n                    IssueNbr              INT '$.IssueNbr',\r\n                    AssociatedIssueNumber INT '$.AssociatedIssueNumber',\r\n                    UdfId                 INT '$.UdfId'\r\n                ) AS jsonData\r\n                WHERE NOT EXISTS (\r\n                    SELECT 1\r\n                    FROM UDAssociatedIssues\r\n                    WHERE UDFieldsId       = jsonData.UdfId\r\n                    AND IssueNbr           = jsonData.IssueNbr\r\n                    AND AssociatedIssueNbr = jsonData.AssociatedIssueNumber\r\n                )\r\n            ";
        
        
        public const string BaseUdfIssueDataInsert = 
            "\r\n                INSERT INTO UDIssueData (IssueNbr, UDFieldsID, UDFKeyID, ReferenceNbr)\r\n                SELECT IssueNbr, UdfId, UdfType, ReferenceIid\r\n                FROM OPENJSON(@JsonData)\r\n                WITH (\r\n                    IssueNbr     INT '$.IssueNbr',\r\n                    UdfId        INT '$.UdfId',\r\n                    UdfType      INT '$.UdfType',\r\n                    ReferenceIid INT '$.ReferenceIid'\r\n                ) AS jsonData\r\n                WHERE NOT EXISTS (\r\n                    SELECT 1\r\n                    FROM UDIssueData\r\n                    WHERE IssueNbr = jsonData.IssueNbr\r\n                    AND UDFieldsID = jsonData.UdfId\r\n                    AND UDFKeyID   = jsonData.UdfType\r\n                )\r\n            ";
        
        /// <summary>
        /// The single-value insert: one row per JSON object, with a value column per field kind,
        /// guarded on issue, field and type.
        /// </summary>
        public const string BasicUdfIssueDataInsert = 
            "\r\n                INSERT INTO UDIssueData (IssueNbr, UDFieldsID, UDFKeyID, ValueString, ValueList, ValueDate, ValueNumber, ValueDecimal, ValueYesNo, ReferenceNbr)\r\n                SELECT \r\n                    IssueNbr, \r\n                    UdfId, \r\n                    UdfType, \r\n                    ValueString, \r\n                    ValueList, \r\n                    ValueDate, \r\n                    ValueNumber, \r\n                    ValueDecimal, \r\n                    ValueYesNo, \r\n                    ReferenceIid\r\n                FROM OPENJSON(@JsonData)\r\n                WITH (\r\n                    IssueNbr     INT '$.IssueNbr',\r\n                    UdfId        INT '$.UdfId',\r\n                    UdfType      INT '$.UdfType',\r\n                    ValueString  NVARCHAR(MAX) '$.ValueString',\r\n                    ValueList    INT '$.ValueList',\r\n                    ValueDate    DATETIME '$.ValueDate',\r\n                    ValueNumber  INT '$.ValueNumber',\r\n                    ValueDecimal DECIMAL(18,2) '$.ValueDecimal',\r\n                    ValueYesNo   BIT '$.ValueYesNo',\r\n                    ReferenceIid INT '$.ReferenceIid'\r\n                ) AS jsonData\r\n                WHERE NOT EXISTS (\r\n                    SELECT 1\r\n                    FROM UDIssueData\r\n                    WHERE IssueNbr = jsonData.IssueNbr\r\n                    AND UDFieldsID = jsonData.UdfId\r\n                    AND UDFKeyID   = jsonData.UdfType\r\n                )\r\n            ";

        public const string MultiSelectUdfIssueDataInsert =
            "\r\n                DECLARE @BaseInserts TABLE (IssueDataID INT, UDFieldsID INT, IssueNbr INT);\r\n                \r\n                INSERT INTO UDIssueData (IssueNbr, UDFieldsID, UDFKeyID, ReferenceNbr)\r\n                OUTPUT INSERTED.IssueDataID, INSERTED.UDFieldsID, INSERTED.IssueNbr INTO @BaseInserts\r\n                SELECT DISTINCT IssueNbr, UdfId, UdfType, ReferenceIid\r\n                FROM OPENJSON(@BaseJsonData)\r\n                WITH (\r\n                    IssueNbr     INT '$.IssueNbr',\r\n                    UdfId        INT '$.UdfId',\r\n                    UdfType      INT '$.UdfType',\r\n                    ReferenceIid INT '$.ReferenceIid'\r\n                ) AS baseData\r\n                WHERE NOT EXISTS (\r\n                    SELECT 1\r\n                    FROM UDIssueData existing\r\n                    WHERE existing.IssueNbr = baseData.IssueNbr\r\n                    AND existing.UDFieldsID = baseData.UdfId\r\n                    AND existing.UDFKeyID   = baseData.UdfType\r\n                );\r\n                \r\n                INSERT INTO UDIssueData_MultiSelect (IssueDataID, UdListItemId)\r\n                SELECT \r\n                    bi.IssueDataID,\r\n                    multiData.UdListItemId\r\n                FROM OPENJSON(@MultiSelectJsonData)\r\n                WITH (\r\n                    UdfId        INT '$.UdfId',\r\n                    IssueNbr     INT '$.IssueNbr',\r\n                    UdListItemId INT '$.UdListItemId'\r\n                ) AS multiData\r\n                INNER JOIN @BaseInserts bi ON bi.UDFieldsID = multiData.UdfId AND bi.IssueNbr = multiData.IssueNbr\r\n                WHERE NOT EXISTS (\r\n                    SELECT 1\r\n                    FROM UDIssueData_MultiSelect ms\r\n                    WHERE ms.IssueDataID = bi.IssueDataID\r\n                    AND ms.UdListItemId  = multiData.UdListItemId\r\n                );\r\n            ";
    }
    
    /// <summary>
    /// Flat row shape for the single-value JSON payload; each factory call sets exactly one of the
    /// five value properties, and the serializer writes the others as JSON null.
    /// </summary>
    private sealed class BasicUdfInsertRow {
        public int IssueNbr { get; set; }
        public int UdfId { get; set; }
        /// <summary>
        /// Numeric value of the UDF type enum; it fills UDFKeyID and is part of the duplicate
        /// check.
        /// </summary>
        public int UdfType { get; set; }
        public string? ValueString { get; set; }
        public int? ValueList { get; set; }
        /// <summary>
        /// Kept as preformatted text so the date layout is fixed by the formatter above rather than
        /// by the serializer's own DateTime format.
        /// </summary>
        public string? ValueDate { get; set; }
        public int? ValueNumber { get; set; }
        /// <summary>
        /// A double rather than a decimal, so the value carries only double precision before SQL
        /// Server converts it to two decimal places.
        /// </summary>
        public double? ValueDecimal { get; set; }
        public bool? ValueYesNo { get; set; }
        /// <summary>
        /// Written to ReferenceNbr but not part of the duplicate check, so a second save of the
        /// same field with a different reference is skipped.
        /// </summary>
        public int ReferenceIid { get; set; }
    }

    #endregion Private Methods
}
