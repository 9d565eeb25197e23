namespace Obverel.Domain.Business.OAuth.Exceptions;

/// <summary>
/// Thrown when an OAuth provider's token endpoint answers with an error.
/// </summary>
public class OAuthTokenException : Exception
{
    public OAuthTokenException(string message) : base(message)
    {
    }
}
