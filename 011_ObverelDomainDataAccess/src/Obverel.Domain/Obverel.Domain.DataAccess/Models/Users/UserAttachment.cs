/*
 * Attachment model linked to a user by integer UserId, with a ModifiedBy string.
 */
using Obverel.Domain.DataAccess.Models.Base;

namespace Obverel.Domain.DataAccess.Models.Users;

public class UserAttachment : AttachmentBase
{
    public int UserId { get; set; }

    public string ModifiedBy { get; set; }
}
