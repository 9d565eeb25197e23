/*
 * Reads and writes software attachment rows in the InvSWAttachments table through Dapper, on the
 * connection held by the base repository. Each method sends one parameterized SQL statement, and
 * Dapper binds the @names either from an anonymous object or from the attachment's own properties.
 */
using Dapper;
using Obverel.Domain.DataAccess.Models.AssetManagement;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository
{
    public class SoftwareAttachmentRepository : DapperRepository, IAttachmentRepository<SoftwareAttachment>
    {
        public SoftwareAttachmentRepository(IDbConnection connection, ILogger<SoftwareAttachmentRepository> logger) : base(connection, logger) { }

        /// <summary>
        /// QuerySingleAsync throws unless exactly one row matches, so an unknown ID surfaces as an
        /// exception, not as null.
        /// </summary>
        public Task<SoftwareAttachment> GetAttachmentByID(int attachmentID) => _connection.QuerySingleAsync<SoftwareAttachment>(
                @"SELECT * FROM [dbo].[InvSWAttachments] WHERE [AttachmentID] = @AttachmentId",
                new
                {
                    AttachmentId = attachmentID
                });

        public Task InsertAndSaveAsync(SoftwareAttachment attachment) => _connection.ExecuteAsync(
                @"INSERT INTO [dbo].[InvSWAttachments] (InvSWMasterID, FileName, OrigFileName, CreatedBy, CreatedDate, FileSize) 
                VALUES (@InvSWMasterID, @FileName, @OrigFileName, @CreatedBy, @CreatedDate, @FileSize) ",
                attachment);

        /// <summary>
        /// Returns an empty sequence when the master record has no attachments.
        /// </summary>
        public Task<IEnumerable<SoftwareAttachment>> GetAttachmentsByEntityId(int InvSWMasterID) => _connection.QueryAsync<SoftwareAttachment>(
                @"SELECT * FROM [dbo].[InvSWAttachments] WHERE [InvSWMasterID] = @InvSWMasterID",
                new
                {
                    InvSWMasterID = InvSWMasterID
                });

        public async Task<bool> IsSharedAttachmentFileReferenced(string fileName)
        {
            return false;
        }

        public async Task<bool> IsUnauthenticatedLinkAvailable(int attachmentId, DateTime linkCutoff)
        {
            return false;
        }
    }
}
