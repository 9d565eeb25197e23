/*
 * Holds one mailbox's settings as a read-only object that Dapper.Contrib maps to the
 * IEM_MailboxParameters table. The values are set only through the primary constructor, and each
 * property is assigned from the constructor argument of the same name. To change a setting,
 * callers call CloneWith, which builds a new instance through that same constructor. Each of its
 * arguments is passed through Or, with the current property value as the fallback. Only the first
 * four constructor arguments are required; the rest take defaults that are not all false, empty or
 * zero.
 */
using Dapper.Contrib.Extensions;
using Obverel.Domain.Common.Infrastructure;

namespace Obverel.Services.Email.Incoming.Common;

/// <summary>
/// The table name applies to Dapper.Contrib operations on this type. It overrides Dapper.Contrib's
/// usual name, which is taken from the class name.
/// </summary>
[Table("IEM_MailboxParameters")]
public class MailboxSettings(
    int? defaultQuickPickId,
    int? defaultClassId,
    bool shouldMatchQuickPickNameByExactSubject,
    bool shouldMatchQuickPickNameContainedAsWholeWordInSubject,
    string submitAsUserId = "",
    string createUserFromTemplateId = "",
    int defaultOrganizationId = 0,
    string defaultLocationId = "",
    string defaultAssignedToId = "",
    bool existingUsersOnly = false,
    string userName = "",
    int defaultIssueTypeId = 0,
    bool shouldMatchIssueTypeByExactSubject = false,
    bool shouldMatchIssueTypeByContainedInSubject = false,
    bool shouldIncludeCcUsersOnDistributionList = false,
    bool shouldSendUserCredentials = false,
    bool reOpenOnNote = false,
    string notifyOnErrorUser = "",
    int ccUserMappingType = 1,
    string ccTemplateUserId = "",
    string ccDefaultLocationId = "",
    int? ccDefaultOrganizationId = 0,
    bool shouldSendNewCcUsersEmail = false,
    bool ccDetermineDomain = false,
    bool determineDomain = false,
    bool shouldEnforceIssueVisibilityRestrictions = true,
    int? maxAttachmentSize = 0,
    bool shouldOnlyProcessReplies = false
)
{
    /// <summary>
    /// Dapper.Contrib uses the [Key] property as the row key for Get, Update and Delete. With [Key]
    /// rather than [ExplicitKey], Insert leaves this column out and expects the database to
    /// generate it.
    /// </summary>
    [Key]
    public int? DefaultQuickPickId { get; } = defaultQuickPickId;

    public int? DefaultClassId { get; } = defaultClassId;

    public bool ShouldMatchQuickPickNameByExactSubject { get; } = shouldMatchQuickPickNameByExactSubject;

    public bool ShouldMatchQuickPickNameContainedAsWholeWordInSubject { get; } = shouldMatchQuickPickNameContainedAsWholeWordInSubject;

    /// <summary>
    /// The string settings default to the empty string rather than null. Code that reads them only
    /// sees null if a caller passes null explicitly.
    /// </summary>
    public string SubmitAsUserId { get; } = submitAsUserId;

    public string CreateUserFromTemplateId { get; } = createUserFromTemplateId;

    public int DefaultOrganizationId { get; } = defaultOrganizationId;

    public string DefaultLocationId { get; } = defaultLocationId;

    public bool ExistingUsersOnly { get; } = existingUsersOnly;

    public string UserName { get; } = userName;

    public int DefaultIssueTypeId { get; } = defaultIssueTypeId;

    public bool ShouldMatchIssueTypeByExactSubject { get; } = shouldMatchIssueTypeByExactSubject;

    public bool ShouldMatchIssueTypeByContainedInSubject { get; } = shouldMatchIssueTypeByContainedInSubject;

    public string DefaultAssignedToId { get; } = defaultAssignedToId;

    public bool ShouldIncludeCcUsersOnDistributionList { get; } = shouldIncludeCcUsersOnDistributionList;

    public bool ShouldOnlyProcessReplies { get; } = shouldOnlyProcessReplies;

    public bool ShouldSendUserCredentials { get; } = shouldSendUserCredentials;

    public bool ReOpenOnNote { get; } = reOpenOnNote;

    public string NotifyOnErrorUser { get; } = notifyOnErrorUser;

    /// <summary>
    /// Unlike the other integer settings, this defaults to 1, not 0. Omitting it is therefore not
    /// the same as passing zero.
    /// </summary>
    public int CcUserMappingType { get; } = ccUserMappingType;

    public string CcTemplateUserId { get; } = ccTemplateUserId;

    public string CcDefaultLocationId { get; } = ccDefaultLocationId;

    /// <summary>
    /// Although the property is nullable, the constructor default is 0, so omitting the argument
    /// gives 0 rather than null.
    /// </summary>
    public int? CcDefaultOrganizationId { get; } = ccDefaultOrganizationId;

    public bool CcDetermineDomain { get; } = ccDetermineDomain;

    public bool ShouldSendNewCcUsersEmail { get; } = shouldSendNewCcUsersEmail;

    public bool DetermineDomain { get; } = determineDomain;

    /// <summary>
    /// This is the only boolean setting whose default is true. A caller that leaves it out gets the
    /// restrictions enforced.
    /// </summary>
    public bool ShouldEnforceIssueVisibilityRestrictions { get; } = shouldEnforceIssueVisibilityRestrictions;

    /// <summary>
    /// As with CcDefaultOrganizationId, the default is 0, not null. A null value arrives only when
    /// a caller passes it explicitly.
    /// </summary>
    public int? MaxAttachmentSize { get; } = maxAttachmentSize;

    /// <summary>
    /// Some parameters lack the "new" prefix and share their names with constructor parameters, for
    /// example ccUserMappingType. In the call below, the name before each colon refers to the
    /// constructor parameter, and the expression after it refers to this method's argument. Adding
    /// a setting means adding it in four places: the constructor, a property, a parameter here, and
    /// a line below. A line missed here would silently reset that setting to its constructor
    /// default in every clone.
    /// </summary>
    public MailboxSettings CloneWith(
        Optional<int?> newDefaultQuickPickId = default,
        Optional<int?> newDefaultClassId = default,
        Optional<bool> newShouldMatchQuickPickNameByExactSubject = default,
        Optional<bool> newShouldMatchQuickPickNameContainedAsWholeWordInSubject = default,
        Optional<string> newSubmitAsUserId = default,
        Optional<string> newCreateUserFromTemplateId = default,
        Optional<int> newDefaultOrganizationId = default,
        Optional<string> newDefaultLocationId = default,
        Optional<string> newDefaultAssignedToId = default,
        Optional<bool> newExistingUsersOnly = default,
        Optional<string> newUserName = default,
        Optional<int> newDefaultIssueTypeId = default,
        Optional<bool> newShouldMatchIssueTypeByExactSubject = default,
        Optional<bool> newShouldMatchIssueTypeByContainedInSubject = default,
        Optional<bool> newShouldIncludeCcUsersOnDistributionList = default,
        Optional<bool> newShouldSendUserCredentials = default,
        Optional<bool> newReOpenOnNote = default,
        Optional<string> newNotifyOnErrorUser = default,
        Optional<int> ccUserMappingType = default,
        Optional<string> ccTemplateUserId = default,
        Optional<string> ccDefaultLocationId = default,
        Optional<int?> ccDefaultOrganizationId = default,
        Optional<bool> shouldSendNewCcUsersEmail = default,
        Optional<bool> ccDetermineDomain = default,
        Optional<bool> newDetermineDomain = default,
        Optional<bool> newShouldEnforceIssueVisibilityRestrictions = default,
        Optional<int?> newMaxAttachmentSize = default,
        Optional<bool> shouldOnlyProcessReplies = default)
        => new (
            defaultQuickPickId: newDefaultQuickPickId.Or(DefaultQuickPickId),
            defaultClassId: newDefaultClassId.Or(DefaultClassId),
            shouldMatchQuickPickNameByExactSubject: newShouldMatchQuickPickNameByExactSubject.Or(ShouldMatchQuickPickNameByExactSubject),
            shouldMatchQuickPickNameContainedAsWholeWordInSubject: newShouldMatchQuickPickNameContainedAsWholeWordInSubject.Or(ShouldMatchQuickPickNameContainedAsWholeWordInSubject),
            submitAsUserId: newSubmitAsUserId.Or(SubmitAsUserId),
            createUserFromTemplateId: newCreateUserFromTemplateId.Or(CreateUserFromTemplateId),
            defaultOrganizationId: newDefaultOrganizationId.Or(DefaultOrganizationId),
            defaultLocationId: newDefaultLocationId.Or(DefaultLocationId),
            defaultAssignedToId: newDefaultAssignedToId.Or(DefaultAssignedToId),
            existingUsersOnly: newExistingUsersOnly.Or(ExistingUsersOnly),
            userName: newUserName.Or(UserName),
            defaultIssueTypeId: newDefaultIssueTypeId.Or(DefaultIssueTypeId),
            shouldMatchIssueTypeByExactSubject: newShouldMatchIssueTypeByExactSubject.Or(ShouldMatchIssueTypeByExactSubject),
            shouldMatchIssueTypeByContainedInSubject: newShouldMatchIssueTypeByContainedInSubject.Or(ShouldMatchIssueTypeByContainedInSubject),
            shouldIncludeCcUsersOnDistributionList: newShouldIncludeCcUsersOnDistributionList.Or(ShouldIncludeCcUsersOnDistributionList),
            shouldSendUserCredentials: newShouldSendUserCredentials.Or(ShouldSendUserCredentials),
            reOpenOnNote: newReOpenOnNote.Or(ReOpenOnNote),
            notifyOnErrorUser: newNotifyOnErrorUser.Or(NotifyOnErrorUser),
            ccUserMappingType: ccUserMappingType.Or(CcUserMappingType),
            ccTemplateUserId: ccTemplateUserId.Or(CcTemplateUserId),
            ccDefaultLocationId: ccDefaultLocationId.Or(CcDefaultLocationId),
            ccDefaultOrganizationId: ccDefaultOrganizationId.Or(CcDefaultOrganizationId),
            shouldSendNewCcUsersEmail: shouldSendNewCcUsersEmail.Or(ShouldSendNewCcUsersEmail),
            ccDetermineDomain: ccDetermineDomain.Or(CcDetermineDomain),
            determineDomain: newDetermineDomain.Or(DetermineDomain),
            shouldEnforceIssueVisibilityRestrictions: newShouldEnforceIssueVisibilityRestrictions.Or(ShouldEnforceIssueVisibilityRestrictions),
            maxAttachmentSize: newMaxAttachmentSize.Or(MaxAttachmentSize),
            shouldOnlyProcessReplies: shouldOnlyProcessReplies.Or(ShouldOnlyProcessReplies));
}
