namespace Obverel.Domain.Business.Authentication;

/// <summary>
/// The application parameters that decide how users may sign in.
/// </summary>
public class ApplicationParametersRelatedToLogin
{
    public string AuthenticationMode { get; set; }

    public bool IsActiveDirectoryEnabled { get; set; }

    public bool IsSingleSignOnEnabled { get; set; }

    public bool IsPasswordlessLoginAllowed { get; set; }

    public bool IsPasswordResetAllowed { get; set; }
}
