/*
 * Read-only record of a schedule id and a status string.
 */
namespace Obverel.Domain.Business.ReportWriter.Models;

public class CsvReport
{
  public int ScheduleId { get; }
  public string Status { get; }

  public CsvReport(int scheduleId, string status)
  {
    ScheduleId = scheduleId;
    Status = status;
  }
}
