/*
 * Reads and writes rows of the ProjectsAttachments table with Dapper over the connection handed to
 * the base class. Single attachments are fetched by attachment id and lists by owning project id.
 * Inserts bind the attachment object's properties to parameters of the same names.
 */
using Dapper;
using Obverel.Domain.DataAccess.Models.Projects;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Common.Globals;
using Microsoft.Extensions.Logging;
using System.Data;

namespace Obverel.Domain.DataAccess.Repository
{
    public class ProjectAttachmentRepository : DapperRepository, IAttachmentRepository<ProjectAttachment>
    {
        public ProjectAttachmentRepository(IDbConnection connection, ILogger<ProjectAttachmentRepository> logger) : base(connection, logger)
        {
        }

        /// <summary>
        /// QuerySingleAsync throws when no row or more than one row matches, so an unknown id
        /// surfaces as an exception rather than a null result.
        /// </summary>
        public Task<ProjectAttachment> GetAttachmentByID(int attachmentID)
        {
            const string sqlToPullAttachmentByID =
                "SELECT * " +
                "FROM [dbo].[ProjectsAttachments] " +
                "WHERE [AttachmentID] = @AttachmentId";

            return _connection.QuerySingleAsync<ProjectAttachment>(sqlToPullAttachmentByID, new { AttachmentId = attachmentID });
        }

        /// <summary>
        /// Dapper fills each @ parameter from the like-named property of the attachment.
        /// AttachmentID is not in the column list, so the insert never writes it. The task's result
        /// is the affected row count.
        /// </summary>
        public Task InsertAndSaveAsync(ProjectAttachment attachment)
        {
            const string sqlToInsert =
                "INSERT INTO [dbo].[ProjectsAttachments] (ProjectID, FileName, OrigFileName, CreatedBy, CreatedDate, FileSize) " +
                "VALUES (@ProjectID, @FileName, @OrigFileName, @CreatedBy, @CreatedDate, @FileSize) ";

          return  _connection.ExecuteAsync(sqlToInsert, attachment);
        }

        /// <summary>
        /// A project with no attachments yields an empty sequence, not null.
        /// </summary>
        public Task<IEnumerable<ProjectAttachment>> GetAttachmentsByEntityId(int projID)
        {
            const string sqlToPullAttachments =
                "SELECT * " +
                "FROM [dbo].[ProjectsAttachments] " +
                "WHERE [ProjectID] = @ProjectID";

            return _connection.QueryAsync<ProjectAttachment>(sqlToPullAttachments, new { ProjectID = projID });
        }

        public async Task<Boolean> IsSharedAttachmentFileReferenced(string fileName)
        {
            return false;
        }

        public async Task<Boolean> IsUnauthenticatedLinkAvailable(int attachmentId, DateTime linkCutoff)
        {
            return false;
        }
    }
}
