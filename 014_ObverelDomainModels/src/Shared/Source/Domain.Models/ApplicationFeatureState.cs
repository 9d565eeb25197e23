/*
 * Two plain carriers of system configuration. ApplicationFeatureState gathers feature switches and
 * system-wide settings as typed properties. ApplicationParameterValue keeps one named setting as
 * raw text, along with who last modified it, and parses that text only when a typed property is
 * read. Apart from those two parse properties, neither class contains logic.
 */
namespace Obverel.Domain.Models;

public class ApplicationFeatureState
{
    public bool IsProductivityMode { get; set; }
    public bool IsActiveDirectoryEnabled { get; set; }
    public bool IsCalendarEnabled { get; set; }
    public bool IsKnowledgeBaseEnabled { get; set; }
    public bool IsProjectsEnabled { get; set; }
    public bool IsSubTypes1Enabled { get; set; }
    public bool IsSubTypes2Enabled { get; set; }
    public bool IsSubTypes3Enabled { get; set; }
    public bool IsSubTypes4Enabled { get; set; }
    public bool IsNextActionEnabled { get; set; }
    public bool IsSlaEnabled { get; set; }
    public bool IsTasksEnabled { get; set; }
    public bool AllowSubscribersToAddNotesToIssues { get; set; }
    public bool IsDepartmentBasedOnSubmitter { get; set; }
    public bool IsDepartmentsEnabled { get; set; }
    public bool IsLocationsEnabled { get; set; }
    public bool IsOutgoingEmailEnabled { get; set; }
    public bool IsProfileNotificationsEnabled { get; set; }
    public bool IsNextActionGrandfatherClauseEnabled { get; set; }
    public bool IsChatEnabled { get; set; }
    public bool IsGoogleAnalyticsEnabled { get; set; }
    public bool IsCsrfEnabled { get; set; }
    /// <summary>
    /// Nullable strings, which are null unless assigned.
    /// </summary>
    public string? ChatWidgetId { get; set; }
    public string? GoogleAnalyticsTrackingId { get; set; }
    public bool IsSelfServicePasswordResetEnabled { get; set; }
    public bool IsRegionsEnabled { get; set; }
    public int ListSize { get; set; }
    public int SystemTimeZone { get; set; }
    public bool SystemShouldHonorDaylightSavingsTime { get; set; }
    /// <summary>
    /// Declared non-nullable but initialised to null with the null-forgiving operator, as are
    /// UserReactivateNotifyUserId and SystemTimeZoneName, so each stays null until assigned.
    /// </summary>
    public string DateFormat { get; set; } = null!;
    public bool IsDeleteAllowedForPermittedUsers { get; set; }
    public bool RequireMfa { get; set; }
    public int PageListSize { get; set; }
    public bool IsUserReactivateEnabled { get; set; }
    public string UserReactivateNotifyUserId { get; set; } = null!;
    public bool IsQuickNotesEnabled { get; set; }
    public bool UseAutomaticLicenseUpdate { get; set; }
    public bool UseCheckForNewReleases { get; set; }
    public bool IsAttachmentsEnabled { get; set; }
    public int AttachmentsMaxSize { get; set; }
    public bool IsGlobalIssuesEnabled { get; set; }
    public bool IsCausesEnabled { get; set; }
    public bool IsConfigItemsEnabled { get; set; }
    public bool IsClassesEnabled { get; set; }
    public bool IsRequiredByDateEnabled { get; set; }
    public bool IsResponsibleDepartmentEnabled { get; set; }
    public bool IsSubStatusEnabled { get; set; }
    public bool IsTargetDateEnabled { get; set; }
    public string SystemTimeZoneName { get; set; } = null!;
    public bool IsIncomingEmailEnabled { get; set; }
    public bool IsCustomRecordTableEnabled { get; set; }
}

/// <summary>
/// One stored parameter held as text. The typed views parse Value on every read and cache nothing.
/// </summary>
public class ApplicationParameterValue
{

    public string Name { get; set; } = null!;
    public string Value { get; set; } = null!;
    public string ModifiedBy { get; set; } = null!;

    /// <summary>
    /// bool.Parse accepts only True or False, ignoring case and surrounding whitespace. Other text
    /// such as 1 throws FormatException, and a null Value throws ArgumentNullException.
    /// </summary>
    public bool BooleanValue => bool.Parse(Value);
    /// <summary>
    /// int.Parse uses the current culture. It throws FormatException for non-numeric text,
    /// OverflowException outside the Int32 range, and ArgumentNullException for null.
    /// </summary>
    public int IntegerValue => int.Parse(Value);

}
