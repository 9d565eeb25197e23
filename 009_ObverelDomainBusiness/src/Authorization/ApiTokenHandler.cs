/*
 * Decodes a Base64 API token, asks the token repository for the user it maps to, and returns that
 * user id as valid only when an id is found and the expiration date has not passed. Any exception
 * is logged and reported as invalid.
 */
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.DataAccess.Repository.Authentication.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Api;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Authorization;
public class ApiTokenHandler : IApiTokenHandler
{
    private readonly IApiTokenRepository _tokenRepository;
    private readonly ILogger<ApiTokenHandler> _logger;

    public ApiTokenHandler(IApiTokenRepository tokenRepository, ILogger<ApiTokenHandler> logger)
    {
        _tokenRepository = tokenRepository;
        _logger = logger;
    }

    public async Task<ValidationResult<string>> Validate(string token)
    {
        try
        {
            // Input that is not Base64 makes Convert.FromBase64String throw a FormatException, so
            // it lands in the catch below and yields Invalid.
            var tokenForValidation = await _tokenRepository.GetUserForToken(Convert.FromBase64String(token));

            if (tokenForValidation.UserId == null || IsExpirationDateInTheFuture(tokenForValidation.ExpirationDate) == false)
            {
                return ValidationResult<string>.Invalid;
            }

            return ValidationResult<string>.Valid(tokenForValidation.UserId);
        }
        catch (Exception ex)
        {
            LogAdapter.Error(_logger, "Error when trying to retrieve user for token", ex);
            return ValidationResult<string>.Invalid;
        }
    }

    public bool IsExpirationDateInTheFuture(DateTime? expirationDate)
    {
        if (expirationDate.HasValue)
        {
            // Only calendar dates are compared, so a token that expires at any time today still
            // passes for the rest of the UTC day.
            return DateTime.UtcNow.Date <= expirationDate.Value.Date;
        }

        // A missing expiration date means the token never expires.
        return true;
    }
}
