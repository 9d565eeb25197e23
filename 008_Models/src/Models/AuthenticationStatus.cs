namespace Obverel.ApiV2.Site.Models;

/// <summary>
/// Whether the caller of the request is authenticated, and as whom.
/// </summary>
public class AuthenticationStatus
{
    public bool IsAuthenticated { get; set; }

    public string Username { get; set; }
}
