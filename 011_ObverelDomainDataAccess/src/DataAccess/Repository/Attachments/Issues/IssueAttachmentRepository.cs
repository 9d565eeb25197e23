/*
 * Stores and reads issue attachments in the Attachments table, where IssueNbr holds the issue, and
 * keeps access ids for unauthenticated links in IssueAttachmentsEmailedAsUnauthenticated. Queries
 * are either built with SqlKata and turned into SQL plus named bindings by the base class's
 * Compile, or written as raw SQL. All of them run through Dapper on the connection given to the
 * base constructor. GetAttachment and Search share GetBaseQueryWithFilters, so a column added to
 * that projection shows up in both, and Search also adds paging and a row transform. The access-id
 * members measure age in minutes, converting days as days × 24 × 60.
 */
using AutoMapper;
using Dapper;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Models.Attachments;
using Obverel.Domain.DataAccess.Repository.Attachments.Interfaces;
using Obverel.Domain.Models;
using Microsoft.Extensions.Logging;
using SqlKata;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Threading.Tasks;
using static System.String;

namespace Obverel.Domain.DataAccess.Repository.Attachments.Issues;

public class IssueAttachmentRepository : DapperRepository, IIssueAttachmentRepository
{
    public IssueAttachmentRepository(IDbConnection connection, ILogger<IssueAttachmentRepository> logger) : base(connection, logger)
    {
    }

    /// <summary>
    /// Returns null when no row matches; Dapper's QuerySingleOrDefault throws if the filter lets
    /// more than one row through, so callers must narrow it, for example by AttachmentId.
    /// </summary>
    public Task<PrivateableQueriedAttachment> GetAttachment(PrivateableAttachmentFilter filter)
    {
        var baseQuery = GetBaseQueryWithFilters(filter);

        var result = Compile(baseQuery);

        return _connection.QuerySingleOrDefaultAsync<PrivateableQueriedAttachment>(result.Sql, result.NamedBindings);
    }

    /// <summary>
    /// Paging is added after the filters so the page is taken from the filtered rows; each mapped
    /// row then passes through IssueAttachmentDecodeTransform.
    /// </summary>
    public async Task<Paged<PrivateableQueriedAttachment>> Search(PrivateableAttachmentFilter filter)
    {
        var baseQueryWithFilters = GetBaseQueryWithFilters(filter);

        var query = baseQueryWithFilters.AddPaging(filter);

        var result = Compile(query);

        return await _connection.QueryPagedResourceAsync<PagedPrivateableQueriedAttachments, PrivateableQueriedAttachment>(result, IssueAttachmentDecodeTransform);
    }

    /// <summary>
    /// The true flag makes SqlKata follow the insert with a fetch of the new identity, which
    /// ExecuteScalarAsync reads back as the new AttachmentID; EntityId is stored as IssueNbr and
    /// the caller's id as CreatedBy.
    /// </summary>
    public async Task<int> Create(CreatePrivateableAttachment attachment, string initiatingUserId)
    {
        var createBuilder = new Query("Attachments")
            .AsInsert(new
            {
                IssueNbr = attachment.EntityId,
                FileName = attachment.FileName,
                OrigFileName = attachment.OrigFileName,
                CreatedBy = initiatingUserId,
                FileSize = attachment.FileSize,
                IsPrivate = attachment.IsPrivate,
                FileHash = attachment.FileHash,
                FileHashVersion = attachment.FileHashVersion
            }, true);

        var result = Compile(createBuilder);

        return await _connection.ExecuteScalarAsync<int>(result.Sql, result.NamedBindings);
    }

    /// <summary>
    /// Stamps the modifier and the database server's GETDATE() alongside the new flag; an unknown
    /// attachmentId updates nothing and raises no error.
    /// </summary>
    public async Task SetAttachmentVisibility(int attachmentId, bool isPrivate, string initiatingUserId)
    {
        await _connection.ExecuteAsync(
            "UPDATE [Attachments] SET [IsPrivate] = @isPrivate, [ModifiedBy] = @initiatingUserId, [ModifiedDate] = GETDATE() WHERE [AttachmentID] = @attachmentId;",
            new { attachmentId, isPrivate, initiatingUserId }
        );
    }

    public async Task Delete(int attachmentId)
    {
        var query = new Query("Attachments")
            .AsDelete()
            .Where("AttachmentID", attachmentId);

        var result = Compile(query);

        await _connection.ExecuteAsync(result.Sql, result.NamedBindings);
    }

    /// <summary>
    /// Rewrites only the two hash columns and, unlike SetAttachmentVisibility, leaves ModifiedBy
    /// and ModifiedDate untouched.
    /// </summary>
    public Task UpdateHash(int attachmentId, string fileHash, int fileHashVersion)
    {
        var sql = Compile(new Query("Attachments")
            .Where("AttachmentID", attachmentId)
            .AsUpdate(new { FileHash = fileHash, FileHashVersion = fileHashVersion }));

        return _connection.ExecuteAsync(sql.Sql, sql.NamedBindings);
    }

    /// <summary>
    /// EXISTS is cast to BIT so Dapper reads a bool, which is true while any row in Attachments
    /// still names this file; no other table is searched.
    /// </summary>
    public Task<bool> IsSharedAttachmentFileReferenced(string fileName)
    {
        const string query = @"SELECT
                CAST(CASE
                    WHEN EXISTS (SELECT * FROM [Attachments] WHERE FileName = @filename) THEN 1
                    ELSE 0
                END AS [BIT]) AS DoesExist";
        return _connection.ExecuteScalarAsync<bool>(query, new { filename = fileName });
    }

    /**
    * @withinDays
    * n< 0 : always authenticated (never)
    * n = 0 : always unauthenticated (forever)
    * n > 0 : based on timestamp
    */
    public Task<bool> WasUnauthenticatedLinkEmailedWithinDays(int attachmentId, int withinDays, Guid unauthenticatedAccessId)
    {
        // Zero days means the link never expires, so only the pairing of access id and attachment
        // is checked, with no age test.
        if (withinDays == 0)
        {
            const string query = @"SELECT
                CAST(CASE
                    WHEN EXISTS (
                        SELECT * FROM [IssueAttachmentsEmailedAsUnauthenticated]
                        WHERE Id = @unauthenticatedAccessId AND AttachmentID = @attachmentId
                    ) THEN 1
                    ELSE 0
                END AS [BIT]) AS DoesExist";

            return _connection.ExecuteScalarAsync<bool>(query, new { attachmentId, unauthenticatedAccessId });
        }
        else
        {
            // Example: withinDays 3 becomes 4320 minutes, and a row matches while DATEDIFF, which
            // counts minute boundaries crossed since CreatedDate, stays below that. A negative
            // withinDays gives a negative bound that no row created before now can meet, so the
            // result is false.
            const string query = @"SELECT
                CAST(CASE
                    WHEN EXISTS (
                        SELECT * FROM [IssueAttachmentsEmailedAsUnauthenticated]
                        WHERE Id = @unauthenticatedAccessId AND AttachmentID = @attachmentId AND DATEDIFF(mi, [CreatedDate], GETDATE()) < @withinMinutes
                    ) THEN 1
                    ELSE 0
                END AS [BIT]) AS DoesExist";
            return _connection.ExecuteScalarAsync<bool>(query, new { attachmentId, withinMinutes = withinDays * 24 * 60, unauthenticatedAccessId });
        }
    }

    /// <summary>
    /// Deletes rows whose age in minutes is strictly greater than the limit; with 2 days the limit
    /// is 2880, so a row exactly 2880 minutes old survives until a later run.
    /// </summary>
    public Task RemoveIssueAttachmentsEmailedAsUnauthenticatedPastDaysToRemainUnauthenticated(int daysToRemainUnauthenticated)
    {
        const string table = "IssueAttachmentsEmailedAsUnauthenticated";
        var query = new Query(table)
            .AsDelete()
            .WhereRaw("DATEDIFF(mi, [CreatedDate], GETDATE()) > ?", daysToRemainUnauthenticated * 24 * 60);
        
        var result = Compile(query);
        return _connection.ExecuteAsync(result.Sql, result.NamedBindings);
    }

    /// <summary>
    /// A zero Id means the row carried no AttachmentID, and such rows become null; any other row is
    /// returned as a new object with every field copied.
    /// </summary>
    private static PrivateableQueriedAttachment IssueAttachmentDecodeTransform(PrivateableQueriedAttachment privateableQueriedAttachment)
    {
        if (privateableQueriedAttachment.Id == 0)
        {
            return null;
        }

        return new PrivateableQueriedAttachment
        {
            Id = privateableQueriedAttachment.Id,
            EntityId = privateableQueriedAttachment.EntityId,
            FileName = privateableQueriedAttachment.FileName,
            OrigFileName = privateableQueriedAttachment.OrigFileName,
            CreatedByUserId = privateableQueriedAttachment.CreatedByUserId,
            CreatedByUserIid = privateableQueriedAttachment.CreatedByUserIid,
            CreatedByUserName = privateableQueriedAttachment.CreatedByUserName,
            ModifiedByUserId = privateableQueriedAttachment.ModifiedByUserId,
            ModifiedByUserIid = privateableQueriedAttachment.ModifiedByUserIid,
            ModifiedByUserName = privateableQueriedAttachment.ModifiedByUserName,
            CreatedDate = privateableQueriedAttachment.CreatedDate,
            ModifiedDate = privateableQueriedAttachment.ModifiedDate,
            FileSize = privateableQueriedAttachment.FileSize,
            IsPrivate = privateableQueriedAttachment.IsPrivate,
            FileHash = privateableQueriedAttachment.FileHash,
            FileHashVersion = privateableQueriedAttachment.FileHashVersion,
        };
    }

    /// <summary>
    /// Left joins keep attachments whose creator or modifier has no Users row, leaving the user
    /// number and name columns null. The braces use SqlKata's expanded-column syntax to prefix each
    /// listed column with the alias. The nameof aliases make the column names match
    /// PrivateableQueriedAttachment properties for Dapper, so renaming a property renames its alias
    /// too.
    /// </summary>
    private static Query GetBaseQueryWithFilters(PrivateableAttachmentFilter filter)
    {
        var baseQuery = new Query("Attachments AS a")
            .LeftJoin("Users AS CBU", "CBU.UserID", "a.CreatedBy", "=")
            .LeftJoin("Users AS MBU", "MBU.UserID", "a.ModifiedBy", "=")
            .Select($"a.{{AttachmentID AS {nameof(PrivateableQueriedAttachment.Id)}, IssueNbr AS {nameof(PrivateableQueriedAttachment.EntityId)}, FileName, OrigFileName, CreatedBy AS {nameof(PrivateableQueriedAttachment.CreatedByUserId)}, CreatedDate, ModifiedBy AS {nameof(PrivateableQueriedAttachment.ModifiedByUserId)}, ModifiedDate, FileSize, IsPrivate, FileHash, FileHashVersion}}")
            .Select($"CBU.{{UserNbr as {nameof(PrivateableQueriedAttachment.CreatedByUserIid)}, DisplayName as {nameof(PrivateableQueriedAttachment.CreatedByUserName)}}}")
            .Select($"MBU.{{UserNbr as {nameof(PrivateableQueriedAttachment.ModifiedByUserIid)},  DisplayName as {nameof(PrivateableQueriedAttachment.ModifiedByUserName)}}}");

        var filterQuery = baseQuery
            .DefaultIntFilter(filter.AttachmentId, "a.AttachmentId", false)
            .DefaultIntFilter(filter.EntityId, "a.IssueNbr", false)
            .DefaultBooleanFilter(filter.IsPrivate, "a.IsPrivate", false)
            .DefaultIntFilter(filter.FileHashVersion, "a.FileHashVersion", false)
            .DefaultStringFilter(filter.FileHash, "a.FileHash", false);
        return filterQuery;
    }

    /// <summary>
    /// Inserts one row for each non-private attachment of the issue, each with its own newId(),
    /// captures the inserted pairs through OUTPUT into a table variable and returns them. An issue
    /// with no public attachments inserts nothing and yields an empty sequence. Dapper fills each
    /// tuple by column position.
    /// </summary>
    public async Task<IEnumerable<(Guid AccessId, int AttachmentId)>> GenerateUnauthenticatedAccessIdsForPublicAttachments(int entityId, string initiatingUserId)
    {
        const string query = @"DECLARE @unauthenticatedIds TABLE (Id UNIQUEIDENTIFIER NOT NULL, AttachmentId INT NOT NULL)
              	    INSERT INTO IssueAttachmentsEmailedAsUnauthenticated ([Id], [AttachmentID])
                    OUTPUT INSERTED.ID, INSERTED.AttachmentID INTO @unauthenticatedIds(ID, AttachmentId)
                    SELECT DISTINCT newId() AS ID, AttachmentID FROM Attachments WHERE  IssueNbr = @entityId AND IsPrivate = 0;
                    SELECT ID, AttachmentId FROM @unauthenticatedIds
            ";

        return await _connection.QueryAsync<(Guid unauthenticatedId, int attachmentId)>(query, new { entityId, initiatingUserId });
    }
}
