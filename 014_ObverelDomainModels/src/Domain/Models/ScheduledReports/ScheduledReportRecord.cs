/*
 * A scheduled report entry as stored: which report it runs, output and frequency settings, run
 * dates and hours, who is notified, and who created and changed it.
 */
using System;

namespace Obverel.Domain.Models.ScheduledReport
{
    public class ScheduledReportRecord
    {
        /// <summary>
        /// Every value type here is nullable, so a record can be partly filled, for example a new
        /// schedule with no RptSchID yet.
        /// </summary>
        public int? RptSchID { get; set; }
        public string RptSchName { get; set; }
        public bool? RptSchActive { get; set; }
        public int? RptSchTypeID { get; set; }
        public int? ReportID { get; set; }
        public int? RptSchOutputID { get; set; }
        public int? FreqID { get; set; }
        /// <summary>
        /// The day-of-week setting is held as text, unlike the integer ids beside it.
        /// </summary>
        public string RptSchDOW { get; set; }
        public int? FreqDOWoccID { get; set; }
        public int? RptSchEvery { get; set; }
        public DateTime? RptSchDateValue { get; set; }

        public DateTime? RptSchBiAnnualEndDate { get; set; }
        public DateTime? RptSchEndDate { get; set; }
        public string NotifyID { get; set; }
        public string NotifyName { get; set; }
        public string RptSchComment { get; set; }
        public string CreatedID { get; set; }
        public string CreatedName { get; set; }
        public DateTime? RptSchCreatedDate { get; set; }
        public string ModifiedID { get; set; }
        public string ModifiedName { get; set; }
        public DateTime? RptSchModifiedDate { get; set; }
        public DateTime? RptSchReadyDate { get; set; }
        /// <summary>
        /// HourToRun and MaxHourToRun are nullable integers; either may be unset.
        /// </summary>
        public int? HourToRun { get; set; }
        public int? MaxHourToRun { get; set; }
    }
}
