/*
 * Attachment model that adds KbAttachmentID and ArticleNbr, starting with AttachmentID -1 and
 * FileSize zero.
 */
using Obverel.Domain.DataAccess.Models.Base;

namespace Obverel.Domain.DataAccess.Models.KnowledgeBase;

public class KBAttachment : AttachmentBase
{
    public KBAttachment() {
        AttachmentID = -1;
        FileSize = 0L;
    }

    public int KbAttachmentID { get; set; }

    public int ArticleNbr { get; set; }
}
