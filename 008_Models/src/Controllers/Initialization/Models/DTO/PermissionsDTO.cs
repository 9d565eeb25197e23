/*
 * Packs each permission into its own bit of a 64-bit long, so one value can hold any set of them.
 * Because of the Flags attribute, formatting a value lists the names of its set bits joined by
 * commas. Values are combined with | and tested with & or HasFlag. For example, CanManageBilling |
 * CanManageAssets is 1 + 2 = 3, and IsAdmin alone is 1L << 9 = 512.
 */
using System;

namespace Obverel.ApiV2.Site.Models.DTO
{
    [Flags]
    public enum PermissionsDTO : long
    {
        /// <summary>
        /// Each member must stay a single bit that no other member uses. A shared or multi-bit
        /// value would make a check for one permission also match another.
        /// </summary>
        CanManageBilling = (1L << 0), //bit 1 (old zero-based bit 0)
        CanManageAssets = (1L << 1),
        CanManageSurveys = (1L << 2),
        CanManageProjects = (1L << 3),
        CanManageUsersInOrganization = (1L << 4),
        CanAssignIssues = (1L << 5),
        CanBeAssignedIssues = (1L << 6),
        CanSelfAssignIssuesInUnassignedQueue = (1L << 7),
        CanSubmitIssuesOnBehalfOfOthers = (1L << 8), //bit 9
        IsAdmin = (1L << 9), //bit 10
        CanAssignNextActionOnIssues = (1L << 10), //bit 11
        CanBeAssignedNextActionOnIssues = (1L << 11),
        IsReadOnlyAdmin = (1L << 12),
        ReadOnlyAccessToAssets = (1L << 13),
        CanInteractWithPrivateNotesOnIssues = (1L << 14),
        CanInteractWithPrivateUserDefinedFieldsOnIssues = (1L << 15), //bit 16
        CanSelectPrivateIssueTemplates = (1L << 16),
        CanViewAssignmentInformationInIssuesAndEmailNotifications = (1L << 17),
        CanSeeIssuesSubmittedByOthers = (1L << 18),
        CanViewPrivateKnowledgeBaseArticles = (1L << 19), //bit 20
        CanMaintainKnowledgeBaseArticles = (1L << 20),
        CanMaintainKnowledgeBaseCategories = (1L << 21),
        CanMaintainCustomRecordTableRecords = (1L << 22),
        CanChangePassword = (1L << 23),
        ShouldBeNotifiedOfAllIssueEscalations = (1L << 24), //bit 25
        ShouldBeNotifiedOfAllUnassignedIssueSubmissions = (1L << 25),
        ShouldBeNotifiedOfAllIssueNotes = (1L << 26),
        CanAddNotesOnClosedIssues = (1L << 27),
        CanCloseIssues = (1L << 28),
        ShouldRestrictAbilityToCloseIssuesToThoseSubmittedByThisUser = (1L << 29),
        CanDeleteIssuesAndTheirAttachments = (1L << 30),
        /// <summary>
        /// The 1L suffix keeps every shift in long arithmetic. With an int 1, 1 &lt;&lt; 31 would
        /// be negative and 1 &lt;&lt; 32 would wrap back to 1, because int shift counts are taken
        /// modulo 32.
        /// </summary>
        CanEditIssues = (1L << 31),
        CanEnterLaborHoursViaIssueNotesAndCompletedTasks = (1L << 32), //bit 33
        CanEnterBillingLineItemsOnIssues = (1L << 33),
        CanSetIssueSubmittedDateWhenSubmittingIssues = (1L << 34),
        CanEditIssueClosedDate = (1L << 35),
        CanEditFirstResponseTimeForIssues = (1L << 36),
        CanSelectPriorityOnIssues = (1L << 37),
        CanSelectSeverityOnIssues = (1L << 38),
        CanSelectSubstatusOnIssues = (1L << 39),
        CanSelectAssetOnIssues = (1L << 40),
        CanSelectIssueTemplatesWhenSubmittingIssues = (1L << 41),
        CanViewCalendar = (1L << 42),
        CanViewDashboard = (1L << 43),
        CanViewKnowledgeBase = (1L << 44),
        /// <summary>
        /// The shifts jump from 44 to 46 here, so 1L &lt;&lt; 45 has no name, and formatting a
        /// value that carries it yields the bare number instead of names.
        /// </summary>
        CanViewIssueHub = (1L << 46),
        CanViewProjects = (1L << 47),
        CanViewReports = (1L << 48),
        CanViewSearchIssues = (1L << 49),
        CanViewSubmitIssue = (1L << 50),
        CanMaintainSharedSavedSearches = (1L << 51),
        CanMaintainReportWriterReportsAndQueries = (1L << 52),
        CanRunSummaryReports = (1L << 53),
        SuppressAllEmail = (1L << 54), //bit 55
        CanAssignTasks = (1L << 55),
        CanBeAssignedTasks = (1L << 56),
        CanViewTasksInIssues = (1L << 57),
        CanEditTasksInIssues = (1L << 58),
        CanUseApiV2 = (1L << 59),
        /// <summary>
        /// The highest shift is 60, which equals 1152921504606846976. Bits 61 to 63, sign bit
        /// included, stay clear, so combined values are never negative.
        /// </summary>
        CanUseQuickNotes = (1L << 60),
    }
}
