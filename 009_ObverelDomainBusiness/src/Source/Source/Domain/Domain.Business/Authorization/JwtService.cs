/*
 * Creates and checks HMAC-SHA384 signed JWTs that carry a user name and a session id. CreateToken
 * stamps iat and nbf with the injected clock's current time and exp a given number of minutes
 * later, then returns the token with its expiry. ValidateToken decodes with the same algorithm,
 * verifying the signature, with expiry judged against the same injected clock. It returns Invalid
 * for empty tokens, tokens without a session id and each caught decode failure. String keys are
 * base64-decoded in both methods, so creation and validation must use the same key text.
 */
using System;
using System.Collections.Generic;
using Obverel.Domain.Business.Authorization.Interfaces;
using JWT;
using JWT.Algorithms;
using JWT.Builder;
using JWT.Exceptions;
using JWT.Serializers;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Authorization;

public class JwtService(IDateTimeProvider dateTimeProvider, ILogger<JwtService> logger) : ITokenService
{
    private readonly IDateTimeProvider _dateTimeProvider = dateTimeProvider;
    private readonly ILogger<JwtService> _logger = logger;

    public (string token, DateTimeOffset expirationUTC) CreateToken(int expirationInMinutes, string userName, string sessionId, string signingKey)
    {
        // Convert.FromBase64String throws FormatException on a key that is not valid base64.
        return CreateToken(expirationInMinutes, userName, sessionId, Convert.FromBase64String(signingKey));
    }

    public (string token, DateTimeOffset expirationUTC) CreateToken(int expirationInMinutes, string userName, string sessionId, byte[] signingKey)
    {
        var now = _dateTimeProvider.GetNow();
        var expired_at = now.AddMinutes(expirationInMinutes);

        // Times are whole Unix seconds cast to int. For example, 60 minutes gives exp equal to iat
        // plus 3600. The session id travels as "jti" and the user name as "userId".
        var claims = new Dictionary<string, object> {
            { "userId", userName},
            { "jti", sessionId},
            { "iat", (int) UnixEpoch.GetSecondsSince(now) },
            { "exp", (int) UnixEpoch.GetSecondsSince(expired_at) },
            { "nbf", (int) UnixEpoch.GetSecondsSince(now) }
        };

        var token = new JwtBuilder()
            .WithAlgorithm(new HMACSHA384Algorithm())
            .WithSecret(signingKey)
            .AddClaims(claims)
            .Encode();

        // The returned expiry is the full DateTimeOffset, not the truncated seconds stored in the
        // token.
        return (token, expired_at);
    }

    public ValidationResult ValidateToken(string token, string signingKey)
    {
        _logger.LogTrace("Validating token for user authorization");

        try
        {

            if (string.IsNullOrWhiteSpace(token))
            {
                _logger.LogTrace("Missing jwt token");
                return ValidationResult.Invalid;
            }

            // The algorithm and key decoding must match CreateToken, or the signature check fails.
            // The injected date time provider is what expiry is judged against.
            var json = new JwtBuilder()
                .WithSerializer(new JsonNetSerializer())
                .WithAlgorithm(new HMACSHA384Algorithm()) // symmetric
                .WithSecret(Convert.FromBase64String(signingKey))
                .WithDateTimeProvider(_dateTimeProvider)
                .MustVerifySignature()
                .Decode<ValidationResult.TokenData>(token);

            // A token with a valid signature but no session id is still rejected.
            if (string.IsNullOrWhiteSpace(json.SessionId))
            {
                _logger.LogTrace($"Missing sessionId in token for user {json.UserId}");
                return ValidationResult.Invalid;
            }

            return ValidationResult.Valid(json);
        }
        catch (TokenExpiredException)
        {
            _logger.LogTrace("JWT authorization token expired");
            return ValidationResult.Invalid;

        }
        catch (SignatureVerificationException)
        {
            _logger.LogTrace("JWT fails signature verification");
            return ValidationResult.Invalid;

        }
        catch (InvalidTokenPartsException)
        {
            _logger.LogTrace("unable to parse JWT authorization token");
            return ValidationResult.Invalid;
        }
        catch (ArgumentException ex)
        {
            // Other argument errors raised while decoding are logged with their message and also
            // reported as Invalid.
            _logger.LogTrace("Problem verifying JWT authorization token: " + ex.Message);
            return ValidationResult.Invalid;
        }

    }
}
