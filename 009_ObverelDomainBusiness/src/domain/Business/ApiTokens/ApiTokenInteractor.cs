/*
 * Manages API tokens: it creates them with 32 random bytes of token data, lists them page by page
 * and revokes them by Id. Each public method checks the ApiTokenManage claim through the claims
 * authorizer. Unless the acting user is a sys admin, each method also limits the work to tokens
 * whose user number matches that user's. Input is first checked by the injected FluentValidation
 * validators, whose failures travel on the returned response instead of being thrown. Any
 * exception inside a public method is logged and turned into a generic Failure response, so
 * callers read every outcome from the response object.
 */
using FluentValidation;
using Obverel.Domain.Business.ApiTokens.Interfaces;
using Obverel.Domain.Business.Authorization;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Factories.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.Authentication.Interfaces;
using Obverel.Domain.DataAccess.Repository.DateAndTime.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Api;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Filters.FieldFilters;
using Microsoft.Extensions.Logging;
using System.Security.Cryptography;
using IntMatchType = Obverel.Domain.Models.Filters.FieldFilters.IntMatchType;
using StringMatchType = Obverel.Domain.Models.Filters.FieldFilters.StringMatchType;

namespace Obverel.Domain.Business.ApiTokens;

public class ApiTokenInteractor : IApiTokenInteractor
{
    private readonly IApiTokenRepository _apiTokenRepository;
    private readonly IUserRepository? _userRepository;
    private readonly IApplicationParameterInteractor? _parameterInteractor;
    private readonly ITimeZoneRepository? _timeZoneRepository;
    private readonly IClaimsAuthorizer _claimsAuthorizer;
    private readonly ILogger<ApiTokenInteractor>? _logger;
    private readonly IUserIdsFactory? _userIdsFactory;
    private readonly IValidator<ApiTokenFilter> _apiTokenFilterValidator;
    private readonly IValidator<ApiTokenCreate> _apiTokenCreateValidator;
    /// <summary>
    /// Size of the generated token data: 32 bytes, which is 256 random bits.
    /// </summary>
    private const int _tokenDataSizeInBytes = 32;

    public ApiTokenInteractor(IApiTokenRepository apiTokenRepository, 
        IUserRepository? userRepository,
        IApplicationParameterInteractor? parameterInteractor, 
        ITimeZoneRepository? timeZoneRepository,
        IClaimsAuthorizer claimsAuthorizer,
        IValidator<ApiTokenFilter> apiTokenFilterValidator,
        IValidator<ApiTokenCreate> apiTokenCreateValidator,
        ILogger<ApiTokenInteractor>? logger,
        IUserIdsFactory? userIdsFactory)
    {
        // Only the token repository, the claims authorizer and both validators are required; the
        // other dependencies are stored as given, null included.
        _apiTokenRepository = apiTokenRepository ?? throw new ArgumentNullException(nameof(apiTokenRepository));
        _userRepository = userRepository;
        _parameterInteractor = parameterInteractor;
        _timeZoneRepository = timeZoneRepository;
        _claimsAuthorizer = claimsAuthorizer ?? throw new ArgumentNullException(nameof(claimsAuthorizer));
        _logger = logger;
        _userIdsFactory = userIdsFactory;
        _apiTokenFilterValidator = apiTokenFilterValidator ?? throw new ArgumentNullException(nameof(apiTokenFilterValidator));
        _apiTokenCreateValidator = apiTokenCreateValidator ?? throw new ArgumentNullException(nameof(apiTokenCreateValidator));
    }

    /// <summary>
    /// Creates a new API token for the specified user
    /// </summary>
    /// <param name="tokenToCreate">API token object</param>
    /// <param name="user">The user requesting the operation</param>
    /// <returns>Service response</returns>
    public async Task<ServiceLayerResponse<CreatedApiToken>> Create(ApiTokenCreate tokenToCreate, IUserIds user)
    {
        // Any exception thrown inside this block, from validation, lookups or the repository, ends
        // in the catch below and reaches the caller only as a Failure message.
        try
        {
            var result = new ServiceLayerResponse<CreatedApiToken>();
            // Validation runs before the user number is defaulted, so the validator sees 0 when
            // none was given and skips its user existence rule for it.
            await ValidateCreateApiToken(tokenToCreate, result);
            if (result.IsSuccess is false)
            {
                return result;
            }

            //if no user number was specified use the user initiating the request
            await SetInitiatingUserAsUserNumberIfNotSpecified(tokenToCreate, user);

            // The token and its random TokenData are built before any authorization check and are
            // handed back in the response only when creation succeeds.
            var generatedToken = new CreatedApiToken
            {
                Id = Guid.NewGuid(),
                UserNumber = tokenToCreate.UserNumber,
                Name = tokenToCreate.Name,
                ExpirationDate = tokenToCreate.ExpirationDate,
                TokenData = GenerateRandomBytes(_tokenDataSizeInBytes),
                ModifiedBy = user.Id,
                ModifiedDate = DateTime.UtcNow
            };

            // The acting user must hold ApiTokenManage; otherwise the else branch returns
            // Unauthorized without touching the repository.
            if (await _claimsAuthorizer.Authorize(AuthorizationClaim.ApiTokenManage, user))
            {
                var actingUser = await _userRepository.GetById(user.Id);
                // Non sys admins may only target their own user number: acting user 42 asking for
                // user 7 is refused, while asking for 42 continues.
                if (actingUser.IsSysAdmin == false && tokenToCreate.UserNumber != actingUser.UserNumber)
                {
                    return result.AddInfo<Unauthorized>("You do not have permission to create API tokens for other users");
                }

                // The target user must also hold ApiTokenManage, so a token is only created for a
                // user who could manage tokens themselves.
                var userIdsOfTargetUser = _userIdsFactory.Create(tokenToCreate.UserNumber);
                if (await _claimsAuthorizer.Authorize(AuthorizationClaim.ApiTokenManage, userIdsOfTargetUser))
                {
                    // The acting user's Id is passed alongside the token, whose owner is the
                    // target user number.
                    await _apiTokenRepository.CreateTokenForUser(generatedToken, user.Id);

                    return result.SetData(generatedToken);
                }
            }
            else
            {
                return result.AddInfo<Unauthorized>("You do not have permission to create API tokens");
            }
            // Reached when the target user lacks the claim, so the caller gets the same message as
            // an acting user without it.
            return result.AddInfo<Unauthorized>("You do not have permission to create API tokens");
        }
        catch (Exception ex)
        {
            LogAdapter.Error(_logger, ex.Message, ex);
            return new ServiceLayerResponse<CreatedApiToken>().AddInfo<Failure>("Something went wrong.");
        }
    }

    /// <summary>
    /// Sets the user number of the initiating user if user number is not specified.
    /// </summary>
    /// <param name="tokenToCreate"></param>
    /// <param name="user"></param>
    /// <returns></returns>
    private async Task SetInitiatingUserAsUserNumberIfNotSpecified(ApiTokenCreate tokenToCreate, IUserIds user)
    {
        // Zero marks the user number as not specified; any other value is kept as sent.
        if(tokenToCreate.UserNumber == 0)
        {
            tokenToCreate.UserNumber = user.Iid;
        }
    }

    /// <summary>
    /// Generates cryptographically secure array of random bytes
    /// </summary>
    /// <param name="bytesToGenerate">Size of the returned byte array</param>
    /// <returns>Byte array with random bytes</returns>
    private static byte[] GenerateRandomBytes(int bytesToGenerate)
    {
        // The cryptographic generator fills the whole buffer, and the provider is disposed right
        // after.
        var buffer = new byte[bytesToGenerate];

        using (var rng = new RNGCryptoServiceProvider())
        {
            rng.GetBytes(buffer);
        }
        return buffer;
    }

    /// <summary>
    /// Get a paged list of API tokens.
    /// </summary>
    /// <param name="filter">API token filter</param>
    /// <param name="user">The user requesting the operation</param>
    /// <returns>List of API tokens.</returns>
    public async Task<PagedServiceLayerResponse<ApiToken>> GetPaged(ApiTokenFilter filter, IUserIds user)
    {
        try
        {
            // The acting user is loaded first because its sys admin flag decides below whether the
            // filter gets narrowed.
            var actingUser = await _userRepository.GetById(user.Id);
            var isSysAdmin = actingUser.IsSysAdmin;
            // The response starts with an empty list as its data, and the early returns below hand
            // back this response with their messages.
            var response = new PagedServiceLayerResponse<ApiToken>().SetData(new List<ApiToken>().AsEnumerable());
            ValidateApiTokenFilter(filter, response);
            if (response.IsSuccess is false)
            {
                return response;
            }

            // For non sys admins, any user number filter the caller sent is replaced: a request by
            // user 42 for user 7 becomes Equals [42], so only the caller's own tokens come back.
            if (isSysAdmin == false)
            {
                filter.UserNumber = new IntFilter { Type = IntMatchType.Equals, Values = [actingUser.UserNumber] };
            }

            if (await _claimsAuthorizer.Authorize(AuthorizationClaim.ApiTokenManage, user))
            {
                var pagedApiTokens = await _apiTokenRepository.GetPaged(filter);
                // The time zone is looked up once per call and applied to every row's
                // ModifiedDate.
                var usersTimeZoneName = await _timeZoneRepository.GetTimeZoneNameFromUserId(user.Id);
                // Select is deferred, so ConvertFromUtc runs when the items are enumerated, not at
                // this line.
                var apiTokens = pagedApiTokens.Items.Select(t => new ApiToken
                {
                    Id = t.Id,
                    UserNumber = t.UserNumber,
                    UserId = t.UserId,
                    Name = t.Name,
                    UserName = t.UserName,
                    ExpirationDate = t.ExpirationDate,
                    ModifiedBy = t.ModifiedBy,
                    ModifiedByUserNumber = t.ModifiedByUserNumber,
                    ModifiedDate = t.ModifiedDate.ConvertFromUtc(usersTimeZoneName)
                });
                // Paging information combines the repository's total count with the filter's
                // paging values, which were defaulted during validation.
                return response.SetData(apiTokens.AsEnumerable()).AddPagingInformation(pagedApiTokens.TotalItems, filter);
            }
            else
            {
                return response.AddInfo<Unauthorized>("You do not have permission to view API tokens");
            }
        }
        catch (Exception ex)
        {
            LogAdapter.Error(_logger, ex.Message, ex);
            return new PagedServiceLayerResponse<ApiToken>().AddInfo<Failure>("Something went wrong.");
        }
    }

    /// <summary>
    /// Validates if the API token filter is valid
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="filter"></param>
    /// <param name="response"></param>
    private void ValidateApiTokenFilter<T>(ApiTokenFilter filter, T response)
        where T : ServiceLayerResponse<IEnumerable<ApiToken>>
    {
        // Missing paging values are filled from the PageListSize application parameter before
        // validation runs, so both the validator and the repository see a complete page request.
        filter.SetDefaultPagingIfNeeded(_parameterInteractor.GetApplicationParameterValueOrDefaultAsInt32("PageListSize"));
        response.AddValidation(_apiTokenFilterValidator, filter);
    }

    private async Task ValidateCreateApiToken<T>(ApiTokenCreate createApiToken, T response)
        where T : ServiceLayerResponse<CreatedApiToken>
    {
        // Failures are recorded on the response, and Create reads them through IsSuccess.
        await response.AddValidationAsync(_apiTokenCreateValidator, createApiToken);
    }

    /// <summary>
    /// Revokes an API token owned by a user
    /// </summary>
    /// <param name="tokenId">API token Id</param>
    /// <param name="user">The user requesting the operation</param>
    /// <returns>Service response</returns>
    public async Task<ServiceLayerResponse> Revoke(Guid tokenId, IUserIds user)
    {
        var result = new ServiceLayerResponse();

        try
        {
            // The claim is checked before any lookup, so a caller without it causes no repository
            // reads or deletes.
            if (await _claimsAuthorizer.Authorize(AuthorizationClaim.ApiTokenManage, user))
            {
                var actingUser = await _userRepository.GetById(user.Id);
                var isSysAdmin = actingUser.IsSysAdmin;
                // Looks up the token by exact Id to learn its owner and its name for the message.
                var existingTokens = await _apiTokenRepository.Get(new ApiTokenFilter { Id = new GuidFilter { Type = Models.Filters.FieldFilters.GuidMatchType.Equals, Values = [tokenId] } });
                var existingToken = existingTokens.FirstOrDefault();
                // The ownership check applies only when a token was found; when nothing matches, a
                // non sys admin continues to the delete.
                if (isSysAdmin == false && existingToken is not null && existingToken.UserNumber != actingUser.UserNumber)
                {
                    return result.AddInfo<Unauthorized>("You do not have permission to revoke API tokens for other users");
                }

                //revocation only applies to tokens that are valid, which require that the user still exist and be active
                //so well delete the token here and report success regardless of whether a record check returned zero rows or not
                await _apiTokenRepository.DeleteToken(tokenId);
                // When no token matched, the name interpolates as empty, giving "API Token ''
                // revoked successfully".
                return result.AddInfo<Success>($"API Token '{existingToken?.Name}' revoked successfully");
            }
            else
            {
                return result.AddInfo<Unauthorized>("You do not have permission to revoke API tokens");
            }
        }
        catch (Exception ex)
        {
            LogAdapter.Error(_logger, ex.Message, ex);
            return new ServiceLayerResponse().AddInfo<Failure>("Something went wrong.");
        }
    }
}
