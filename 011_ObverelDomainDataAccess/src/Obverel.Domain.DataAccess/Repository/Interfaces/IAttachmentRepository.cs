using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository.Interfaces
{
    public interface IAttachmentRepository<TAttachmentModel>
    {
        Task<TAttachmentModel> GetAttachmentByID(int attachmentID);

        Task InsertAndSaveAsync(TAttachmentModel attachment);

        /// <summary>
        /// Gets all attachments for an issue or note.
        /// </summary>
        /// <param name="entityId">The issue (iid) or note id.</param>
        Task<IEnumerable<TAttachmentModel>> GetAttachmentsByEntityId(int entityId);

        /// <summary>
        /// Checks by shared file name rather than by attachment id.
        /// </summary>
        Task<bool> IsSharedAttachmentFileReferenced(string fileName);

        /// <summary>
        /// The caller supplies linkCutoff as the time bound for the check.
        /// </summary>
        Task<bool> IsUnauthenticatedLinkAvailable(int attachmentId, DateTime linkCutoff);

    }
}
