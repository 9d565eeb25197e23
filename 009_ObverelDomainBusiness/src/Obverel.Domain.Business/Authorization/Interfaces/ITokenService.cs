namespace Obverel.Domain.Business.Authorization.Interfaces;

public interface ITokenService {
    /// <summary>
    ///     Creates a token for the specified username
    /// </summary>
    /// <param name="expirationInMinutes">when this token expires</param>
    /// <param name="userName">the Username of the user we need to create the token for</param>
    /// <param name="sessionId">
    ///     the sessionId we want to store in the token. This could be neccesary to allow
    ///     Session revocation.
    /// </param>
    /// <param name="signingKey">the ASCII encoded string that will be used to create the signature.</param>
    (string token, DateTimeOffset expirationUTC) CreateToken(
        int expirationInMinutes, string userName,
        string sessionId, string signingKey);

    /// <summary>
    ///     Creates a token for the specified username
    /// </summary>
    /// <param name="expirationInMinutes">when this token expires</param>
    /// <param name="userName">the Username of the user we need to create the token for</param>
    /// <param name="sessionId">
    ///     the sessionId we want to store in the token. This could be neccesary to allow
    ///     Session revocation.
    /// </param>
    /// <param name="signingKey">the bytes that will be used as the key to validate the signature.</param>
    (string token, DateTimeOffset expirationUTC) CreateToken(
        int expirationInMinutes, string userName,
        string sessionId, byte[] signingKey);

    /// <summary>
    ///     Validates a token.
    /// </summary>
    /// <param name="token">the token that we need to validate</param>
    /// <param name="signingKey">the ASCII encoded string that will be used to create the signature.</param>
    ValidationResult ValidateToken(string token, string signingKey);
}
