/*
 * Holds filter values with no behavior: start and end bounds for added and processed times, each
 * nullable, plus text fields for account, sender, subject, status and attachments.
 */
using System;

namespace Obverel.Domain.DataAccess.Repository
{
    public class QueueLogFilteringData
    {
        public string AccountId { get; set; }
        public DateTime? TimeAddedStart { get; set; }
        public DateTime? TimeAddedEnd { get; set; }
        public DateTime? TimeProcessedStart { get; set; }
        public DateTime? TimeProcessedEnd { get; set; }
        public string ReceivedFrom { get; set; }
        public string Subject{ get; set; }
        public string StatusMessage { get; set; }
        public string StatusType { get; set; }
        public string Attachments { get; set; }
    }
}
