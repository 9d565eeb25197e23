/*
 * Reads and writes the Attachments table with plain parameterised SQL through Dapper on the
 * inherited connection. It also checks for existence in IssueAttachmentsEmailedAsUnauthenticated.
 * Each method returns Dapper's task directly rather than awaiting it, and the insert relies on
 * Dapper binding Attachment properties to parameters by name.
 */
using Dapper;
using Obverel.Domain.DataAccess.Models.Issues;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Microsoft.Extensions.Logging;
using System.Data;

namespace Obverel.Domain.DataAccess.Repository
{
    public class IssueAttachmentRepository(IDbConnection connection, ILogger<IssueAttachmentRepository> logger)
        : DapperRepository(connection, logger), IAttachmentRepository<Attachment>
    {
        public Task<Attachment> GetAttachmentByID(int attachmentID)
        {
            // QuerySingleAsync throws when no row, or more than one row, matches the id, rather
            // than returning null.
            return _connection.QuerySingleAsync<Attachment>(
                "SELECT * FROM [dbo].[Attachments] WHERE [AttachmentID] = @AttachmentId", 
                new {AttachmentId = attachmentID});
        }

        public Task InsertAndSaveAsync(Attachment attachment)
        {
            // The key column is not supplied and the new id is not returned.
            return _connection.ExecuteAsync(
                @"INSERT INTO [dbo].[Attachments] (IssueNbr, FileName, OrigFileName, CreatedBy, CreatedDate, FileSize, IsPrivate) 
                VALUES (@IssueNbr, @FileName, @OrigFileName, @CreatedBy, @CreatedDate, @FileSize, @IsPrivate) ",
                attachment);
        }

        public Task<IEnumerable<Attachment>> GetAttachmentsByEntityId(int issueNbr)
        {
            // Yields an empty sequence when the issue has no attachments.
            return _connection.QueryAsync<Attachment>(
                "SELECT * FROM [dbo].[Attachments] WHERE [IssueNbr] = @IssueNbr", 
                new {IssueNbr = issueNbr});
        }

        public Task<bool> IsSharedAttachmentFileReferenced(string fileName)
        {
            // Returns true when any attachment row, for any issue, still names the file, and false
            // otherwise.
            return _connection.ExecuteScalarAsync<bool>(
                @"SELECT
                CAST(CASE
                    WHEN EXISTS (SELECT * FROM [Attachments] WHERE FileName = @filename) THEN 1
                    ELSE 0
                END AS [BIT]) AS DoesExist", 
                new {filename = fileName});
        }

        public Task<bool> IsUnauthenticatedLinkAvailable(int attachmentId, DateTime linkCutoff)
        {
            // Returns true only for a record with CreatedDate strictly after linkCutoff, so a
            // record created exactly at the cutoff does not count.
            return _connection.ExecuteScalarAsync<bool>(
                @"SELECT
                CAST(CASE
                    WHEN EXISTS (
                        SELECT * FROM [IssueAttachmentsEmailedAsUnauthenticated]
                        WHERE AttachmentID = @attachmentId AND CreatedDate > @linkCutoff
                    ) THEN 1
                    ELSE 0
                END AS [BIT]) AS DoesExist", 
                new {attachmentId, linkCutoff});
        }
    }
}
