namespace Obverel.Domain.Models.Authentication;

/// <summary>
/// Response object from the request to create a magic sign in.
/// </summary>
public class MagicSignInRequestResponse
{
    /// <summary>
    /// True if a magic sign in was successfully created.
    /// </summary>
    public bool WasSuccessful { get; set; }
}
