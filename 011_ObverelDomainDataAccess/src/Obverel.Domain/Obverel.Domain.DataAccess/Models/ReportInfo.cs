/*
 * Immutable summary of a scheduled report: schedule id, report and schedule names, type, frequency
 * and permission level.
 */
namespace Obverel.Domain.DataAccess.Models;

public class ReportInfo
{
    public int ScheduleId { get; }

    public string ReportName { get; }

    public string ScheduleName { get; }

    /// <summary>
    /// Type, Frequency and PermissionLevel are kept as free strings, not enums.
    /// </summary>
    public string Type { get; }

    public string Frequency { get; }

    public string PermissionLevel { get; }

    public ReportInfo(int scheduleId, string reportName, string scheduleName, string type, string frequency, string permissionLevel) {
        ScheduleId = scheduleId;
        ReportName = reportName;
        ScheduleName = scheduleName;
        Type = type;
        Frequency = frequency;
        PermissionLevel = permissionLevel;
    }
}
