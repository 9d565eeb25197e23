/*
 * Attachment model linked to a project through its integer ProjectID.
 */
using Obverel.Domain.DataAccess.Models.Base;

namespace Obverel.Domain.DataAccess.Models.Projects;

public class ProjectAttachment : AttachmentBase
{
    public int ProjectID { get; set; }
}
