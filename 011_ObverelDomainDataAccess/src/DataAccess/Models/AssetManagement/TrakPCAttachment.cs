/*
 * Adds no members; it gives the shared attachment fields a distinct type of their own.
 */
using Obverel.Domain.DataAccess.Models.Base;

namespace Obverel.Domain.DataAccess.Models.AssetManagement
{
    public class TrakPCAttachment : AttachmentBase
    {
    }
}
