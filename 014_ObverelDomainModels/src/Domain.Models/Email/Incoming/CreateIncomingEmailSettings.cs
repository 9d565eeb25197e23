/*
 * Holds a flat, mutable set of settings for an incoming mail source: server connection, credential
 * references, polling counts, how arriving mail becomes issues, and how To and Cc addresses map to
 * users. UpdateIncomingEmailSettings adds an Id on top of this, and ViewIncomingEmailSettings adds
 * ModifiedBy on top of that. Any property added here therefore appears in the update and view
 * shapes as well.
 */
using System;
using Obverel.Domain.Models.Email.Outgoing;

namespace Obverel.Domain.Models.Email.Incoming
{
    public class CreateIncomingEmailSettings {
        public bool IsActive { get; set; }
        public string ServerType { get; set; }
        public string MailServer { get; set; }
        public string UserId { get; set; }
        public bool UseSsl { get; set; }
        /// <summary>
        /// The port is nullable, unlike UseSsl, so it can be left unset independently of the SSL
        /// flag.
        /// </summary>
        public int? SslPort { get; set; }
        /// <summary>
        /// This class carries no password text, only this nullable Guid reference to one.
        /// </summary>
        public Guid? PasswordId { get; set; }
        public DateTime? DateMigratedToPop { get; set; }
        public string DomainAddress { get; set; }
        public string ExchangeVersion { get; set; }
        public string ExchangeDiscoveryUrl { get; set; }
        public bool IsExchangeAutoDiscoveryEnabled { get; set; }
        /// <summary>
        /// Explicitly initialised to null, which is already the default for a Guid?.
        /// </summary>
        public Guid? Office365ApplicationId { get; set; } = null;
        public MailSenderIdentifierType MailSenderIdentifierType { get; set; }
        public Guid? OAuthProviderId { get; set; }
        /// <summary>
        /// LoopCount and LoopMinutes are plain ints with no range check in this type, so zero or
        /// negative values pass through unchanged.
        /// </summary>
        public int LoopCount { get; set; }
        public int LoopMinutes { get; set; }
        public bool ShouldDeleteMailAfterProcessing { get; set; }
        public int? AttachmentsMaxSize { get; set; }
        public bool TreatToAddressAsCc { get; set; }
        public bool ShouldOnlyProcessReplies { get; set; }
        public int? DefaultIssueTypeId { get; set; }
        public bool ShouldSetIssueTypeFromSubject { get; set; }
        public bool ShouldSetIssueTypeFromSubjectLike { get; set; }
        public int? DefaultClass { get; set; }
        public string DefaultAssignedTo { get; set; }
        public bool ShouldReopenOnNote { get; set; }
        public bool ShouldSetQuickPickFromSubject { get; set; }
        public bool ShouldSetQuickPickFromSubjectLike { get; set; }
        public int? DefaultQuickPickId { get; set; }
        public bool IsExistingUsersOnly { get; set; }
        public string SubmitAsUserId { get; set; }
        public string TemplateUserId { get; set; }
        public int? DefaultOrganizationId { get; set; }
        public string DefaultLocationId { get; set; }
        public bool ShouldDetermineDomain { get; set; }
        public bool EmailCredentials { get; set; }
        public bool ShouldEnforceIssueVisibilityRestrictions { get; set; }
        public bool ShouldAddCcList { get; set; }
        /// <summary>
        /// The Cc settings keep their own Cc-prefixed template user, location and organization
        /// values, separate from the Default ones used for senders.
        /// </summary>
        public CcUserMappingType CcUserMappingType { get; set; }
        public string CcTemplateUserId { get; set; }
        public string CcDefaultLocationId { get; set; }
        public int? CcDefaultOrganizationId { get; set; }
        public bool ShouldDetermineCcOrganizationFromDomain { get; set; }
        public bool ShouldSendNewCcUserEmail { get; set; }
        public string NotifyUserId { get; set; }
        public string ReturnAddress { get; set; }
        public string ReturnAddressName { get; set; }
    }
}
