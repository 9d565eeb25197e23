namespace Obverel.Domain.Models.User;

/// <summary>
/// What a user may do, as shown in the user's profile.
/// </summary>
public class PublicPermission
{
    public bool IsSysAdmin { get; set; }
    public bool CanAdmin { get; set; }
    public bool IsReadOnlyAdmin { get; set; }
    public bool CanUseQuickNotes { get; set; }
    public bool CanUseIssueTokens { get; set; }
    public bool CanEditKBArticles { get; set; }
    public bool CanDoPrivateAttachments { get; set; }
    public bool CanManageSupportUserRequests { get; set; }
    public bool CanDeleteIssues { get; set; }
    public bool CanMaintain { get; set; }
    public bool CanDoBilling { get; set; }
    public bool CanManageAssets { get; set; }
}
