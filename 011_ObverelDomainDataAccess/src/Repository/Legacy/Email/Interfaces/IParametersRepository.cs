/*
 * Reads application parameters: time zone settings, feature switches as bools, defaults as ints,
 * and text values as nullable strings.
 */
using Obverel.Domain.DataAccess.Models.Legacy.Parameters;

namespace Obverel.Domain.DataAccess.Repository.Legacy.Email.Interfaces;

public interface IParametersRepository
{
    Task<TimeZoneSettings?> GetTimeZoneSettings();

    Task<bool> IsActiveDirectoryEnabled();

    /// <summary>
    /// Gets the active license key.
    /// </summary>
    /// <returns></returns>
    Task<string?> GetLicenseKeyText();

    Task<string?> GetIssueLabel();

    Task<bool> IsRichTextEditorEnabled();

    Task<bool> AreClassesEnabled();

    Task<int> GetDefaultClass();

    Task<bool> IsHtmlEmailEnabled();

    Task<bool> IsIncomingEmailEnabled();

    /// <summary>
    /// The size is a nullable int, so callers must handle an absent value.
    /// </summary>
    Task<int?> GetMaxAttachmentSize();

    Task<bool> IsAttachmentsEnabled();

    /// <summary>
    /// A separate member from IsHtmlEmailEnabled, though both return a bool.
    /// </summary>
    Task<bool> UseHtmlEmail();

    Task<string?> GetCustomerId();

    Task<string?> GetApplicationUrl();

    Task<bool> IsOutgoingEmailEnabled();

    Task<bool> IsSelfServePasswordResetEnabled();

    /// <summary>
    /// The six members after this one read global issue switches, one for each kind of change.
    /// </summary>
    Task<bool> IsUseGlobalIssuesEnabled();
    Task<bool> IsGlobalAddNoteOnChangeEnabled();
    Task<bool> IsGlobalAssignedToOnChangeEnabled();
    Task<bool> IsGlobalNextActionOnChangeEnabled();
    Task<bool> IsGlobalPriorityOnChangeEnabled();
    Task<bool> IsGlobalSubstatusOnChangeEnabled();
    Task<bool> IsGlobalCloseIssueOnChangeEnabled();

    Task<int> GetDefaultPriority();

    Task<string?> GetDisplayNameFormat();
    Task<bool> AreLocationsEnabled();
    Task<string?> GetDateFormat();

}
