/*
 * Attachment holding a user's number and photo string, with a ModifiedBy name and a non-nullable
 * ModifiedDate.
 */
using System;
using Obverel.Domain.DataAccess.Models.Base;

namespace Obverel.Domain.DataAccess.Models.Users;

public class UserPhotoAttachment : AttachmentBase
{
    public int UserNbr { get; set; }

    public string UserPhoto { get; set; }

    public string ModifiedBy { get; set; }

    public DateTime ModifiedDate { get; set; }
}
