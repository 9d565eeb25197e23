/*
 * One report that can be scheduled, given by its type id and name and its report id and name.
 */
namespace Obverel.Domain.Models.ScheduledReport
{
    public class ViewAvailableReports
    {
        public int ReportTypeID { get; set; }
        public string ReportType { get; set; }
        public int ReportID { get; set; }
        public string ReportName { get; set; }
    }
}
