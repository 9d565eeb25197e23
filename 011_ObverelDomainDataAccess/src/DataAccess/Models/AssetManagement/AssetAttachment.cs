/*
 * Attachment record that adds an InvItemID key to the shared attachment fields.
 */
using Obverel.Domain.DataAccess.Models.Base;

namespace Obverel.Domain.DataAccess.Models.AssetManagement
{
    public class AssetAttachment : AttachmentBase
    {
        public int InvItemID { get; set; }
    }
}
