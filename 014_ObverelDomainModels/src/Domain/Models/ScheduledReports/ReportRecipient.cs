/*
 * One distribution entry of a scheduled report, naming a recipient and an email.
 */
namespace Obverel.Domain.Models.ScheduledReport
{
    public class ReportRecipient
    {
        public int RptDistID { get; set; }
        public string Recipient { get; set; }
        public string Email { get; set; }
    }
}
