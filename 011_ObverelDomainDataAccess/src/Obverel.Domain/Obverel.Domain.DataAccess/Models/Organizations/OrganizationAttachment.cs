/*
 * Attachment model tied to an organization by integer id, with a ModifiedBy string.
 */
using Obverel.Domain.DataAccess.Models.Base;

namespace Obverel.Domain.DataAccess.Models.Organizations;

public class Attachment : AttachmentBase
{
    public int OrganizationID { get; set; }

    public string ModifiedBy { get; set; }
}
