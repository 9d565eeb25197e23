/*
 * Holds a scheduled report's numeric Id and its Name string.
 */
namespace Obverel.Domain.DataAccess.Models.Reports;

public class ScheduledReport
{
    public int Id { get; set; }

    public string Name { get; set; }
}
