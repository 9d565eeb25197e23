/*
 * Blocked attachment access: filtered reads with or without paging, a read by id, and insert
 * returning an int. Deletion is driven by a filter rather than an id and takes the initiating
 * user.
 */
using Obverel.Domain.Models;
using Obverel.Domain.Models.Attachments;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository.Interfaces
{

    public interface IBlockedAttachmentRepository
    {
        Task<Paged<BlockedAttachment>> Search(BlockedAttachmentsFilter filter);

        Task<IEnumerable<BlockedAttachment>> Get(BlockedAttachmentsFilter filter);

        Task<BlockedAttachment> GetById(int id);

        Task<int> Insert(BlockedAttachment attachment);

        Task Delete(BlockedAttachmentsFilter filter, string initiatingUserId);

    }
}
