/*
 * Holds query criteria over outgoing email settings on FilterBase with
 * OutgoingEmailSettingsSortOptions. Each criterion starts null and uses the field filter that
 * matches its property's type.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.Email.Outgoing
{
    public class OutgoingEmailSettingsFilter : FilterBase<OutgoingEmailSettingsSortOptions> {
        public IntFilter? Id { get; set; } = null;

        public StringFilter? Server { get; set; } = null;

        public StringFilter? UserId { get; set; } = null;

        /// <summary>
        /// PasswordId lives on UpdateOutgoingEmailSettings rather than the create shape, but it can
        /// be filtered here alongside the create fields.
        /// </summary>
        public GuidFilter? PasswordId { get; set; } = null;

        public StringFilter? SenderEmailAddress { get; set; } = null;

        public StringFilter? SenderFromName { get; set; } = null;

        /// <summary>
        /// Enum properties use EnumFilter&lt;T&gt;. Assigning a bare enum value converts it into a
        /// MatchAny filter holding just that value, and GetTextValues renders values through their
        /// Description attribute.
        /// </summary>
        public EnumFilter<MailSenderIdentifierType>? SenderIdentifierType { get; set; } = null;

        public IntFilter? Port { get; set; } = null;

        public BooleanFilter? IsTlsEnabled { get; set; } = null;

        public BooleanFilter? IsActive { get; set; } = null;

        public StringFilter? ServerType { get; set; } = null;

        public GuidFilter? OAuthProviderId { get; set; } = null;

        public GuidFilter? Office365ApplicationId { get; set; } = null;

        public IntFilter? DaysToRetainAfterProcessed { get; set; } = null;

        public EnumFilter<AttachmentLinkMode>? AttachmentLinkMode { get; set; } = null;

        public IntFilter? DaysAttachmentsRemainUnauthenticated { get; set; } = null;

        public DateFilter? UnauthenticatedAttachmentStartDate { get; set; } = null;

        public EnumFilter<AttachmentLinkModeSelectableForEmailIssue>? AttachmentLinkModeSelectableForEmailIssue { get; set; } = null;

        /// <summary>
        /// Can constrain the modifying user by string Id, integer Iid or Name.
        /// </summary>
        public ReferencedEntityStringIdFilter? ModifiedBy { get; set; } = null;

        
    }
}
