/*
 * Stores and reads quick pick attachment rows, building most SQL with SqlKata and running it
 * through Dapper on the shared connection. Reads start from one select that joins Users twice,
 * once for the creator and once for the last modifier. GetAttachment and Search add the filter
 * conditions from GetBaseQueryWithFilters, and Search also adds paging. Create returns the new
 * AttachmentID, SetAttachmentVisibility and Delete change one row by that id, and
 * IsSharedAttachmentFileReferenced tells whether any row still names a given file.
 */
using Dapper;
using SqlKata;
using System.Data;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Models.Attachments;
using Obverel.Domain.DataAccess.Repository.Attachments.Interfaces;
using Obverel.Domain.Models;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.DataAccess.Repository.Attachments.QuickPicks;

public class QuickPickAttachmentRepository : DapperRepository, IQuickPickAttachmentRepository
{
    public QuickPickAttachmentRepository(
        IDbConnection connection,
        ILogger<QuickPickAttachmentRepository> logger) : base(connection, logger)
    {
    }

    /// <summary>
    /// Returns null when no row matches, and Dapper's QuerySingleOrDefault throws if the filters
    /// match more than one row, so the filter has to pick out a single attachment.
    /// </summary>
    public Task<PrivateableQueriedAttachment?> GetAttachment(PrivateableAttachmentFilter filter)
    {
        var query = GetBaseQueryWithFilters(filter);

        var result = Compile(query);
        return _connection.QuerySingleOrDefaultAsync<PrivateableQueriedAttachment?>(result.Sql, result.NamedBindings);
    }

    /// <summary>
    /// Lists every attachment of one quick pick with the same columns as the filtered query, with
    /// rows coming straight from Dapper rather than through QuickPickAttachmentDecodeTransform.
    /// </summary>
    public Task<IEnumerable<PrivateableQueriedAttachment?>> GetAttachments(int entityId)
    {
        var query = new Query("QuickPickAttachments AS qpa")
            .LeftJoin("Users AS CBU", "CBU.UserID", "qpa.CreatedBy", "=")
            .LeftJoin("Users AS MBU", "MBU.UserID", "qpa.ModifiedBy", "=")
            .Select("qpa.{AttachmentID AS Id, QuickPickID AS EntityId, FileName, OrigFileName, CreatedBy AS CreatedByUserId, CreatedDate, ModifiedBy AS ModifiedByUserId, ModifiedDate, FileSize, IsPrivate}")
            .Select("CBU.{UserNbr as CreatedByUserIid, DisplayName as CreatedByUserName}")
            .Select("MBU.{UserNbr as ModifiedByUserIid,  DisplayName as ModifiedByUserName}")
            .Where("qpa.QuickPickID", entityId);

        var result = Compile(query);
        return _connection.QueryAsync<PrivateableQueriedAttachment?>(result.Sql, result.NamedBindings);
    }

    public async Task<Paged<PrivateableQueriedAttachment?>> Search(PrivateableAttachmentFilter filter)
    {
        var query = GetBaseQueryWithFilters(filter)
            .AddPaging(filter);

        var result = Compile(query);

        // Passes QuickPickAttachmentDecodeTransform as the transform argument for the paged
        // result.
        return await _connection.QueryPagedResourceAsync<PagedPrivateableQueriedAttachments, PrivateableQueriedAttachment?>(result, QuickPickAttachmentDecodeTransform);
    }

    public async Task<int> Create(CreatePrivateableAttachment attachment, string initiatingUserId)
    {
        // The true argument makes SqlKata append a select of the new identity, which
        // ExecuteScalarAsync returns as the AttachmentID.
        var query = new Query("QuickPickAttachments")
            .AsInsert(new
            {
                QuickPickID = attachment.EntityId,
                attachment.FileName,
                attachment.OrigFileName,
                CreatedBy = initiatingUserId,
                attachment.FileSize,
                attachment.IsPrivate,
                attachment.FileHash,
                attachment.FileHashVersion
            }, true);

        var result = Compile(query);
        
        return await _connection.ExecuteScalarAsync<int>(result.Sql, result.NamedBindings);
    }

    public async Task SetAttachmentVisibility(int attachmentId, bool isPrivate, string initiatingUserId)
    {
        // ModifiedDate is taken from the database server's clock with GETDATE(), while the
        // modifying user id comes from the caller.
        const string sql = "UPDATE [QuickPickAttachments] " +
                           "SET [IsPrivate] = @isPrivate, [ModifiedBy] = @initiatingUserId, [ModifiedDate] = GETDATE() " +
                           "WHERE [AttachmentID] = @attachmentId;";

        await _connection.ExecuteAsync(sql, new { isPrivate, initiatingUserId, attachmentId });
    }

    public async Task Delete(int attachmentId)
    {
        // Removes only the database row. IsSharedAttachmentFileReferenced reports whether any row
        // still names a given FileName.
        var query = new Query("QuickPickAttachments")
            .AsDelete()
            .Where("AttachmentID", attachmentId);

        var result = Compile(query);
        await _connection.ExecuteAsync(result.Sql, result.NamedBindings);
    }

    /// <summary>
    /// CASE over EXISTS yields a single BIT, read as true when at least one QuickPickAttachments
    /// row has this FileName and false otherwise.
    /// </summary>
    public Task<bool> IsSharedAttachmentFileReferenced(string fileName) =>
        _connection.ExecuteScalarAsync<bool>(
            @"SELECT
                CAST(CASE
                    WHEN EXISTS (SELECT * FROM [QuickPickAttachments] WHERE FileName = @filename) THEN 1
                    ELSE 0
                END AS [BIT]) AS DoesExist", new { filename = fileName });
    
    #region Private Methods

    /// <summary>
    /// A row whose Id is 0 becomes null, and any other row is copied field by field into a new
    /// instance with the same values.
    /// </summary>
    private static PrivateableQueriedAttachment? QuickPickAttachmentDecodeTransform(
        PrivateableQueriedAttachment privateableQueriedAttachment)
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
            IsPrivate = privateableQueriedAttachment.IsPrivate
        };
    }

    private static Query GetBaseQueryWithFilters(PrivateableAttachmentFilter filter)
    {
        // Both joins are LEFT, so attachments whose CreatedBy or ModifiedBy has no Users row still
        // come back with those user columns null. The braces are SqlKata shorthand for several
        // columns of one table, and each alias must match a PrivateableQueriedAttachment property
        // for Dapper to fill it.
        return new Query("QuickPickAttachments AS qpa")
            .LeftJoin("Users AS CBU", "CBU.UserID", "qpa.CreatedBy", "=")
            .LeftJoin("Users AS MBU", "MBU.UserID", "qpa.ModifiedBy", "=")
            .Select("qpa.{AttachmentID AS Id, QuickPickID AS EntityId, FileName, OrigFileName, CreatedBy AS CreatedByUserId, CreatedDate, ModifiedBy AS ModifiedByUserId, ModifiedDate, FileSize, IsPrivate}")
            .Select("CBU.{UserNbr as CreatedByUserIid, DisplayName as CreatedByUserName}")
            .Select("MBU.{UserNbr as ModifiedByUserIid,  DisplayName as ModifiedByUserName}")
            .DefaultIntFilter(filter.AttachmentId, "qpa.AttachmentID")
            .DefaultIntFilter(filter.EntityId, "qpa.QuickPickID")
            .DefaultBooleanFilter(filter.IsPrivate, "qpa.IsPrivate");
    }

    #endregion
}
