/*
 * Applies partial updates to one issue and its related rows in a SQL Server database, using the
 * connection passed in. It covers base issue columns, the description note and its overflow
 * chunks, linked assets, user-defined field values of several kinds, and tasks derived from
 * changed list fields. Simple column updates are built as SqlKata queries, compiled by the base
 * repository's Compile and run with Dapper. The set-based changes serialize the requested
 * operations to a JSON string, which a MERGE statement expands with OPENJSON, so one round trip
 * handles a whole batch. The one-to-many field path creates parent UDIssueData rows before merging
 * child rows, then deletes parents left without children.
 */
using Dapper;
using Obverel.Domain.DataAccess.Repository.Issues.Update.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue.Update;
using Obverel.Domain.Models.UserDefinedFields;
using Microsoft.Extensions.Logging;
using SqlKata;
using System.Data;
using System.Text.Json;

namespace Obverel.Domain.DataAccess.Repository.Issues.Update;

/// <summary>
/// Every method runs its statements one after another on the single _connection held by the base
/// class, awaiting each one before starting the next.
/// </summary>
public class PatchIssueRepository : DapperRepository, IPatchIssueRepository
{
    public PatchIssueRepository(IDbConnection connection, ILogger<PatchIssueRepository> logger) : base(connection, logger)
    {
    }

    #region Core Issue Data (Base Model and Descriptions)

    /// <summary>
    /// Builds one UPDATE on Issues for the row with a matching IssueNbr. Each FieldUpdate's Column
    /// enum name becomes the column name and its Value the new value, and the map then passes
    /// through AddActivityBy with the initiating user before AsUpdate gets it. Two updates with the
    /// same Column make ToDictionary throw ArgumentException before any SQL is sent.
    /// </summary>
    public async Task UpdateBaseIssue(int issueNumber, IList<FieldUpdate> updatesToApply, string initiatingUserId)
    {
        var issueUpdateBindings = new Query("Issues")
            .Where("IssueNbr", issueNumber)
            .AsUpdate(updatesToApply
                .ToDictionary(kvp => kvp.Column.ToString(), kvp => (object)kvp.Value)
                .AddActivityBy(initiatingUserId));

        var query = Compile(issueUpdateBindings);

        // The affected-row count is discarded, so an issue number with no matching row changes
        // nothing and raises no error.
        await _connection.ExecuteAsync(query.Sql, query.NamedBindings);
    }

    /// <summary>
    /// The description is the issue's Notes row flagged FirstNote, and any text beyond the first
    /// chunk is stored as NotesMore rows tied to that note's NoteID. The steps run in a fixed
    /// order: delete the old extra sections, overwrite the first chunk, then insert the remaining
    /// chunks. noteTextChunks must hold at least one element, because index 0 is read after the
    /// delete has already run.
    /// </summary>
    public async Task UpdateDescription(int issueNumber, string[] noteTextChunks, string initiatingUserId)
    {
        // First, clear out existing description additional parts, if any
        var moreNotesIdQuery = new Query("NotesMore")
            .WhereIn("NoteID", q => q
                .From("NotesMore AS nm")
                .Join("Notes AS n", "n.NoteID", "nm.NoteID", "=", "inner join")
                .Where("n.IssueNbr", issueNumber)
                .Where("n.FirstNote", true)
                .Select("n.NoteID")
            ).AsDelete();
        // The subquery selects only the NoteID of this issue's first note. Other notes' NotesMore
        // rows are therefore left alone. The delete must come before the insert below so that old
        // and new sections never coexist under one NoteID.
        var noteMoreCompiledQuery = Compile(moreNotesIdQuery);
        await _connection.ExecuteAsync(noteMoreCompiledQuery.Sql, noteMoreCompiledQuery.NamedBindings);

        // Update description
        var updatesToApply = new 
        {
            NoteText = noteTextChunks[0],
            ActivityBy = initiatingUserId,
            ActivityDate = DateTime.Now
        };

        // Only the first chunk goes into Notes.NoteText. ActivityDate uses DateTime.Now, the local
        // clock of the process rather than UTC.
        var descriptionUpdatesQuery = new Query("Notes")
            .Where("IssueNbr", issueNumber)
            .Where("FirstNote", true)
            .AsUpdate(updatesToApply);

        var descriptionUpdatesCompiledQuery = Compile(descriptionUpdatesQuery);
        await _connection.ExecuteAsync(descriptionUpdatesCompiledQuery.Sql, descriptionUpdatesCompiledQuery.NamedBindings);
        
        // Add additional note sections, if available
        if (noteTextChunks.Length > 1)
        {
            // The NoteID is needed as the foreign key for the new NotesMore rows. QuerySingleAsync
            // throws unless exactly one FirstNote row exists for the issue.
            var noteMoreNoteIdQuery = new Query("Notes")
                .Where("IssueNbr", issueNumber)
                .Where("FirstNote", true)
                .Select("NoteID");
            var noteMoreNoteIdQueryCompiled = Compile(noteMoreNoteIdQuery);
            var noteId = await _connection.QuerySingleAsync<int>(noteMoreNoteIdQueryCompiled.Sql,
                noteMoreNoteIdQueryCompiled.NamedBindings);

            // Chunk 0 already lives in Notes, so DisplayOrder starts at 1. For example, chunks
            // ["a", "b", "c"] produce rows ("b", id, 1) and ("c", id, 2).
            var bulkInsertArgs = noteTextChunks
                .Skip(1)
                .Select((chunk, index) => new object[] { chunk, noteId, index + 1 })
                .ToArray();
            // AsInsert with a column list and several value arrays compiles to one multi-row
            // INSERT. Each object[] must list its values in the same order as the columns.
            var addAdditionalSectionsQuery = new Query("NotesMore")
                .Where("IssueNbr", issueNumber)
                .AsInsert(["NoteText", "NoteID", "DisplayOrder"], bulkInsertArgs);
            var addAdditionalSectionsQueryCompiled = Compile(addAdditionalSectionsQuery);

            await _connection.ExecuteAsync(addAdditionalSectionsQueryCompiled.Sql, addAdditionalSectionsQueryCompiled.NamedBindings);
        }
    }

    #endregion

    #region Assets

    /// <summary>
    /// Each operation becomes one JSON row of operation name, issue number and asset id. Unlike the
    /// UDF methods, the asset id comes from a direct cast of Value, not from parsing text.
    /// </summary>
    public async Task UpdateAssets(int issueNumber, IList<FieldUpdate> operations)
    {
        var assetUpdates = operations
            .Select(u => new
            {
                Operation = u.Operation.ToString(),
                IssueNumber = issueNumber,
                AssetId = (int?)u.Value
            })
            .ToList();
        
        // Rows are matched on issue and asset. Remove deletes an existing link and Add inserts a
        // missing one. Add for a link that already exists, Remove for one that does not, and any
        // other operation name all leave the table unchanged. The leading semicolon ends any
        // earlier statement, which the WITH of a CTE requires.
        var mergeSql = @"
                ;WITH ItemsToUpdate AS
                (
	                SELECT *
	                FROM OPENJSON(@ItemsToUpdate) WITH (
				        Operation	VARCHAR(10)	'$.Operation',
						IssueNumber	INT			'$.IssueNumber',
						AssetId		INT			'$.AssetId'
	                )
                )
				MERGE INTO [IssueAssets] AS [target]
				USING [ItemsToUpdate] AS [source] ON
					[source].[IssueNumber] = [target].[IssueNumber]
					AND [source].[AssetId] = [target].[AssetId]
				WHEN MATCHED AND [source].[Operation] = 'Remove' THEN
					DELETE
				WHEN NOT MATCHED BY TARGET AND [source].[Operation] = 'Add' THEN
					INSERT (IssueNumber, AssetId)
					VALUES ([source].[IssueNumber], [source].[AssetId]);";
        // The anonymous type's property names serialize to the JSON keys that the OPENJSON paths
        // read, such as $.AssetId, so renaming a property silently yields NULL columns.
        await _connection.ExecuteAsync(sql: mergeSql, param: new { ItemsToUpdate = JsonSerializer.Serialize(assetUpdates) });
    }

    #endregion

    #region User Defined Fields

    /// <summary>
    /// Splits the batch by category. AssociatedIssues and MultiSelect operations go to the
    /// one-to-many path and every other category goes to the single-value path, which runs first.
    /// An empty list still leads to every MERGE and both cleanup deletes being sent.
    /// </summary>
    public async Task UpdateUserDefinedFields(int issueNumber, IList<FieldUpdate> operations)
    {
        await UpdateBasicUdfs(issueNumber, operations.Where(o => o.Category != PatchCategory.AssociatedIssues && o.Category != PatchCategory.MultiSelect)
            .ToList());
        await UpdateOneToManyUdfs(issueNumber, operations.Where(o => o.Category == PatchCategory.AssociatedIssues || o.Category == PatchCategory.MultiSelect)
            .ToList());
    }
    
    #region Basic UDFs
    
    /// <summary>
    /// Each method filters out its own categories and always sends its MERGE. An empty JSON array
    /// yields no source rows, so a category with no operations costs a round trip but changes
    /// nothing.
    /// </summary>
    private async Task UpdateBasicUdfs(int issueNumber, IList<FieldUpdate> operations)
    {
        await UpdateTextUdfs(issueNumber, operations);
        await UpdateListUdfs(issueNumber, operations);
        await UpdateDateUdfs(issueNumber, operations);
        await UpdateDecimalUdfs(issueNumber, operations);
        await UpdateNumberUdfs(issueNumber, operations);
        await UpdateYesNoUdfs(issueNumber, operations);
    }

    /// <summary>
    /// Text and LargeText share the ValueString column, and their key id comes from
    /// GetUdfTypeFromCategory. System.Text.Json writes that enum as its number by default, which is
    /// what the INT path reads. A null, empty or whitespace-only value becomes null, which the
    /// MERGE below treats as a clear request.
    /// </summary>
    private async Task UpdateTextUdfs(int issueNumber, IList<FieldUpdate> operations)
    {
        var textOperations = operations
            .Where(u => u.Category == PatchCategory.Text || u.Category == PatchCategory.LargeText)
            .Select(u =>
            {
                return new
                {
                    Operation = u.Operation.ToString(),
                    IssueNumber = issueNumber,
                    UDFieldsId = u.Index,
                    UDFKeyId = GetUdfTypeFromCategory(u.Category),
                    ValueString = string.IsNullOrWhiteSpace(u.Value?.ToString()) ? null : u.Value.ToString()
                };
            })
            .ToList();
        
        // Rows are matched on issue and field id only. A Replace with a value updates an existing
        // row, while an Add or Replace with a value inserts a missing row. A Replace with null or
        // any Remove deletes an existing row, and an Add on an existing row does nothing. For
        // example, Replace "" on a stored field deletes the row. Two operations on the same
        // existing row in one batch make SQL Server reject the whole MERGE. The other single-value
        // merges below follow the same clause rules.
        var mergeSql = @"
                ;WITH ItemsToUpdate AS
                (
	                SELECT *
	                FROM OPENJSON(@ItemsToUpdate) WITH (
                        Operation       VARCHAR(10)     '$.Operation',
		                IssueNumber		INT				'$.IssueNumber',
		                UDFieldsId		INT				'$.UDFieldsId',
		                UDFKeyID		INT				'$.UDFKeyId',
		                ValueString		VARCHAR(MAX)	'$.ValueString'
	                )
                )
                MERGE INTO [UDIssueData] AS [target]
                USING [ItemsToUpdate] AS [source] ON
	                [source].[IssueNumber] = [target].[IssueNbr]
	                AND [source].[UDFieldsId] = [target].[UDFieldsID]
                WHEN MATCHED AND [source].[ValueString] IS NOT NULL AND [source].[Operation] = 'Replace' THEN
	                UPDATE SET [ValueString] = [source].[ValueString]
                WHEN NOT MATCHED BY TARGET AND [source].[ValueString] IS NOT NULL AND [source].[Operation] IN ('Add', 'Replace') THEN
	                INSERT (IssueNbr, UDFieldsID, UDFKeyID, ValueString)
	                VALUES ([source].[IssueNumber], [source].[UDFieldsID], [source].[UDFKeyID], [source].[ValueString])
                WHEN MATCHED AND (([source].[ValueString] IS NULL AND [source].[Operation] = 'Replace') OR [source].[Operation] = 'Remove') THEN
	                DELETE;";

        await _connection.ExecuteAsync(mergeSql, new { ItemsToUpdate = JsonSerializer.Serialize(textOperations) });
    }

    /// <summary>
    /// A list value is parsed as an int item id, and unparsable text becomes null, so a Replace
    /// then deletes the stored row. The key id is written as the fixed 3 rather than taken from the
    /// helper.
    /// </summary>
    private async Task UpdateListUdfs(int issueNumber, IList<FieldUpdate> operations)
    {
        var listOperations = operations
            .Where(o => o.Category == PatchCategory.List)
            .Select(u =>
            {
                return new
                {
                    Operation = u.Operation.ToString(),
                    IssueNumber = issueNumber,
                    UDFieldsId = u.Index,
                    UDFKeyId = 3,
                    ValueList = int.TryParse(u.Value?.ToString(), out var listValue) ? listValue : (int?)null
                };
            })
            .ToList();
        
        // This has the same clause layout as the text merge, but it reads and writes the ValueList
        // column.
        var mergeSql = @"
                ;WITH ItemsToUpdate AS
                (
	                SELECT *
	                FROM OPENJSON(@ItemsToUpdate) WITH (
                        Operation       VARCHAR(10)     '$.Operation',
		                IssueNumber		INT				'$.IssueNumber',
		                UDFieldsId		INT				'$.UDFieldsId',
		                UDFKeyID		INT				'$.UDFKeyId',
		                ValueList		INT             '$.ValueList'
	                )
                )
                MERGE INTO [UDIssueData] AS [target]
                USING [ItemsToUpdate] AS [source] ON
	                [source].[IssueNumber] = [target].[IssueNbr]
	                AND [source].[UDFieldsId] = [target].[UDFieldsID]
                WHEN MATCHED AND [source].[ValueList] IS NOT NULL AND [source].[Operation] = 'Replace' THEN
	                UPDATE SET [ValueList] = [source].[ValueList]
                WHEN NOT MATCHED BY TARGET AND [source].[ValueList] IS NOT NULL AND [source].[Operation] IN ('Add', 'Replace') THEN
	                INSERT (IssueNbr, UDFieldsID, UDFKeyID, ValueList)
	                VALUES ([source].[IssueNumber], [source].[UDFieldsID], [source].[UDFKeyID], [source].[ValueList])
                WHEN MATCHED AND (([source].[ValueList] IS NULL AND [source].[Operation] = 'Replace') OR [source].[Operation] = 'Remove') THEN
	                DELETE;";

        await _connection.ExecuteAsync(mergeSql, new { ItemsToUpdate = JsonSerializer.Serialize(listOperations) });
    }

    /// <summary>
    /// DateTime.TryParse uses the current culture, so the same text can parse differently on
    /// servers with different culture settings. Failure gives null, and a Replace then clears the
    /// field. The parsed value is serialized in ISO 8601 form, which OPENJSON converts to DATETIME.
    /// </summary>
    private async Task UpdateDateUdfs(int issueNumber, IList<FieldUpdate> operations)
    {
        var dateOperations = operations
            .Where(o => o.Category == PatchCategory.Date)
            .Select(u =>
            {
                return new
                {
                    Operation = u.Operation.ToString(),
                    IssueNumber = issueNumber,
                    UDFieldsId = u.Index,
                    UDFKeyId = 4,
                    ValueDate = DateTime.TryParse(u.Value?.ToString(), out var dateValue) ? dateValue : (DateTime?)null
                };
            })
            .ToList();
        
        var mergeSql = @"
                ;WITH ItemsToUpdate AS
                (
	                SELECT *
	                FROM OPENJSON(@ItemsToUpdate) WITH (
                        Operation       VARCHAR(10)     '$.Operation',
		                IssueNumber		INT				'$.IssueNumber',
		                UDFieldsId		INT				'$.UDFieldsId',
		                UDFKeyID		INT				'$.UDFKeyId',
		                ValueDate		DATETIME        '$.ValueDate'
	                )
                )
                MERGE INTO [UDIssueData] AS [target]
                USING [ItemsToUpdate] AS [source] ON
	                [source].[IssueNumber] = [target].[IssueNbr]
	                AND [source].[UDFieldsId] = [target].[UDFieldsID]
                WHEN MATCHED AND [source].[ValueDate] IS NOT NULL AND [source].[Operation] = 'Replace' THEN
	                UPDATE SET [ValueDate] = [source].[ValueDate]
                WHEN NOT MATCHED BY TARGET AND  [source].[ValueDate] IS NOT NULL AND [source].[Operation] IN ('Add', 'Replace') THEN
	                INSERT (IssueNbr, UDFieldsID, UDFKeyID, ValueDate)
	                VALUES ([source].[IssueNumber], [source].[UDFieldsID], [source].[UDFKeyID], [source].[ValueDate])
                WHEN MATCHED AND (([source].[ValueDate] IS NULL AND [source].[Operation] = 'Replace') OR [source].[Operation] = 'Remove') THEN
	                DELETE;";

        await _connection.ExecuteAsync(mergeSql, new { ItemsToUpdate = JsonSerializer.Serialize(dateOperations) });
    }

    /// <summary>
    /// decimal.TryParse is culture-sensitive as well. For example, "1,5" depends on whether the
    /// comma is the decimal or the group separator. Failure gives null.
    /// </summary>
    private async Task UpdateDecimalUdfs(int issueNumber, IList<FieldUpdate> operations)
    {
        var decimalOperations = operations
            .Where(o => o.Category == PatchCategory.Decimal)
            .Select(u =>
            {
                return new
                {
                    Operation = u.Operation.ToString(),
                    IssueNumber = issueNumber,
                    UDFieldsId = u.Index,
                    UDFKeyId = 5,
                    ValueDecimal = decimal.TryParse(u.Value?.ToString(), out var decimalValue) ? decimalValue : (decimal?)null
                };
            })
            .ToList();
        
        // The JSON value is read as FLOAT by OPENJSON before it is assigned to ValueDecimal.
        var mergeSql = @"
                ;WITH ItemsToUpdate AS
                (
	                SELECT *
	                FROM OPENJSON(@ItemsToUpdate) WITH (
                        Operation       VARCHAR(10)     '$.Operation',
		                IssueNumber		INT				'$.IssueNumber',
		                UDFieldsId		INT				'$.UDFieldsId',
		                UDFKeyID		INT				'$.UDFKeyId',
		                ValueDecimal	FLOAT           '$.ValueDecimal'
	                )
                )
                MERGE INTO [UDIssueData] AS [target]
                USING [ItemsToUpdate] AS [source] ON
	                [source].[IssueNumber] = [target].[IssueNbr]
	                AND [source].[UDFieldsId] = [target].[UDFieldsID]
                WHEN MATCHED AND [source].[ValueDecimal] IS NOT NULL AND [source].[Operation] = 'Replace' THEN
	                UPDATE SET [ValueDecimal] = [source].[ValueDecimal]
                WHEN NOT MATCHED BY TARGET AND [source].[ValueDecimal] IS NOT NULL AND [source].[Operation] IN ('Add', 'Replace') THEN
	                INSERT (IssueNbr, UDFieldsID, UDFKeyID, ValueDecimal)
	                VALUES ([source].[IssueNumber], [source].[UDFieldsID], [source].[UDFKeyID], [source].[ValueDecimal])
                WHEN MATCHED AND (([source].[ValueDecimal] IS NULL AND [source].[Operation] = 'Replace') OR [source].[Operation] = 'Remove') THEN
	                DELETE;";

        await _connection.ExecuteAsync(mergeSql, new { ItemsToUpdate = JsonSerializer.Serialize(decimalOperations) });
    }

    /// <summary>
    /// int.TryParse accepts only whole numbers in the int range. For example, "12.5" or
    /// "3000000000" becomes null, and a Replace with that result clears the field.
    /// </summary>
    private async Task UpdateNumberUdfs(int issueNumber, IList<FieldUpdate> operations)
    {
        var numberOperations = operations
            .Where(o => o.Category == PatchCategory.Number)
            .Select(u =>
            {
                return new
                {
                    Operation = u.Operation.ToString(),
                    IssueNumber = issueNumber,
                    UDFieldsId = u.Index,
                    UDFKeyId = 6,
                    ValueNumber = int.TryParse(u.Value?.ToString(), out var numberValue) ? numberValue : (int?)null
                };
            })
            .ToList();
        
        var mergeSql = @"
                ;WITH ItemsToUpdate AS
                (
	                SELECT *
	                FROM OPENJSON(@ItemsToUpdate) WITH (
                        Operation       VARCHAR(10)     '$.Operation',
		                IssueNumber		INT				'$.IssueNumber',
		                UDFieldsId		INT				'$.UDFieldsId',
		                UDFKeyID		INT				'$.UDFKeyId',
		                ValueNumber	    INT             '$.ValueNumber'
	                )
                )
                MERGE INTO [UDIssueData] AS [target]
                USING [ItemsToUpdate] AS [source] ON
	                [source].[IssueNumber] = [target].[IssueNbr]
	                AND [source].[UDFieldsId] = [target].[UDFieldsID]
                WHEN MATCHED AND [source].[ValueNumber] IS NOT NULL AND [source].[Operation] = 'Replace' THEN
	                UPDATE SET [ValueNumber] = [source].[ValueNumber]
                WHEN NOT MATCHED BY TARGET AND [source].[ValueNumber] IS NOT NULL AND [source].[Operation] IN ('Add', 'Replace') THEN
	                INSERT (IssueNbr, UDFieldsID, UDFKeyID, ValueNumber)
	                VALUES ([source].[IssueNumber], [source].[UDFieldsID], [source].[UDFKeyID], [source].[ValueNumber])
                WHEN MATCHED AND (([source].[ValueNumber] IS NULL AND [source].[Operation] = 'Replace') OR [source].[Operation] = 'Remove') THEN
	                DELETE;";

        await _connection.ExecuteAsync(mergeSql, new { ItemsToUpdate = JsonSerializer.Serialize(numberOperations) });
    }

    /// <summary>
    /// bool.TryParse accepts only "true" or "false", in any case and with surrounding whitespace.
    /// Text such as "yes" or "1" becomes null. The resulting JSON true or false is read as BIT.
    /// </summary>
    private async Task UpdateYesNoUdfs(int issueNumber, IList<FieldUpdate> operations)
    {
        var yesNoOperations = operations
            .Where(o => o.Category == PatchCategory.YesNo)
            .Select(u =>
            {
                return new
                {
                    Operation = u.Operation.ToString(),
                    IssueNumber = issueNumber,
                    UDFieldsId = u.Index,
                    UDFKeyId = 7,
                    ValueYesNo = bool.TryParse(u.Value?.ToString(), out var yesNoValue) ? yesNoValue : (bool?)null
                };
            })
            .ToList();
        
        var mergeSql = @"
                ;WITH ItemsToUpdate AS
                (
	                SELECT *
	                FROM OPENJSON(@ItemsToUpdate) WITH (
                        Operation       VARCHAR(10)     '$.Operation',
		                IssueNumber		INT				'$.IssueNumber',
		                UDFieldsId		INT				'$.UDFieldsId',
		                UDFKeyID		INT				'$.UDFKeyId',
		                ValueYesNo	    BIT             '$.ValueYesNo'
	                )
                )
                MERGE INTO [UDIssueData] AS [target]
                USING [ItemsToUpdate] AS [source] ON
	                [source].[IssueNumber] = [target].[IssueNbr]
	                AND [source].[UDFieldsId] = [target].[UDFieldsID]
                WHEN MATCHED AND [source].[ValueYesNo] IS NOT NULL AND [source].[Operation] = 'Replace' THEN
	                UPDATE SET [ValueYesNo] = [source].[ValueYesNo]
                WHEN NOT MATCHED BY TARGET AND [source].[ValueYesNo] IS NOT NULL AND [source].[Operation] IN ('Add', 'Replace') THEN
	                INSERT (IssueNbr, UDFieldsID, UDFKeyID, ValueYesNo)
	                VALUES ([source].[IssueNumber], [source].[UDFieldsID], [source].[UDFKeyID], [source].[ValueYesNo])
                WHEN MATCHED AND (([source].[ValueYesNo] IS NULL AND [source].[Operation] = 'Replace') OR [source].[Operation] = 'Remove') THEN
	                DELETE;";

        await _connection.ExecuteAsync(mergeSql, new { ItemsToUpdate = JsonSerializer.Serialize(yesNoOperations) });
    }
    
    #endregion

    #region One-to-Many UDFs

    /// <summary>
    /// Order matters here. Parent UDIssueData rows must exist before the multi-select merge looks
    /// up their IssueDataID. Each update method then removes parents that end up with no children.
    /// </summary>
    private async Task UpdateOneToManyUdfs(int issueNumber, IList<FieldUpdate> operations)
    {
        await AddUdIssueDataRecordIfNecessary(issueNumber, operations);
        await UpdateAssociatedIssueUdfs(issueNumber, operations);
        await UpdateMultiSelectUdfs(issueNumber, operations);
    }

    /// <summary>
    /// Runs only when at least one one-to-many operation is an Add. In that case it ensures a
    /// parent row for every distinct field and key pair among all one-to-many operations, Removes
    /// included. Distinct compares the anonymous objects by value. For example, two Adds and one
    /// Remove on multi-select field 7 produce a single check.
    /// </summary>
    private async Task AddUdIssueDataRecordIfNecessary(int issueNumber, IList<FieldUpdate> operations)
    {
        var oneToManyUdfTypes = new[] { PatchCategory.MultiSelect, PatchCategory.AssociatedIssues };
        // With Remove operations only, no parent is created. Removes then act only on parents that
        // already exist.
        if (operations.Any(o => oneToManyUdfTypes.Contains(o.Category) && o.Operation == PatchOperation.Add))
        {
            var udfsToAdd = operations
                .Where(o => oneToManyUdfTypes.Contains(o.Category))
                .Select(o => new
                {
                    UdFieldsId = o.Index,
                    UdfKeyId = (int)GetUdfTypeFromCategory(o.Category)
                }).Distinct().ToList();
            foreach (var udf in udfsToAdd)
            {
                // The existence check and the insert go in one batch, so an existing parent is
                // never duplicated by a repeated call.
                const string sql = @"
					IF NOT EXISTS (
						SELECT * FROM [UDIssueData]
						WHERE [IssueNbr] = @IssueNumber
							AND [UDFieldsID] = @UdFieldsId
							AND [UDFKeyID] = @UdfKeyId)
					BEGIN
						INSERT INTO [UDIssueData] (IssueNbr, UDFieldsID, UDFKeyID)
						VALUES (@IssueNumber, @UdFieldsId, @UdfKeyId)
					END";
                // One round trip is made per distinct field.
                await _connection.ExecuteAsync(sql, new { IssueNumber = issueNumber, UdFieldsId = udf.UdFieldsId, UdfKeyId = udf.UdfKeyId });
            }
        }
    }
    
    /// <summary>
    /// Each associated issue is its own UDAssociatedIssues row keyed by issue, field and linked
    /// issue number. An Add for a link that already exists, or a Remove for one that does not,
    /// changes nothing. Unparsable text becomes null, and because null never satisfies the ON
    /// equality, a Remove with it deletes nothing.
    /// </summary>
    private async Task UpdateAssociatedIssueUdfs(int issueNumber, IList<FieldUpdate> operations)
    {
        var operationsToApply = operations
            .Where(o => o.Category == PatchCategory.AssociatedIssues)
            .Select(u =>
            {
                return new
                {
                    Operation = u.Operation.ToString(),
                    IssueNumber = issueNumber,
                    UDFieldsId = u.Index,
                    UDFKeyId = 9,
                    AssociatedIssueNbr = int.TryParse(u.Value?.ToString(), out var associatedIssueNumber) ? associatedIssueNumber : (int?)null
                };
            })
            .ToList();
        
        var mergeSql = @"
                ;WITH ItemsToUpdate AS
                (
	                SELECT *
	                FROM OPENJSON(@ItemsToUpdate) WITH (
                        Operation           VARCHAR(10)     '$.Operation',
		                IssueNumber		    INT				'$.IssueNumber',
		                UDFieldsId		    INT				'$.UDFieldsId',
		                UDFKeyID		    INT				'$.UDFKeyId',
		                AssociatedIssueNbr	INT             '$.AssociatedIssueNbr'
	                )
                )
                MERGE INTO [UDAssociatedIssues] AS [target]
                USING [ItemsToUpdate] AS [source] ON
	                [source].[IssueNumber] = [target].[IssueNbr]
	                AND [source].[UDFieldsId] = [target].[UDFieldsID]
	                AND [source].[AssociatedIssueNbr] = [target].[AssociatedIssueNbr]
                WHEN MATCHED AND [source].[Operation] = 'Remove' THEN
	                DELETE
                WHEN NOT MATCHED BY TARGET AND [source].[Operation] = 'Add' THEN
	                INSERT (IssueNbr, UDFieldsID, AssociatedIssueNbr)
	                VALUES ([source].[IssueNumber], [source].[UDFieldsID], [source].[AssociatedIssueNbr]);";

        await _connection.ExecuteAsync(mergeSql, new { ItemsToUpdate = JsonSerializer.Serialize(operationsToApply) });
        
        /*
         * For now the app will take care of deleting unused UDIssueData records (namely those with FKID = 9 - associated
         * issues with no associated issues) that were orphaned by the above merge code.
         */
        await ClearOrphanedAssociatedIssueData(issueNumber);
    }

    /// <summary>
    /// Deletes this issue's UDIssueData rows with key id 9 that have no UDAssociatedIssues row for
    /// the same issue and field. It runs after every associated-issues merge, even when the batch
    /// had none, so it also clears parents left behind by earlier calls.
    /// </summary>
    private async Task ClearOrphanedAssociatedIssueData(int issueNumber)
    {
        const string sql = @"
                DELETE [ud]
                FROM [UDIssueData] [ud]
                WHERE
	                [ud].[IssueNbr] = @IssueNumber
	                AND [ud].[UDFKeyID] = @UdfKeyId
	                AND NOT EXISTS (
	                    SELECT * FROM [UDAssociatedIssues] [ui]
	                    WHERE [ud].[UDFieldsID] = [ui].[UDFieldsId]
	                        AND [ud].[IssueNbr] = [ui].[IssueNbr])";
        await _connection.ExecuteAsync(sql, new { IssueNumber = issueNumber, UdfKeyId = 9 });
    }

    /// <summary>
    /// Multi-select choices live in UDIssueData_MultiSelect and are keyed by the parent's
    /// IssueDataID, not by issue number. This is why the parent must be created beforehand. An
    /// unparsable item id becomes null.
    /// </summary>
    private async Task UpdateMultiSelectUdfs(int issueNumber, IList<FieldUpdate> operations)
    {
        var operationsToApply = operations
            .Where(o => o.Category == PatchCategory.MultiSelect)
            .Select(u => new
            {
                Operation = u.Operation.ToString(),
                IssueNumber = issueNumber,
                UDFieldsId = u.Index,
                UDFKeyId = 10,
                ListItemId = int.TryParse(u.Value?.ToString(), out var listItemId) ? listItemId : (int?)null
            })
            .ToList();
        
        // The CTE uses a LEFT JOIN to resolve each operation's parent IssueDataID from issue and
        // field id. The MERGE then matches children on parent id plus list item id: Remove deletes
        // a selected item and Add inserts a missing one.
        var mergeSql = @"
				;WITH ItemsToUpdate AS
				(
					SELECT
						[data].[Operation],
						[data].[IssueNumber],
						[data].[UDFieldsId],
						[data].[UDFKeyId],
						[data].[ListItemId],
						[ud].[IssueDataID]
					FROM OPENJSON(@ItemsToUpdate) WITH (
				        Operation           VARCHAR(10)     '$.Operation',
						IssueNumber		    INT				'$.IssueNumber',
						UDFieldsId		    INT				'$.UDFieldsId',
						UDFKeyId		    INT				'$.UDFKeyId',
						ListItemId      	INT             '$.ListItemId'
					) [data]
					LEFT OUTER JOIN [UDIssueData] [ud] ON
						[data].[IssueNumber] = [ud].[IssueNbr]
							AND [data].[UDFieldsId] = [ud].[UDFieldsID]
				)
				MERGE INTO [UDIssueData_MultiSelect] AS [target]
				USING [ItemsToUpdate] AS [source] ON
					[source].[IssueDataID] = [target].[IssueDataId]
					AND [source].[ListItemId] = [target].[UdListItemId]
				WHEN MATCHED AND [source].[Operation] = 'Remove' THEN
					DELETE
				WHEN NOT MATCHED BY TARGET AND [source].[Operation] = 'Add' THEN
					INSERT (IssueDataId, UdListItemId)
					VALUES ([source].[IssueDataID], [source].[ListItemId]);";
        
        await _connection.ExecuteAsync(mergeSql, new { ItemsToUpdate = JsonSerializer.Serialize(operationsToApply) });
    
        /*
         * For now the app will take care of deleting unused UDIssueData records (namely those with FKID = 10 - multiselect
         * with no associated list items) that were orphaned by the above merge code.
         */
        await ClearOrphanedMultiSelectData(issueNumber);
    }

    /// <summary>
    /// Deletes this issue's UDIssueData rows with key id 10 that have no child row in
    /// UDIssueData_MultiSelect. For example, after the last item of a field is removed, its parent
    /// row goes too.
    /// </summary>
    private async Task ClearOrphanedMultiSelectData(int issueNumber)
    {
        const string sql = @"
				DELETE [ud]
				FROM [UDIssueData] [ud]
				WHERE
					[ud].[IssueNbr] = @IssueNumber
					AND [ud].[UDFKeyId] = @UdfKeyId
					AND NOT EXISTS (
						SELECT * FROM [UDIssueData_MultiSelect] [ui]
						WHERE [ui].[IssueDataId] = [ud].[IssueDataID]
					)";
        await _connection.ExecuteAsync(sql, new { IssueNumber = issueNumber, UdfKeyId = 10 });
    }

    #endregion
    #endregion
    
    #region Issue Tasks

    /// <summary>
    /// Passes the issue number, the initiating user and the changed list fields, serialized as a
    /// JSON string, to the spSaveIssueTasksFromListUdfs stored procedure. All task logic happens in
    /// that procedure.
    /// </summary>
    public async Task SaveIssueTasksFromListUdfs(int issueNumber, IList<ChangedListUdf> changedListUdfs, string initiatingUserId)
    {
        await _connection.ExecuteAsync("spSaveIssueTasksFromListUdfs", new
        {
            IssueNbr = issueNumber,
            ListUDChanges = JsonSerializer.Serialize(changedListUdfs),
            InitiatingUser = initiatingUserId
        }, commandType: CommandType.StoredProcedure);
    }

    #endregion
    #region Helpers

    /// <summary>
    /// Maps a patch category to its UdfType one to one and throws ArgumentOutOfRangeException for
    /// any other category. The callers here pass only Text and LargeText, or MultiSelect and
    /// AssociatedIssues, so the throw arm is reached only if those filters change.
    /// </summary>
    private static UdfType GetUdfTypeFromCategory(PatchCategory category)
    {
        return category switch
        {
            PatchCategory.Text => UdfType.Text,
            PatchCategory.LargeText => UdfType.LargeText,
            PatchCategory.List => UdfType.List,
            PatchCategory.Date => UdfType.Date,
            PatchCategory.YesNo => UdfType.YesNo,
            PatchCategory.Number => UdfType.Number,
            PatchCategory.Decimal => UdfType.Decimal,
            PatchCategory.MultiSelect => UdfType.MultiSelectList,
            PatchCategory.AssociatedIssues => UdfType.AssociatedIssues,
            _ => throw new ArgumentOutOfRangeException(nameof(category), $"Unsupported UDF category: {category}")
        };
    }

    #endregion
}
