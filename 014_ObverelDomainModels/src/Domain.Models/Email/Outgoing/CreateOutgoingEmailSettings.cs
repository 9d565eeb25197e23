/*
 * Holds mutable settings for sending mail: server, sender identity, port and TLS, OAuth or Office
 * 365 references, retention days and attachment link behaviour. UpdateOutgoingEmailSettings adds
 * Id and PasswordId, and ViewOutgoingEmailSettings adds ModifiedBy on top of that.
 */
using System;

namespace Obverel.Domain.Models.Email.Outgoing
{
    public class CreateOutgoingEmailSettings {
        public string Server { get; set; }
        public string UserId { get; set; }
        public string SenderEmailAddress { get; set; }
        public string SenderFromName { get; set; }
        public MailSenderIdentifierType SenderIdentifierType { get; set; }
        public int Port { get; set; }
        public bool IsTlsEnabled { get; set; }
        public bool IsActive { get; set; }
        public string ServerType { get; set; }
        public Guid? OAuthProviderId { get; set; } = null;
        public Guid? Office365ApplicationId { get; set; } = null;
        /// <summary>
        /// The day counts are plain ints with no range check in this type.
        /// </summary>
        public int DaysToRetainAfterProcessed { get; set; }
        public AttachmentLinkMode AttachmentLinkMode { get; set; }
        public int DaysAttachmentsRemainUnauthenticated { get; set; }
        /// <summary>
        /// Nullable, so a start date can be left unset.
        /// </summary>
        public DateTime? UnauthenticatedAttachmentStartDate { get; set; }
        public AttachmentLinkModeSelectableForEmailIssue AttachmentLinkModeSelectableForEmailIssue { get; set; }
    }
}
