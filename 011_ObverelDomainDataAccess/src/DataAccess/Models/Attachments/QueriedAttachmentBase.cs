using System;

namespace Obverel.Domain.DataAccess.Models.Attachments
{
    /// <summary>
    /// Object used in all attachment gets.  Covers private and non-private.
    /// </summary>
    public class QueriedAttachmentBase
    {
        /// <summary>
        /// CreatedDate is non-nullable here, unlike in AttachmentBase, so it is DateTime.MinValue
        /// when never set.
        /// </summary>
        public int EntityId { get; set; }
        public string FileName { get; set; }
        public string OrigFileName { get; set; }
        public long FileSize { get; set; }
        public string CreatedByUserId { get; set; }
        public DateTime CreatedDate { get; set; }
    }
}
