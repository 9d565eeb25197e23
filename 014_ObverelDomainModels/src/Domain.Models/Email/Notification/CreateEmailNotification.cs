/*
 * Data for one email notification, with recipient, content, issue number and send-status fields.
 */
using System;

namespace Obverel.Domain.Models.Email.Notification
{
    public class CreateEmailNotification
    {
        public int ID { get; set; } = 0;

        /// <summary>
        /// SendDate defaults to local DateTime.Now at construction, not UTC; ID starts at 0.
        /// </summary>
        public DateTime SendDate { get; set; } = DateTime.Now;

        public string? ToUserID { get; set; }
        
        public string? Email { get; set; }

        public string? Subject { get; set; }

        public string? Body { get; set; }

        public DateTime? MailedDate { get; set; }

        public short? RC { get; set; }

        public int? IssueNbr { get; set; }
        
        public Guid? EmailProcessingSessionUid { get; set; } = null;
    }
}
