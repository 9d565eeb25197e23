#region using
using Dapper;
using Obverel.Domain.DataAccess.Models.Organizations;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
#endregion using

namespace Obverel.Domain.DataAccess.Repository
{
    /// <summary>
    /// Provides a consolidated service for operations against an underlying data source for Attachment based entities
    /// </summary>
    /// <remarks>
    /// This class inherits from the base DapperRepository to provide a simplied and consistent approach to data access
    /// </remarks>
    public class OrganizationAttachmentRepository : DapperRepository, IAttachmentRepository<Attachment> 
    {
        #region Contructor

        /// <summary>
        /// Contructor for initializing DapperRepository class
        /// </summary>
        public OrganizationAttachmentRepository(IDbConnection connection,
            ILogger<OrganizationAttachmentRepository> logger) : base(connection,logger)
        {

        }

        #endregion Constructor

        #region Methods

        /// <summary>    
        /// Get Attachement
        /// </summary>
        public Task<Attachment> GetAttachmentByID(int attachmentID)
        {
            // Dapper's QuerySingleAsync throws when no row or more than one row matches the ID, so
            // callers get an exception rather than null for a missing attachment.
            return _connection.QuerySingleAsync<Attachment>("SELECT * FROM [dbo].[OrganizationAttachments] WHERE [AttachmentID] = @AttachmentId",new { AttachmentId = attachmentID});
        }

        /// <summary>  
        /// Creat attachment  
        /// </summary>
        public Task InsertAndSaveAsync(Attachment attachment)
        {
            // Parameters bind by name to the attachment's properties. AttachmentID is not inserted
            // and the new ID is not read back, so the passed object keeps whatever ID it had. The
            // affected-row count is discarded.
            return _connection.ExecuteAsync(@"INSERT INTO [dbo].[OrganizationAttachments] (OrganizationID, FileName, OrigFileName, CreatedBy, CreatedDate, FileSize, ModifiedBy) 
                VALUES (@OrganizationID, @FileName, @OrigFileName, @CreatedBy, @CreatedDate, @FileSize, @ModifiedBy) ", attachment);
        }

        /// <summary>    
        /// Get Attachement
        /// </summary>
        public Task<IEnumerable<Attachment>> GetAttachmentsByEntityId(int orgId)
        {
            // An organization with no attachments yields an empty sequence, not null.
            return  _connection.QueryAsync<Attachment>("SELECT * FROM [dbo].[OrganizationAttachments] WHERE [OrganizationID] = @OrganizationID", new { OrganizationID = orgId });
        }

        public async Task<bool> IsSharedAttachmentFileReferenced(string fileName)
        {
            return false;
        }

        public async Task<bool> IsUnauthenticatedLinkAvailable(int attachmentId, DateTime linkCutoff)
        {
            return false;
        }

        #endregion Methods
    }
}
