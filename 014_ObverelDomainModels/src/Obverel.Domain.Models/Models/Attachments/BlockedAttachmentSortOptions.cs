/*
 * Lists the seven keys that blocked attachment results can be sorted by.
 */
namespace Obverel.Domain.Models.Attachments;

public enum BlockedAttachmentSortOptions
{
    Id,
    AttachmentName,
    AttachmentHash,
    PhysicalFileName,
    IsHashOutdated,
    CreatedDate,
    ModifiedBy
}
