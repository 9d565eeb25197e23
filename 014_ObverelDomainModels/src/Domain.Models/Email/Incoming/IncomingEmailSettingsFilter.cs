/*
 * Holds query criteria for incoming email settings on FilterBase with
 * IncomingEmailSettingsSortOptions. It has a criterion for most settings properties, each swapping
 * the property's type for the matching field filter: bool becomes BooleanFilter, int becomes
 * IntFilter, Guid becomes GuidFilter, DateTime becomes DateFilter, string becomes StringFilter and
 * enum becomes EnumFilter. Every criterion starts null until a caller assigns one.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.Email.Incoming
{
    public class IncomingEmailSettingsFilter : FilterBase<IncomingEmailSettingsSortOptions> {
        /// <summary>
        /// Id comes from UpdateIncomingEmailSettings, not the create shape. An int such as 7
        /// converts implicitly into a MatchAny IntFilter with Values [7].
        /// </summary>
        public IntFilter? Id { get; set; } = null;

        public BooleanFilter? IsActive { get; set; } = null;

        public StringFilter? ServerType { get; set; } = null;

        public StringFilter? MailServer { get; set; } = null;

        public StringFilter? UserId { get; set; } = null;

        public BooleanFilter? UseSsl { get; set; } = null;

        /// <summary>
        /// SslPort is nullable on the settings, and IntFilter also converts from int?. A null int?
        /// converts to a null filter rather than to a filter holding no values.
        /// </summary>
        public IntFilter? SslPort { get; set; } = null;

        /// <summary>
        /// GuidFilter defines no implicit conversions, so PasswordId and the other Guid criteria
        /// must be built as GuidFilter objects.
        /// </summary>
        public GuidFilter? PasswordId { get; set; } = null;

        public DateFilter? DateMigratedToPop { get; set; } = null;

        public StringFilter? DomainAddress { get; set; } = null;

        public StringFilter? ExchangeVersion { get; set; } = null;

        public StringFilter? ExchangeDiscoveryUrl { get; set; } = null;

        public BooleanFilter? IsExchangeAutoDiscoveryEnabled { get; set; } = null;

        public GuidFilter? Office365ApplicationId { get; set; } = null;

        public GuidFilter? OAuthProviderId { get; set; } = null;

        /// <summary>
        /// IntFilter also converts from List&lt;int&gt;. For example, LoopCount = new
        /// List&lt;int&gt; { 1, 2 } builds a MatchAny filter with Values [1, 2].
        /// </summary>
        public IntFilter? LoopCount { get; set; } = null;

        public IntFilter? LoopMinutes { get; set; } = null;

        public BooleanFilter? ShouldDeleteMailAfterProcessing { get; set; } = null;

        public IntFilter? AttachmentsMaxSize { get; set; } = null;

        public BooleanFilter? TreatToAddressAsCc { get; set; } = null;

        public BooleanFilter? ShouldOnlyProcessReplies { get; set; } = null;

        public IntFilter? DefaultIssueTypeId { get; set; } = null;

        public BooleanFilter? ShouldSetIssueTypeFromSubject { get; set; } = null;

        public BooleanFilter? ShouldSetIssueTypeFromSubjectLike { get; set; } = null;

        public IntFilter? DefaultClass { get; set; } = null;

        public StringFilter? DefaultAssignedTo { get; set; } = null;

        public BooleanFilter? ShouldReopenOnNote { get; set; } = null;

        public BooleanFilter? ShouldSetQuickPickFromSubject { get; set; } = null;

        public BooleanFilter? ShouldSetQuickPickFromSubjectLike { get; set; } = null;

        public IntFilter? DefaultQuickPickId { get; set; } = null;

        public BooleanFilter? IsExistingUsersOnly { get; set; } = null;

        public StringFilter? SubmitAsUserId { get; set; } = null;

        public StringFilter? TemplateUserId { get; set; } = null;

        public IntFilter? DefaultOrganizationId { get; set; } = null;

        public StringFilter? DefaultLocationId { get; set; } = null;

        public BooleanFilter? ShouldDetermineDomain { get; set; } = null;

        public BooleanFilter? EmailCredentials { get; set; } = null;

        public BooleanFilter? ShouldEnforceIssueVisibilityRestrictions { get; set; } = null;

        public BooleanFilter? ShouldAddCcList { get; set; } = null;

        /// <summary>
        /// Through EnumFilter's implicit conversion, a single CcUserMappingType value can be
        /// assigned directly and becomes a MatchAny filter with a one-element list.
        /// </summary>
        public EnumFilter<CcUserMappingType>? CcUserMappingType { get; set; } = null;

        public StringFilter? CcTemplateUserId { get; set; } = null;

        public StringFilter? CcDefaultLocationId { get; set; } = null;

        public IntFilter? CcDefaultOrganizationId { get; set; } = null;

        public BooleanFilter? ShouldDetermineCcOrganizationFromDomain { get; set; } = null;

        public BooleanFilter? ShouldSendNewCcUserEmail { get; set; } = null;

        public StringFilter? NotifyUserId { get; set; } = null;

        public StringFilter? ReturnAddress { get; set; } = null;

        public StringFilter? ReturnAddressName { get; set; } = null;
        
        /// <summary>
        /// ModifiedBy matches the ReferencedEntityStringId on the view shape and can constrain by
        /// string Id, by integer Iid or by Name.
        /// </summary>
        public ReferencedEntityStringIdFilter? ModifiedBy { get; set; } = null;

        
    }
}
