/*
 * Attachment as read back, layered on the update shape with creator and modifier names and Iids.
 * ModifiedByUserIid and ModifiedDate are nullable, while CreatedByUserIid is not.
 */
using System;

namespace Obverel.Domain.DataAccess.Models.Attachments
{
    public class PrivateableQueriedAttachment : UpdatePrivateableAttachment
    {
        public int CreatedByUserIid { get; set; }
        public string CreatedByUserName { get; set; }
        public string ModifiedByUserId { get; set; }
        public int? ModifiedByUserIid { get; set; }
        public string ModifiedByUserName { get; set; }
        public DateTime? ModifiedDate { get; set; }
    }
}
