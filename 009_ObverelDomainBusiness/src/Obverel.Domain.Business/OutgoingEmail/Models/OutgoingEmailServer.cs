/*
 * Holds one outgoing mail server's settings as a plain mutable object. Every property has a public
 * getter and setter and nothing is checked, so callers can store null strings or out-of-range
 * numbers such as a zero or negative Port.
 */
using Obverel.Domain.Models.Email.Outgoing;

namespace Obverel.Domain.Business.OutgoingEmail.Models
{
    public class OutgoingEmailServer
    {
        public int MailServerID { get; set; }

        public string MailServer { get; set; }

        public int Port { get; set; }

        public string MailServerUserID { get; set; }

        public string MailServerPassword { get; set; }

        public MailSenderIdentifierType MailSenderIdentifierType { get; set; }

        public string MailSenderEmailAddress { get; set; }

        public string MailSenderFromName { get; set; }

        public bool ShouldUseTLS { get; set; }

        public bool IsActive { get; set; }

        public string ServerType { get; set; }

        /// <summary>
        /// Both IDs are nullable Guids, so a missing ID is stored as null.
        /// </summary>
        public Guid? OAuthProviderId { get; set; }

        public Guid? Office365ApplicationId { get; set; }

        public int DaysToRetainAfterProcessed { get; set; }

        public bool ShouldUseHTMLEmailBodyFormatting { get; set; }

        public AttachmentLinkMode AttachmentLinkMode { get; set; }

        public int DaysAttachmentsRemainUnauthenticated { get; set; }

        /// <summary>
        /// Nullable, so an unset start date is represented as null.
        /// </summary>
        public DateTime? UnauthenticatedAttachmentStartDate { get; set; }

        public AttachmentLinkModeSelectableForEmailIssue AttachmentLinkModeSelectableForEmailIssue { get; set; }

        public MimeKitContentEncoding ContentTransferEncoding { get; set; }
    }
}
