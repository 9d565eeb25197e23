/*
 * Attachment model linked to a report log entry by RptLogID.
 */
using Obverel.Domain.DataAccess.Models.Base;

namespace Obverel.Domain.DataAccess.Models.ScheduledReports;

public class ScheduledReportsAttachment : AttachmentBase
{
    public int RptLogID { get; set; }
}
