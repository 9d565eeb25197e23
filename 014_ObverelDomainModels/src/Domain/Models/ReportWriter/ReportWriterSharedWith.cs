/*
 * One user or group a report is shared with, by id and display name.
 */
namespace Obverel.Domain.Models.ReportWriter;

public class ReportWriterSharedWith
{
    public string UserOrGroupId { get; set; }
    public string DisplayName { get; set; }
}
