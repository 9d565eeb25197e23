/*
 * One audit entry: when it happened, the area, item and action as text, the row key, the old and
 * new values, and the initiating user's id and name.
 */
namespace Obverel.Domain.Models.AdminAuditing;

public class AuditRecord
{
    public DateTime AuditDate { get; set; }
    public string AreaChanged { get; set; }
    public string ItemChanged { get; set; }
    public string ActionPerformed { get; set; }
    public string RowKey { get; set; }
    public string OldValue { get; set; }
    public string NewValue { get; set; }
    public string InitiatingUser { get; set; }
    public string InitiatingUserName { get; set; }
}
