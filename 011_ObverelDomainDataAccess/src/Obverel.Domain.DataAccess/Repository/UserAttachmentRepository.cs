/*
 * Reads and writes user attachment rows in the UserAttachments table with hand-written SQL run
 * through Dapper on the base repository's connection. It binds the @names from anonymous objects
 * or from the attachment's properties.
 */
using Dapper;
using Obverel.Domain.DataAccess.Models.Users;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository
{
    public class UserAttachmentRepository : DapperRepository, IAttachmentRepository<UserAttachment>
    {
        public UserAttachmentRepository(IDbConnection connection, ILogger<UserAttachmentRepository> logger) : base(connection, logger) { }

        /// <summary>
        /// Throws unless exactly one row has this AttachmentID, so a missing attachment is an
        /// exception rather than null.
        /// </summary>
        public Task<UserAttachment> GetAttachmentByID(int attachmentID) => _connection.QuerySingleAsync<UserAttachment>(
                @"SELECT * FROM [dbo].[UserAttachments] WHERE [AttachmentID] = @AttachmentId",
                new
                {
                    AttachmentId = attachmentID
                });

        public Task InsertAndSaveAsync(UserAttachment attachment) => _connection.ExecuteAsync(
                @"INSERT INTO [dbo].[UserAttachments] (UserID, FileName, OrigFileName, CreatedBy, CreatedDate, FileSize, ModifiedBy) 
                VALUES (@UserId, @FileName, @OrigFileName, @CreatedBy, @CreatedDate, @FileSize, @ModifiedBy) ",
                attachment);

        public Task<IEnumerable<UserAttachment>> GetAttachmentsByEntityId(int userID) => _connection.QueryAsync<UserAttachment>(
                @"SELECT * FROM [dbo].[UserAttachments] WHERE [UserId] = @UserId",
                new
                {
                    UserId = userID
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
