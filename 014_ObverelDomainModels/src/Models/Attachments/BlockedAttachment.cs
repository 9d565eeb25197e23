/*
 * Stored record of a blocked attachment: its name, hash, physical file name, originating mailbox
 * id, creation date, modifier and a hash-outdated flag.
 */
using System;

namespace Obverel.Domain.Models.Attachments;

public class BlockedAttachment
{
    public int Id { get; set; }
    public int OriginatingMailbox { get; set; }
    public string? AttachmentName { get; set; }
    public string? AttachmentHash { get; set; }
    public string? PhysicalFileName { get; set; }
    public DateTime? CreatedDate { get; set; }
    public string? ModifiedBy { get; set; }
    public bool IsHashOutdated { get; set; }
}
