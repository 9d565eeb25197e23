/*
 * Attachment record that adds an InvSWMasterID key to the shared attachment fields.
 */
using Obverel.Domain.DataAccess.Models.Base;

namespace Obverel.Domain.DataAccess.Models.AssetManagement
{
    public class SoftwareAttachment : AttachmentBase
    {
        public int InvSWMasterID { get; set; }
    }
}
