/*
 * Issues and validates HS384-signed JWTs that carry the user name, the session id, issued,
 * not-before and expiry times, and an optional MFA-pending marker. It also derives a per-instance
 * cookie name from an application parameter. One clock function, wrapped in DateProvider, supplies
 * "now" both for the issued claims and for expiry checks during decoding. This lets
 * ConstructForTest pin time for both. The same base64 signing key must be passed to CreateToken
 * and ValidateToken, because the signature is symmetric.
 */
using System;
using System.Collections.Generic;
using Obverel.Domain.Business.Authentication.Interfaces;
using Obverel.Domain.Business.Authentication.Models;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Common.Globals;
using JWT;
using JWT.Algorithms;
using JWT.Builder;
using JWT.Exceptions;
using JWT.Serializers;
using Microsoft.Extensions.Logging;
using Obverel.Domain.Business.Authorization;


namespace Obverel.Domain.Business.Authentication.Interactors
{
    public class JwtInteractor : IJwtInteractor
    {
        private readonly ILogger<JwtInteractor> _logger;
        private readonly IApplicationParameterInteractor _applicationParameters;
        private readonly IDateTimeProvider _dateTimeProvider;

        public JwtInteractor(
            ILogger<JwtInteractor> logger,
            IApplicationParameterInteractor applicationParameters
        ) : this(() => DateTime.UtcNow, logger, applicationParameters)
        {
        }

        /// <summary>
        /// The clock is injected here only; the public constructor supplies DateTime.UtcNow.
        /// </summary>
        private JwtInteractor(
            Func<DateTime> generateUtcNow,
            ILogger<JwtInteractor> logger,
            IApplicationParameterInteractor applicationParameters
        )
        {
            _logger = logger;
            _applicationParameters = applicationParameters;
            _dateTimeProvider = new DateProvider(generateUtcNow);
        }

        public static JwtInteractor ConstructForTest(
            Func<DateTime> generateUtcNow,
            ILogger<JwtInteractor> logger,
            IApplicationParameterInteractor applicationParameters
        ) =>
            new JwtInteractor(generateUtcNow, logger, applicationParameters);

        public string CreateToken(
            DateTime expirationDateUtc, // we'll take the 4.3 application value to cut down on code rewriting
            string userName,
            string sessionId,
            WaitingForMfa isWaitingForMfa,
            string signingKey
        )
        {
            // A single reading of "now" makes iat and nbf equal. With a clock 1000 seconds past
            // the Unix epoch, both claims are 1000.
            var now = _dateTimeProvider.GetNow();
            // Time claims are whole seconds since the Unix epoch, truncated to int.
            var claims = new Dictionary<string, object>
            {
                { "userId", userName },
                { "jti", sessionId },
                { "iat", (int) UnixEpoch.GetSecondsSince(now) },
                { "exp", (int) UnixEpoch.GetSecondsSince(expirationDateUtc) },
                { "nbf", (int) UnixEpoch.GetSecondsSince(now) }
            };
            // Fully authenticated tokens carry no MFA claim at all. Otherwise the claim holds the
            // enum member's name as a string.
            if (isWaitingForMfa != WaitingForMfa.No)
            {
                claims.Add("isWaitingForMfa", isWaitingForMfa.ToString());
            }

            var token = new JwtBuilder()
                .WithAlgorithm(new HMACSHA384Algorithm()) // symmetric
                .WithSecret(Convert.FromBase64String(signingKey))
                .AddClaims(claims)
                .Encode();
            return token;
        }

        public ValidationResult ValidateToken(string? token, string signingKey)
        {
            // Each of the four caught failure types is logged and turned into Invalid. Exceptions
            // of other types propagate to the caller.
            _logger.LogTrace("Validating token for user authorization");
            try
            {
                if (string.IsNullOrWhiteSpace(token))
                {
                    _logger.LogTrace("Missing jwt token");
                    return ValidationResult.Invalid;
                }
                // Decoding verifies the signature and checks exp against the injected clock. An
                // expired token throws TokenExpiredException, and the payload is deserialized into
                // TokenData with Json.NET.
                var token1 = new JwtBuilder()
                    .WithSerializer(new JsonNetSerializer())
                    .WithAlgorithm(new HMACSHA384Algorithm())
                    .WithSecret(Convert.FromBase64String(signingKey))
                    .WithDateTimeProvider(_dateTimeProvider)
                    .MustVerifySignature()
                    .Decode<ValidationResult.TokenData>(token);
                // Make sure the session Id is not blank.
                if (string.IsNullOrWhiteSpace(token1.SessionId))
                {
                    _logger.LogTrace("Missing sessionId in token for user {UserId}", token1.UserId);
                    return ValidationResult.Invalid;
                }

                return ValidationResult.Valid(token1);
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
            catch (ArgumentException e)
            {
                _logger.LogTrace(e, "Problem verifying JWT authorization token");
                return ValidationResult.Invalid;
            }
        }

        /// <summary>
        /// Produces "Obverel." followed by the first eight characters of the instance parameter.
        /// For example, "a1b2c3d4e5f6" gives "Obverel.a1b2c3d4". The parameter must exist and have
        /// at least eight characters, or the range slice throws.
        /// </summary>
        public string? GetCookieName()
        {
            // 157 - globalSettingsInstanceId
            var instanceId = _applicationParameters.GetApplicationParameterValueOrDefaultAsString(
                Globals.ApplicationParameter.GlobalSettingsInstanceId, 
                defaultValue: null
                ); // Each instance app Param will contain a unique random number appended to the cookie
            var cookieName = "Obverel." + instanceId![..8]; // ensure a unique name per instance
            _logger.LogTrace("Using instanceId ({InstanceId}) results in cookie Name ({CookieName})", instanceId, cookieName);

            return cookieName;
        }

        /// <summary>
        /// Adapts the injected clock function to the JWT library's date provider interface.
        /// </summary>
        private class DateProvider : IDateTimeProvider
        {
            private readonly Func<DateTime> _generateUtcNow;

            public DateProvider(Func<DateTime> generateUtcNow)
            {
                _generateUtcNow = generateUtcNow;
            }

            /// <summary>
            /// The returned DateTime is treated as UTC with a zero offset, whatever its Kind.
            /// </summary>
            public DateTimeOffset GetNow() => new DateTimeOffset(_generateUtcNow(), TimeSpan.Zero);
        }
    }
}
