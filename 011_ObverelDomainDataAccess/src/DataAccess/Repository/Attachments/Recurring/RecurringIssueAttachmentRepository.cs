/*
 * Stores and reads attachments of recurring issues in the RecurringAttachments table, keyed by
 * RecurringID, using SqlKata queries compiled by the base class or raw SQL, all run through Dapper
 * on the injected connection. GetAttachment and Search share GetBaseQueryWithFilters.
 * GetAttachments builds the same projection inline with a fixed RecurringID condition, so a column
 * change must be made in both places. Create writes FileHash and FileHashVersion, but neither read
 * projection selects them and the decode transform does not copy them.
 */
using Dapper;

using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Models.Attachments;
using Obverel.Domain.Models;
using Microsoft.Extensions.Logging;
using SqlKata;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Threading.Tasks;
using static System.String;
using Obverel.Domain.DataAccess.Repository.Attachments.Interfaces;

namespace Obverel.Domain.DataAccess.Repository.Attachments.Issues;

public class RecurringIssueAttachmentRepository : DapperRepository, IRecurringIssueAttachmentRepository
{
    public RecurringIssueAttachmentRepository(IDbConnection connection, ILogger<RecurringIssueAttachmentRepository> logger) : base(connection, logger)
    {

    }

    /// <summary>
    /// Yields null when nothing matches; Dapper's QuerySingleOrDefault throws when the filter lets
    /// more than one row through.
    /// </summary>
    public Task<PrivateableQueriedAttachment> GetAttachment(PrivateableAttachmentFilter filter)
    {
        var baseQuery = GetBaseQueryWithFilters(filter);

        var result = Compile(baseQuery);

        return _connection.QuerySingleOrDefaultAsync<PrivateableQueriedAttachment>(result.Sql, result.NamedBindings);
    }
    /// <summary>
    /// Returns every attachment of one recurring issue with no paging and no decode transform; an
    /// entity with no attachments gives an empty sequence.
    /// </summary>
    public Task<IEnumerable<PrivateableQueriedAttachment>> GetAttachments(int entityId)
    {
        var query = new Query("RecurringAttachments AS ra")
            .LeftJoin("Users AS CBU", "CBU.UserID", "ra.CreatedBy", "=")
            .LeftJoin("Users AS MBU", "MBU.UserID", "ra.ModifiedBy", "=")
            .Select($"ra.{{AttachmentID AS {nameof(PrivateableQueriedAttachment.Id)}, RecurringID AS {nameof(PrivateableQueriedAttachment.EntityId)}, FileName, OrigFileName, CreatedBy AS {nameof(PrivateableQueriedAttachment.CreatedByUserId)}, CreatedDate, ModifiedBy AS {nameof(PrivateableQueriedAttachment.ModifiedByUserId)}, ModifiedDate, FileSize, IsPrivate}}")
            .Select($"CBU.{{UserNbr as {nameof(PrivateableQueriedAttachment.CreatedByUserIid)}, DisplayName as {nameof(PrivateableQueriedAttachment.CreatedByUserName)}}}")
            .Select($"MBU.{{UserNbr as {nameof(PrivateableQueriedAttachment.ModifiedByUserIid)},  DisplayName as {nameof(PrivateableQueriedAttachment.ModifiedByUserName)}}}")
            .Where("ra.RecurringID", entityId);

        var result = Compile(query);

        return _connection.QueryAsync<PrivateableQueriedAttachment>(result.Sql, result.NamedBindings);
    }

    /// <summary>
    /// Filters first, then pages, then passes each mapped row through
    /// RecurringAttachmentDecodeTransform.
    /// </summary>
    public async Task<Paged<PrivateableQueriedAttachment>> Search(PrivateableAttachmentFilter filter)
    {
        var baseQueryWithFilters = GetBaseQueryWithFilters(filter);

        var query = baseQueryWithFilters.AddPaging(filter);

        var result = Compile(query);

        return await _connection.QueryPagedResourceAsync<PagedPrivateableQueriedAttachments, PrivateableQueriedAttachment>(result, RecurringAttachmentDecodeTransform);
    }

    /// <summary>
    /// Passing true makes SqlKata append a fetch of the inserted identity, which ExecuteScalarAsync
    /// returns as the new AttachmentID; EntityId lands in RecurringID.
    /// </summary>
    public async Task<int> Create(CreatePrivateableAttachment attachment, string initiatingUserId)
    {
        var createBuilder = new Query("RecurringAttachments")
            .AsInsert(new
            {
                RecurringID = attachment.EntityId,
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
    /// Records the modifier and the server's GETDATE() with the new flag; a missing attachmentId
    /// changes nothing and raises no error.
    /// </summary>
    public async Task SetAttachmentVisibility(int attachmentId, bool isPrivate, string initiatingUserId)
    {
        await _connection.ExecuteAsync(
            "UPDATE [RecurringAttachments] SET [IsPrivate] = @isPrivate, [ModifiedBy] = @initiatingUserId, [ModifiedDate] = GETDATE() WHERE [AttachmentID] = @attachmentId;",
            new { attachmentId, isPrivate, initiatingUserId }
        );
    }

    /// <summary>
    /// An unknown attachmentId deletes nothing and raises no error.
    /// </summary>
    public async Task Delete(int attachmentId)
    {
        var query = new Query("RecurringAttachments")
            .AsDelete()
            .Where("AttachmentID", attachmentId);

        var result = Compile(query);

        await _connection.ExecuteAsync(result.Sql, result.NamedBindings);
    }

    /// <summary>
    /// True when any RecurringAttachments row names this file; the issue Attachments table is not
    /// consulted, and EXISTS is cast to BIT so Dapper reads a bool.
    /// </summary>
    public Task<bool> IsSharedAttachmentFileReferenced(string fileName)
    {
        const string query = @"SELECT
                CAST(CASE
                    WHEN EXISTS (SELECT * FROM [RecurringAttachments] WHERE FileName = @filename) THEN 1
                    ELSE 0
                END AS [BIT]) AS DoesExist";
        return _connection.ExecuteScalarAsync<bool>(query, new { filename = fileName });
    }

    /// <summary>
    /// Rows with Id 0 carry no AttachmentID and map to null; other rows are copied field by field,
    /// with FileHash and FileHashVersion left at their defaults.
    /// </summary>
    private static PrivateableQueriedAttachment RecurringAttachmentDecodeTransform(PrivateableQueriedAttachment privateableQueriedAttachment)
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
            CreatedDate = privateableQueriedAttachment.CreatedDate,
            ModifiedByUserId = privateableQueriedAttachment.ModifiedByUserId,
            ModifiedByUserIid = privateableQueriedAttachment.ModifiedByUserIid,
            ModifiedByUserName = privateableQueriedAttachment.ModifiedByUserName,
            ModifiedDate = privateableQueriedAttachment.ModifiedDate,
            FileSize = privateableQueriedAttachment.FileSize,
            IsPrivate = privateableQueriedAttachment.IsPrivate,
        };
    }

    /// <summary>
    /// Left joins keep rows whose creator or modifier is missing from Users, with null user
    /// columns. The nameof aliases tie each selected column to a PrivateableQueriedAttachment
    /// property for Dapper. Only attachment id, recurring id and visibility are filtered here,
    /// unlike the issue repository, which also filters by hash.
    /// </summary>
    private static Query GetBaseQueryWithFilters(PrivateableAttachmentFilter filter)
    {
        var baseQuery = new Query("RecurringAttachments AS ra")
            .LeftJoin("Users AS CBU", "CBU.UserID", "ra.CreatedBy", "=")
            .LeftJoin("Users AS MBU", "MBU.UserID", "ra.ModifiedBy", "=")
            .Select($"ra.{{AttachmentID AS {nameof(PrivateableQueriedAttachment.Id)}, RecurringID AS {nameof(PrivateableQueriedAttachment.EntityId)}, FileName, OrigFileName, CreatedBy AS {nameof(PrivateableQueriedAttachment.CreatedByUserId)}, CreatedDate, ModifiedBy AS {nameof(PrivateableQueriedAttachment.ModifiedByUserId)}, ModifiedDate, FileSize, IsPrivate}}")
            .Select($"CBU.{{UserNbr as {nameof(PrivateableQueriedAttachment.CreatedByUserIid)}, DisplayName as {nameof(PrivateableQueriedAttachment.CreatedByUserName)}}}")
            .Select($"MBU.{{UserNbr as {nameof(PrivateableQueriedAttachment.ModifiedByUserIid)},  DisplayName as {nameof(PrivateableQueriedAttachment.ModifiedByUserName)}}}");

        var filterQuery = baseQuery
            .DefaultIntFilter(filter.AttachmentId, "ra.AttachmentID", false)
            .DefaultIntFilter(filter.EntityId, "ra.RecurringID", false)
            .DefaultBooleanFilter(filter.IsPrivate, "ra.IsPrivate", false);
        return filterQuery;
    }
}
