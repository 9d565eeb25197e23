/*
 * Reads and writes quick-note attachment rows with Dapper on the connection held by
 * DapperRepository. Some statements are built with SqlKata and turned into SQL text plus named
 * parameters by the base class's Compile, and others are written as raw T-SQL. Search starts from
 * GetBaseQuery, then applies the filter and then the sorts. Create returns the new row's id.
 * Delete passes the ids of the deleted rows to an audit procedure together with the initiating
 * user.
 */
using Dapper;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Models.Attachments;
using Obverel.Domain.DataAccess.QueryBuilder;
using Obverel.Domain.DataAccess.Repository.QuickNote.Interfaces;
using Obverel.Domain.Models.QuickNote;
using Microsoft.Extensions.Logging;
using SqlKata;
using System.Data;

namespace Obverel.Domain.DataAccess.Repository.QuickNote;

public class QuickNoteAttachmentRepository : DapperRepository, IQuickNoteAttachmentRepository
{
    public QuickNoteAttachmentRepository(IDbConnection connection, ILogger<QuickNoteAttachmentRepository> logger)
        : base(connection, logger)
    {
    }

    public Task<IEnumerable<PrivateableQueriedAttachment>> Search(QuickNoteAttachmentFilter filter)
    {
        // Filters are added before sorting, and the whole query is compiled once. Dapper then
        // binds query.NamedBindings to the parameter names in query.Sql.
        var query = Compile(GetBaseQuery().AddFilters(filter).Sort(filter.Sorts));

        return _connection.QueryAsync<PrivateableQueriedAttachment>(query.Sql, query.NamedBindings);
    }

    public Task<int> Create(CreatePrivateableAttachment attachmentCreate, string initiatingUserId)
    {
        // QuickNoteId is filled from the generic EntityId. The true argument asks SqlKata to
        // return the inserted identity, which is why ExecuteScalarAsync yields the new Id.
        var sql = new Query("QuickNoteAttachments")
            .AsInsert(new
            {
                attachmentCreate.OrigFileName,
                attachmentCreate.FileName,
                QuickNoteId = attachmentCreate.EntityId,
                attachmentCreate.FileSize,
                CreatedBy = initiatingUserId,
                attachmentCreate.IsPrivate,
                attachmentCreate.FileHash,
                attachmentCreate.FileHashVersion,
            }, true);

        var compiled = Compile(sql);

        return _connection.ExecuteScalarAsync<int>(compiled.Sql, compiled.NamedBindings);
    }

    public async Task SetAttachmentVisibility(int attachmentId, bool isPrivate, string initiatingUserId)
    {
        // ModifiedDate comes from the database clock, not the caller. The affected-row count is
        // discarded, so an unknown attachmentId changes nothing and raises no error.
        _ = await _connection.ExecuteAsync(
            "UPDATE [QuickNoteAttachments] SET [IsPrivate] = @isPrivate, [ModifiedBy] = @initiatingUserId, [ModifiedDate] = GETDATE() WHERE [Id] = @attachmentId;",
            new { isPrivate = isPrivate, initiatingUserId = initiatingUserId, attachmentId = attachmentId });
    }

    public Task Delete(int id, string initiatingUserId)
    {
        // The OUTPUT clause collects each deleted Id into a table variable of type
        // ctAdminAuditHistory_RowKeys, and the procedure receives that variable to record
        // initiatingUserId for those deletes. The declare, the delete and the execute must run in
        // one batch because the table variable only exists within it. An unknown id leaves the
        // variable empty.
        return _connection.ExecuteAsync(
            """
                DECLARE @rowKeysDeleted ctAdminAuditHistory_RowKeys;

                DELETE FROM [QuickNoteAttachments]
                OUTPUT 'QuickNoteAttachments' AS ChangedTable, [DELETED].[Id] AS RowKey INTO @rowKeysDeleted
                WHERE [QuickNoteAttachments].[Id] = @id;

                EXECUTE spAdminAuditHistory_SetInitiatingUserIdForDeletes @initiatingUserId, @rowKeysDeleted
                """,
            new { id = id, initiatingUserId = initiatingUserId });
    }

    public Task<bool> IsSharedAttachmentFileReferenced(string fileName)
    {
        // Yields true when at least one attachment row has exactly this FileName. EXISTS stops at
        // the first match, and the cast to BIT lets Dapper read the scalar as bool.
        string query = """
            SELECT
                CAST(CASE
                    WHEN EXISTS (SELECT * FROM [QuickNoteAttachments] WHERE FileName = @filename) THEN 1
                    ELSE 0
                END AS [BIT]) AS DoesExist
            """;

        return _connection.ExecuteScalarAsync<bool>(query, new { filename = fileName });
    }

    private Query GetBaseQuery()
    {
        // Column aliases line up with the properties of PrivateableQueriedAttachment. Left joins
        // keep attachments whose CreatedBy or ModifiedBy has no Users row, and for those the user
        // number and display name come back null.
        return new Query("QuickNoteAttachments AS qna")
            .LeftJoin("Users AS CBU", "CBU.UserID", "qna.CreatedBy", "=")
            .LeftJoin("Users AS MBU", "MBU.UserID", "qna.ModifiedBy", "=")
            .Select("qna.{Id, QuickNoteId AS EntityId, FileName, OrigFileName, CreatedBy AS CreatedByUserId, CreatedDate, FileSize, ModifiedBy, ModifiedDate, IsPrivate}")
            .Select("CBU.{UserNbr as CreatedByUserIid, DisplayName as CreatedByUserName}")
            .Select("MBU.{UserNbr as ModifiedByUserIid,  DisplayName as ModifiedByUserName}");
    }
}
