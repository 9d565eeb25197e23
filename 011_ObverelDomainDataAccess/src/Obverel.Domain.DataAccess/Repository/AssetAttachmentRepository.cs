/*
 * Reads and writes rows of InvItemAttachments, the attachments linked to an asset item, with
 * Dapper calls made directly on the injected connection and parameters bound from anonymous
 * objects or from the attachment itself.
 */
using Dapper;
using Obverel.Domain.DataAccess.Models.AssetManagement;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Microsoft.Extensions.Logging;
using System.Data;

namespace Obverel.Domain.DataAccess.Repository;

public class AssetAttachmentRepository : DapperRepository, IAttachmentRepository<AssetAttachment>
{
    public AssetAttachmentRepository(IDbConnection connection, ILogger<AssetAttachmentRepository> logger) : base(connection, logger)
    {
    }

    public Task<AssetAttachment> GetAttachmentByID(int attachmentID)
    {
        // QuerySingleAsync throws when no row, or more than one row, has the given AttachmentID.
        return _connection.QuerySingleAsync<AssetAttachment>(
            "SELECT * FROM [dbo].[InvItemAttachments] WHERE [AttachmentID] = @AttachmentId",
            new
            {
                AttachmentId = attachmentID
            }
        );
    }

    public Task InsertAndSaveAsync(AssetAttachment attachment)
    {
        // Dapper fills each @ placeholder from the same-named property of attachment, so all six
        // properties must exist on AssetAttachment.
        return _connection.ExecuteAsync(
            @"INSERT INTO [dbo].[InvItemAttachments] (InvItemID, FileName, OrigFileName, CreatedBy, CreatedDate, FileSize) 
                VALUES (@InvItemID, @FileName, @OrigFileName, @CreatedBy, @CreatedDate, @FileSize) ", attachment
        );
    }

    public Task<IEnumerable<AssetAttachment>> GetAttachmentsByEntityId(int invItemId)
    {
        // Yields an empty sequence when the item has no attachments.
        return _connection.QueryAsync<AssetAttachment>(
            "SELECT * FROM [dbo].[InvItemAttachments] WHERE [InvItemID] = @InvItemID",
            new
            {
                InvItemID = invItemId
            }
        );
    }

    public async Task<bool> IsSharedAttachmentFileReferenced(string fileName)
    {
        return false;
    }

    public async Task<bool> IsUnauthenticatedLinkAvailable(int attachmentId, DateTime linkCutoff)
    {
        return false;
    }
}
