using Obverel.Domain.Business.Authentication.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Obverel.Domain.Business.Authorization;

/// <summary>
/// The outcome of validating a session token (JWT): whether it is valid and, if so, what it carries.
/// </summary>
public class ValidationResult
{
    private ValidationResult(bool isValid, TokenData token)
    {
        IsValid = isValid;
        Token = token;
    }

    public static ValidationResult Invalid => new(false, null);

    public bool IsValid { get; }

    public TokenData Token { get; }

    public static ValidationResult Valid(TokenData token) => new(true, token);

    /// <summary>
    /// The claims of a session token, as written by the token services.
    /// </summary>
    public class TokenData
    {
        [JsonProperty("userId")]
        public string UserId { get; set; }

        [JsonProperty("jti")]
        public string SessionId { get; set; }

        [JsonProperty("isWaitingForMfa")]
        public WaitingForMfa IsWaitingForMfa { get; set; }

        [JsonProperty("exp")]
        [JsonConverter(typeof(UnixDateTimeConverter))]
        public DateTime ExpirationUtc { get; set; }
    }
}
