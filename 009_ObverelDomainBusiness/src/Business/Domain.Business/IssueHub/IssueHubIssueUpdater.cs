/*
 * Bulk-edits a set of issues for one user. It keeps only the requested issue numbers the user can
 * see, loads each issue, and validates the requested values against the user's permissions and
 * against which fields each issue type's custom screen contains. It then writes the values to
 * every issue that passed, and can hand those issues to the duplicate-close orchestrator. A value
 * that is invalid, or a missing permission, throws ArgumentException for the whole request. A
 * field missing from an issue type's form only excludes the affected issues, which are returned
 * with a reason. After each write, a substatus rule may be applied when the assignee, the next
 * action or the close state changed.
 */
using Obverel.Domain.Business.IssueHub.Interfaces;
using Obverel.Domain.Business.IssueHub.Models;
using Obverel.Domain.Business.Issues.Close.Interfaces;
using Obverel.Domain.Business.Issues.Close.Models;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Factories.Interfaces;
using Obverel.Domain.Common.Translation.Interfaces;
using Obverel.Domain.DataAccess.Models.IssueHub;
using Obverel.Domain.DataAccess.Repository.Classes.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Priorities.Interfaces;
using Obverel.Domain.DataAccess.Repository.SubStatus.Interfaces;
using Obverel.Domain.Licensing.Common.Infrastructure;
using Obverel.Domain.Models.Automation;
using Obverel.Domain.Models.Classes;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.Priorities;
using Obverel.Domain.Models.Substatuses;

namespace Obverel.Domain.Business.IssueHub;

public class IssueHubIssueUpdater : IIssueHubIssueUpdater
{
    private readonly IApplicationLicenseInteractor _applicationLicenseInteractor;
    private readonly IIssueRepository _issueRepository;
    private readonly IClassRepository _classRepositoryAsync;
    private readonly ISubstatusRepository _subStatusRepository;
    private readonly IPriorityRepository _priorityRepository;
    private readonly ISubstatusRulesRepository _substatusRulesRepository;
    private readonly ICustomScreenRepository _customScreenRepository;
    private readonly ILabelTranslator _labelTranslator;
    private readonly IUserIdsFactory _userIdsFactory;
    private readonly ICloseDuplicateIssuesOrchestrator _closeDuplicateIssuesOrchestrator;

    public IssueHubIssueUpdater(IApplicationLicenseInteractor applicationLicenseInteractor, IIssueRepository issueRepository, IClassRepository classRepositoryAsync, ISubstatusRepository subStatusRepository, IPriorityRepository priorityRepository, ISubstatusRulesRepository substatusRulesRepository, ICustomScreenRepository customScreenRepository, ILabelTranslator labelTranslator, IUserIdsFactory userIdsFactory, ICloseDuplicateIssuesOrchestrator closeDuplicateIssuesOrchestrator)
    {
        _applicationLicenseInteractor = applicationLicenseInteractor;
        _issueRepository = issueRepository;
        _classRepositoryAsync = classRepositoryAsync;
        _subStatusRepository = subStatusRepository;
        _priorityRepository = priorityRepository;
        _substatusRulesRepository = substatusRulesRepository;
        _customScreenRepository = customScreenRepository;
        _labelTranslator = labelTranslator;
        _userIdsFactory = userIdsFactory;
        _closeDuplicateIssuesOrchestrator = closeDuplicateIssuesOrchestrator;
    }

    /// <summary>
    /// An id of -1 in the new values means "clear the existing value" rather than "set this id".
    /// The checks compare against it through GetValueOrDefault, so null never matches it.
    /// </summary>
    private const int _clearIidToken = -1;

    /// <summary>
    /// Returns the groups of excluded issue numbers with their reasons, or an empty list when none
    /// of the requested issues is visible. The null check on issueValues runs only after that early
    /// return, so a null issueValues with no visible issues returns an empty list rather than
    /// throwing.
    /// </summary>
    public async Task<IEnumerable<NonEditableIssuesAndReasonForExclusion>?> UpdateIssuesAndReturnThoseThatCantBe(List<int> issueNumbers, NewIssueValues issueValues, string currentUser)
    {
        var issues = new List<BasicIssue>();
        // Issues the user cannot see are dropped silently here and do not appear in the returned
        // exclusions.
        var visibleIssueNumbers = await _issueRepository.FilterIssuesByVisibility(issueNumbers, currentUser, true);
        foreach (var issueNumber in visibleIssueNumbers)
        {
            issues.Add(await _issueRepository.GetIssue(issueNumber));
        }

        if (!issues.Any())
        {
            return new List<NonEditableIssuesAndReasonForExclusion>();
        }

        if (issueValues == null)
        {
            throw new ArgumentNullException(nameof(issueValues));
        }

        var uniqueIssueTypes = GetUniqueIssueTypes(issues);
        // Field presence is fetched once per distinct issue type and shared by validation and
        // update. The later lookups by IssueType expect an entry for every type in the set.
        var presenceOfFieldsOnIssuesCustomScreens = (await _customScreenRepository.GetFieldPresenceForIssueTypes(uniqueIssueTypes)).ToList();
        // Validation runs before any write, so when it throws, no issue in the batch has been
        // updated.
        var uneditableIssues = await ValidateIssueActions(issues, issueValues, currentUser, presenceOfFieldsOnIssuesCustomScreens);
        var editableIssues = GetEditableIssues(issues, uneditableIssues).ToList();
        foreach (var issue in editableIssues)
        {
            // Updates run one issue at a time. Each update compares against the issue as it was
            // loaded, not as it is after earlier writes.
            await HandleIssueUpdate(issueValues, currentUser, issue, presenceOfFieldsOnIssuesCustomScreens);
        }

        // The duplicate close runs after the per-issue writes, which had their own close
        // suppressed, so the orchestrator does the actual close. It needs a positive parent number
        // and at least one editable issue. A null AssociatedIssuesFieldId is sent as 0.
        if (issueValues.ShouldCloseAsDuplicate)
        {
            if (issueValues.ParentIssueNumber.GetValueOrDefault() > 0 && editableIssues.Any())
            {
                var editableIssueNumbers = editableIssues.Select(e => e.IssueNumber).ToList();
                // The same requesting-user object is placed in the request and also passed as the
                // acting user.
                var requestingUser = _userIdsFactory.Create(currentUser);
                if (issueValues.ParentIssueNumber != null)
                    await _closeDuplicateIssuesOrchestrator.CloseDuplicateIssue(new CloseDuplicateIssues
                    {
                        DuplicateIssueNumbers = editableIssueNumbers,
                        ParentAssociatedIssueUdfId = issueValues.AssociatedIssuesFieldId.GetValueOrDefault(),
                        ParentIssueNumber = issueValues.ParentIssueNumber.Value,
                        RequestingUser = requestingUser,
                    }, requestingUser);
            }
        }

        // Holds only non-empty exclusion groups. An issue can appear in several groups when it
        // fails several field checks.
        return uneditableIssues;
    }

    /// <summary>
    /// An issue is editable only when its number appears in none of the exclusion groups.
    /// </summary>
    private static IEnumerable<BasicIssue> GetEditableIssues(List<BasicIssue> issues, List<NonEditableIssuesAndReasonForExclusion> uneditableIssues)
    {
        return issues.Where(i => !uneditableIssues.SelectMany(ui => ui.Issues).Distinct().Contains(i.IssueNumber));
    }

    private static HashSet<int> GetUniqueIssueTypes(List<BasicIssue> issues)
    {
        // A null type id maps to 0, the same key every presence lookup uses, so untyped issues
        // share the type-0 screen data.
        return issues.Select(i => i.IssueTypeId ?? 0).ToHashSet();
    }

    private async Task HandleIssueUpdate(NewIssueValues issueValues, string currentUser, BasicIssue issue, List<PresenceOfFieldsOnIssuesCustomScreen> presenceOfFieldsOnIssuesCustomScreens)
    {
        // All requested values are passed through, including nulls and -1. When closing as a
        // duplicate, the plain close flag is forced to false so that the issue is not closed
        // twice.
        await _issueRepository.UpdateIssue(issue.IssueNumber, new UpdatedIssueValues
        {
            ClassId = issueValues.ClassId,
            NextActionedToIid = issueValues.NextActionedToIid,
            SubStatusId = issueValues.SubStatusId,
            PriorityId = issueValues.PriorityId,
            ShouldCloseIssue = issueValues.ShouldCloseIssue && !issueValues.ShouldCloseAsDuplicate,
            RequiredByDate = issueValues.RequiredByDate,
            TargetDate = issueValues.TargetDate,
            AssignedToIid = issueValues.AssignedToIid,
        }, currentUser);

        // A substatus rule is only considered when the user did not explicitly change the
        // substatus and this issue type's form includes the Substatus field.
        if (!HasSubstatusChanged(issueValues, issue) && presenceOfFieldsOnIssuesCustomScreens.Find(p => p.IssueType == (issue.IssueTypeId ?? 0)).IsSubstatusPresent)
        {
            await TryToApplySubstatusRuleIfTriggeringEventOccurred(issueValues, currentUser, issue);
        }
    }

    private async Task TryToApplySubstatusRuleIfTriggeringEventOccurred(NewIssueValues issueValues, string currentUser, BasicIssue issue)
    {
        // Example: the issue is assigned to 5. A new AssignedToIid of 5 counts as no change, 7
        // counts as a change, and -1 or null also count as no change. Closing triggers the rule
        // check whatever the other values are.
        var nextActionChanged = HasNewValueCausedChange(issueValues.NextActionedToIid, issue.NextActionedToIid);
        var assignedToChanged = HasNewValueCausedChange(issueValues.AssignedToIid, issue.AssignedToIid);
        var destinationReachedGlobally = nextActionChanged || assignedToChanged || issueValues.ShouldCloseIssue;

        if (destinationReachedGlobally)
        {
            await ApplySubstatusRuleIfApplicableRuleIsFound(issueValues, currentUser, issue, assignedToChanged, nextActionChanged);
        }
    }

    private async Task ApplySubstatusRuleIfApplicableRuleIsFound(NewIssueValues issueValues, string currentUser, BasicIssue issue, bool assignedToChanged, bool nextActionChanged)
    {
        // The rule lookup receives which events happened (assignee changed, next action changed,
        // closed) together with the issue's current substatus.
        var substatusRule = await _substatusRulesRepository.GetApplicableSubstatusRule(issue.IssueNumber, currentUser, issue.Substatus, assignedToChanged, nextActionChanged, false, issueClosed: issueValues.ShouldCloseIssue);
        if (ShouldApplySubstatusRule(substatusRule, issue))
        {
            await _substatusRulesRepository.ApplySubstatusRule(issue.IssueNumber, substatusRule.SubstatusID);
        }
    }

    private static bool ShouldApplySubstatusRule(SubstatusRule? substatusRule, BasicIssue existingIssue)
    {
        // The rule is skipped when it would set the substatus the issue already has, which avoids
        // a no-op write.
        return substatusRule != null && substatusRule.SubstatusID != existingIssue.Substatus;
    }

    private static bool HasNewValueCausedChange(int? newValue, int? existingValue)
    {
        // A null value (field not being edited) or -1 (clearing) never counts as a change.
        return newValue != null && !ValueIsClearToken(newValue) && newValue != existingValue;
    }

    private static bool HasSubstatusChanged(NewIssueValues issueValues, BasicIssue existingIssue)
    {
        // Examples: existing 3 and new 3 gives false; new 4 gives true; new -1 with existing 3 is
        // a removal and gives true; new -1 with existing null or 0 gives false; a null new value
        // gives false.
        return issueValues.SubStatusId.HasValue && (IsUserSettingNewSubstatus(existingIssue.Substatus, issueValues.SubStatusId) || IsUserRemovingAnExistingSubstatus(existingIssue.Substatus, issueValues.SubStatusId));
    }

    private static bool IsUserSettingNewSubstatus(int? existingSubstatus, int? newSubstatus)
    {
        return existingSubstatus != newSubstatus && IsNewSubstatusClearToken(newSubstatus) == false;
    }

    private static bool IsUserRemovingAnExistingSubstatus(int? existingSubstatus, int? newSubstatus)
    {
        return DoesExistingSubstatusHaveValue(existingSubstatus) && IsNewSubstatusClearToken(newSubstatus);
    }

    private static bool IsNewSubstatusClearToken(int? newSubstatus)
    {
        return newSubstatus.GetValueOrDefault() == _clearIidToken;
    }

    private static bool DoesExistingSubstatusHaveValue(int? oldSubstatus)
    {
        // Both null and 0 mean the issue has no substatus.
        return oldSubstatus.GetValueOrDefault() != 0;
    }

    /// <summary>
    /// Checks run in a fixed order, and the first one that throws aborts the whole request. The
    /// priority and assignee checks run before SetupTranslations, which must finish before any
    /// field validator calls TranslateLabels. The CAN_EDIT_USERS result gates the class and both
    /// date fields.
    /// </summary>
    private async Task<List<NonEditableIssuesAndReasonForExclusion>> ValidateIssueActions(List<BasicIssue> issues, NewIssueValues issueValues, string currentUser, List<PresenceOfFieldsOnIssuesCustomScreen> presenceOfFieldsOnIssuesCustomScreens)
    {
        var uneditableIssues = new List<NonEditableIssuesAndReasonForExclusion>();
        var canEditUsers = _applicationLicenseInteractor.DoesUserHavePermission(currentUser, LicensingPermissions.UserPermissions.CAN_EDIT_USERS);
        // These throws carry no message, so the caller cannot tell which parameter failed.
        if (await IsPriorityParameterInvald(issueValues)) throw new ArgumentException();
        if (!IsAssignedToParameterValid(issueValues, currentUser)) throw new ArgumentException();
        await _labelTranslator.SetupTranslations();
        uneditableIssues.Add(await ValidateSubstatusParameter(issues, issueValues, presenceOfFieldsOnIssuesCustomScreens, currentUser));
        uneditableIssues.Add(ValidateNextActionParameter(issueValues, currentUser, presenceOfFieldsOnIssuesCustomScreens, issues));
        uneditableIssues.Add(await ValidateClassParameter(issueValues, canEditUsers, presenceOfFieldsOnIssuesCustomScreens, issues));
        uneditableIssues.Add(ValidateTargetDateParameter(issues, issueValues, presenceOfFieldsOnIssuesCustomScreens, canEditUsers));
        uneditableIssues.Add(ValidateRequiredByDateParameter(issues, issueValues, presenceOfFieldsOnIssuesCustomScreens, canEditUsers));
        uneditableIssues.Add(await ValidateCloseParameter(issues, issueValues, currentUser));
        // Validators that had nothing to exclude return empty groups, which are dropped here.
        return uneditableIssues.Where(ui => ui.Issues.Any()).ToList();
    }

    private async Task<NonEditableIssuesAndReasonForExclusion> ValidateSubstatusParameter(List<BasicIssue> issues, NewIssueValues issueValues, IEnumerable<PresenceOfFieldsOnIssuesCustomScreen> presenceOfFieldsOnIssuesCustomScreens, string actingUser)
    {
        // A null SubStatusId means the substatus is not being edited, so no issue is excluded.
        if (!issueValues.SubStatusId.HasValue)
        {
            return new NonEditableIssuesAndReasonForExclusion();
        }

        // The user needs CAN_EDIT_SUB_STATUS, and the id must be -1 or match an existing
        // substatus.
        if (!await IsSubstatusParameterValid(issueValues, actingUser))
        {
            throw new ArgumentException();
        }

        return new NonEditableIssuesAndReasonForExclusion($"{_labelTranslator.TranslateLabels("{custom.issue.label} Form is missing the field 'Substatus'")}",
            issues.Where(i => presenceOfFieldsOnIssuesCustomScreens.First(p => p.IssueType == (i.IssueTypeId ?? 0)).IsSubstatusPresent == false).Select(i => i.IssueNumber).ToList());
    }

    private async Task<NonEditableIssuesAndReasonForExclusion> ValidateCloseParameter(List<BasicIssue> issues, NewIssueValues issueValues, string currentUser)
    {
        // When neither close flag is set, closing imposes no restriction on any issue.
        if (!issueValues.ShouldCloseIssue && !issueValues.ShouldCloseAsDuplicate)
        {
            return new NonEditableIssuesAndReasonForExclusion();
        }

        // CAN_MARK_ISSUES_AS_RESOLVED is required for both a plain close and a duplicate close.
        bool hasGeneralClosePermission = _applicationLicenseInteractor.DoesUserHavePermission(currentUser, LicensingPermissions.UserPermissions.CAN_MARK_ISSUES_AS_RESOLVED);
        if (!hasGeneralClosePermission)
        {
            throw new ArgumentException();
        }

        if (issueValues.ShouldCloseAsDuplicate)
        {
            if (!issueValues.ParentIssueNumber.HasValue)
            {
                throw new ArgumentException("A parent issue number must be provided when closing as a duplicate.");
            }

            // Only the visible, loaded issues are compared with the parent number.
            if (issues.Any(i => i.IssueNumber == issueValues.ParentIssueNumber))
            {
                throw new ArgumentException("The parent issue cannot be one of the issues being closed as a duplicate.");
            }

            // The associated-issues field id is optional, but when it is given it must be
            // positive.
            if (issueValues.AssociatedIssuesFieldId.HasValue)
            {
                if (issueValues.AssociatedIssuesFieldId.Value <= 0)
                {
                    throw new ArgumentException("The Associated Issues field ID must be a positive integer.");
                }
            }
        }

        // System administrators, and users without CAN_ONLY_CLOSE_OWN_ISSUES, may close every
        // issue in the batch.
        if (!UserIsRestrictedToClosingOnlyTheirOwnIssues(currentUser))
        {
            return new NonEditableIssuesAndReasonForExclusion();
        }

        // Sorts the caller's list in place so that its first and last elements bound the numeric
        // range. The list is non-empty here because the caller returns early when no issues are
        // loaded. Example: issues 12, 40 and 7 give the range 7..40, and any of them the user did
        // not submit is excluded.
        issues.Sort((i, b) => i.IssueNumber.CompareTo(b.IssueNumber));
        var userAbleToClose = await _issueRepository.GetIssueNumbersBetweenBoundsWhereUserIsSubmitter(currentUser, issues.First().IssueNumber, issues.Last().IssueNumber);
        var issuesWhereUserIsSubmitter = userAbleToClose;

        // Unlike the other reasons, this message is not passed through the label translator.
        return new NonEditableIssuesAndReasonForExclusion("You do not have permission to close",
            issues.Where(i => !issuesWhereUserIsSubmitter.Contains(i.IssueNumber)).Select(i => i.IssueNumber).ToList());
    }

    private NonEditableIssuesAndReasonForExclusion ValidateTargetDateParameter(List<BasicIssue> issues, NewIssueValues issueValues, IEnumerable<PresenceOfFieldsOnIssuesCustomScreen> presenceOfFieldsOnIssuesCustomScreens, bool canEditUsers)
    {
        if (!issueValues.TargetDate.HasValue)
        {
            return new NonEditableIssuesAndReasonForExclusion();
        }

        // Only the permission is checked here; the date value itself is not validated.
        if (!canEditUsers)
        {
            throw new ArgumentException();
        }

        return new NonEditableIssuesAndReasonForExclusion($"{_labelTranslator.TranslateLabels("{custom.issue.label} Form is missing the field 'Target Date'")}",
            issues.Where(i => presenceOfFieldsOnIssuesCustomScreens.First(p => p.IssueType == (i.IssueTypeId ?? 0)).IsTargetDatePresent == false).Select(i => i.IssueNumber).ToList());
    }

    private NonEditableIssuesAndReasonForExclusion ValidateRequiredByDateParameter(List<BasicIssue> issues, NewIssueValues issueValues, IEnumerable<PresenceOfFieldsOnIssuesCustomScreen> presenceOfFieldsOnIssuesCustomScreens, bool canEditUsers)
    {
        if (!issueValues.RequiredByDate.HasValue)
        {
            return new NonEditableIssuesAndReasonForExclusion("", new List<int>());
        }

        // Uses the same CAN_EDIT_USERS gate as the target date.
        if (!canEditUsers)
        {
            throw new ArgumentException();
        }

        return new NonEditableIssuesAndReasonForExclusion($"{_labelTranslator.TranslateLabels("{custom.issue.label} Form is missing the field 'Required By Date'")}",
            issues.Where(i => presenceOfFieldsOnIssuesCustomScreens.First(p => p.IssueType == (i.IssueTypeId ?? 0)).IsRequiredByDatePresent == false).Select(i => i.IssueNumber).ToList());
    }

    private async Task<NonEditableIssuesAndReasonForExclusion> ValidateClassParameter(NewIssueValues issueValues, bool canEditUsers, IEnumerable<PresenceOfFieldsOnIssuesCustomScreen> presenceOfFieldsOnIssuesCustomScreens, IEnumerable<BasicIssue> issues)
    {
        if (!issueValues.ClassId.HasValue)
        {
            return new NonEditableIssuesAndReasonForExclusion();
        }

        // Fails when the user lacks CAN_EDIT_USERS, or when the id is neither -1 nor an existing
        // class.
        if (!await IsClassParameterValid(issueValues, canEditUsers))
        {
            throw new ArgumentException();
        }

        return new NonEditableIssuesAndReasonForExclusion($"{_labelTranslator.TranslateLabels("{custom.issue.label} Form is missing the field 'ClassId'")}",
            issues.Where(i => presenceOfFieldsOnIssuesCustomScreens.First(p => p.IssueType == (i.IssueTypeId ?? 0)).IsClassPresent == false).Select(i => i.IssueNumber).ToList());
    }

    private NonEditableIssuesAndReasonForExclusion ValidateNextActionParameter(NewIssueValues issueValues, string currentUser, IEnumerable<PresenceOfFieldsOnIssuesCustomScreen> presenceOfFieldsOnIssuesCustomScreens, List<BasicIssue> issues)
    {
        if (!issueValues.NextActionedToIid.HasValue)
        {
            return new NonEditableIssuesAndReasonForExclusion("", new List<int>());
        }

        // Fails unless the user holds CAN_NEXT_ACTION_ISSUES and the target is -1 or a user who
        // may be a next-action assignee.
        if (!IsNextActionParameterValid(issueValues, currentUser))
        {
            throw new ArgumentException();
        }

        return new NonEditableIssuesAndReasonForExclusion($"{_labelTranslator.TranslateLabels("{custom.issue.label} Form is missing the field 'Next Action'")}",
            issues.Where(i => presenceOfFieldsOnIssuesCustomScreens.First(p => p.IssueType == (i.IssueTypeId ?? 0)).IsNextActionPresent == false).Select(i => i.IssueNumber).ToList());
    }

    /// <summary>
    /// The &amp;&amp; binds tighter than the ||. The value is valid when no assignee is given, or
    /// when the user can assign and the target is -1 or a user with CAN_BE_ASSIGNED.
    /// </summary>
    private bool IsAssignedToParameterValid(NewIssueValues issueValues, string currentUser)
    {
        return !issueValues.AssignedToIid.HasValue
               || DoesUserHavePermissionToAssign(currentUser) && AssignedToTargetIsValid(issueValues);
    }

    private bool AssignedToTargetIsValid(NewIssueValues issueValues)
    {
        return ValueIsClearToken(issueValues.AssignedToIid)
               || DoesDesignatedUserHasPermissionToBeAssigned(issueValues);
    }

    private bool DoesDesignatedUserHasPermissionToBeAssigned(NewIssueValues issueValues)
    {
        if (!issueValues.AssignedToIid.HasValue)
        {
            return false;
        }

        // The integer id is turned into a user-ids object, and its Id is what the permission check
        // receives.
        var userToAssignIssuesTo = _userIdsFactory.Create(issueValues.AssignedToIid.Value);
        return _applicationLicenseInteractor.DoesUserHavePermission(userToAssignIssuesTo.Id, LicensingPermissions.UserPermissions.CAN_BE_ASSIGNED);
    }

    private bool DoesUserHavePermissionToAssign(string currentUser)
    {
        return _applicationLicenseInteractor.DoesUserHavePermission(currentUser, LicensingPermissions.UserPermissions.CAN_ASSIGN_ISSUES);
    }

    private bool UserIsRestrictedToClosingOnlyTheirOwnIssues(string currentUser)
    {
        // Both conditions must hold: the user is not a system administrator and does hold
        // CAN_ONLY_CLOSE_OWN_ISSUES.
        return !_applicationLicenseInteractor.GetApplicationUserPermissionsForUserID(currentUser).IsSystemAdministrator && _applicationLicenseInteractor.DoesUserHavePermission(currentUser, LicensingPermissions.UserPermissions.CAN_ONLY_CLOSE_OWN_ISSUES);
    }

    private async Task<bool> IsPriorityParameterInvald(NewIssueValues issueValues)
    {
        // Priority has no -1 handling, unlike class and substatus. Any supplied id, -1 included,
        // must be found by the search.
        return issueValues.PriorityId.HasValue && await _priorityRepository.Search(new PriorityRootFilter { Filter = { Id = issueValues.PriorityId } }) == null;
    }

    private async Task<bool> IsSubstatusParameterValid(NewIssueValues issueValues, string currentUser)
    {
        bool userHasPermission = _applicationLicenseInteractor.DoesUserHavePermission(currentUser, LicensingPermissions.UserPermissions.CAN_EDIT_SUB_STATUS);
        bool substatusIdIsValid = IsNewSubstatusClearToken(issueValues.SubStatusId) || await _subStatusRepository.Search(new SubstatusRootFilter { Filter = { Id = issueValues.SubStatusId } }) != null;
        return userHasPermission && substatusIdIsValid;
    }

    private async Task<bool> IsClassParameterValid(NewIssueValues issueValues, bool canEditUsers)
    {
        // Returns true when ClassId is null. Otherwise it requires CAN_EDIT_USERS and either -1 or
        // a class found by id.
        bool idValueIsNullOrClearToken = !issueValues.ClassId.HasValue;
        if (!idValueIsNullOrClearToken)
        {
            idValueIsNullOrClearToken = canEditUsers && (ValueIsClearToken(issueValues.ClassId) || await _classRepositoryAsync.Search(new ClassRootFilter { Filter = { Id = issueValues.ClassId } }) != null);
        }

        return idValueIsNullOrClearToken;
    }

    private bool IsNextActionParameterValid(NewIssueValues issueValues, string currentUser)
    {
        // Follows the same structure as the assignee check, but uses the next-action permissions.
        return !issueValues.NextActionedToIid.HasValue
               || DoesUserHavePermissionToAssignNextAction(currentUser) && NextActionTargetIsValid(issueValues);
    }

    private bool NextActionTargetIsValid(NewIssueValues issueValues)
    {
        return ValueIsClearToken(issueValues.NextActionedToIid)
               || DoesDesignatedUserHasPermissionToBeNextActioned(issueValues);
    }

    private bool DoesDesignatedUserHasPermissionToBeNextActioned(NewIssueValues issueValues)
    {
        if (!issueValues.NextActionedToIid.HasValue)
        {
            return false;
        }

        var userToAssignNextActionsTo = _userIdsFactory.Create(issueValues.NextActionedToIid.Value);
        return _applicationLicenseInteractor.DoesUserHavePermission(userToAssignNextActionsTo.Id, LicensingPermissions.UserPermissions.CAN_BE_A_NEXT_ACTION_ASSIGNMENT);
    }

    private static bool ValueIsClearToken(int? value)
    {
        // A null value becomes 0, so it never equals the clear token.
        return value.GetValueOrDefault() == _clearIidToken;
    }

    private bool DoesUserHavePermissionToAssignNextAction(string currentUser)
    {
        return _applicationLicenseInteractor.DoesUserHavePermission(currentUser, LicensingPermissions.UserPermissions.CAN_NEXT_ACTION_ISSUES);
    }
}
