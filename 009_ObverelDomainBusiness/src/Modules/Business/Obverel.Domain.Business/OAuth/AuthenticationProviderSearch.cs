/*
 * Pages through authentication providers in a chain of small steps. Search wraps everything in a
 * catch, TrySearch checks the view claim, ValidateAndSearch fills in default paging and runs the
 * filter validator, and PerformSearch queries the repository and builds the paged response. Each
 * step returns early with an info message when its check fails, so only an authorized caller with
 * a valid filter reaches the repository. Exceptions at any step are logged and replaced by a
 * generic Error message.
 */
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.OAuth;
using System;
using System.Threading;
using System.Threading.Tasks;
using Obverel.Domain.Business.Licensing.Interfaces;
using Microsoft.Extensions.Logging;
using FluentValidation;
using Obverel.Domain.Business.OAuth.Interfaces;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.DataAccess.Repository.Authentication.Interfaces;
using Obverel.Domain.Models.Authorization;

namespace Obverel.Domain.Business.OAuth;

public class AuthenticationProviderSearchInteractor : IAuthenticationProviderSearchInteractor
{
    private readonly IAuthenticationProvidersRepository _repository;
    private readonly ILogger<AuthenticationProviderSearchInteractor> _logger;
    private readonly IClaimsAuthorizer _claimsAuthorizer;
    private readonly IValidator<AuthenticationProviderRootFilter> _filterValidator;
    private readonly IApplicationParameterInteractor _applicationParameterInteractor;

    public AuthenticationProviderSearchInteractor(
        ILogger<AuthenticationProviderSearchInteractor> logger,
        IAuthenticationProvidersRepository repository,
        IClaimsAuthorizer claimsAuthorizer,
        IValidator<AuthenticationProviderRootFilter> filterValidator,
        IApplicationParameterInteractor applicationParameterInteractor)
    {
        _logger = logger;
        _repository = repository;
        _claimsAuthorizer = claimsAuthorizer;
        _filterValidator = filterValidator;
        _applicationParameterInteractor = applicationParameterInteractor;
    }

    public async Task<PagedServiceLayerResponse<ViewAuthenticationProvider>> Search(
        AuthenticationProviderRootFilter filter, IUserIds initiatingUserId, CancellationToken cancellationToken = default)
    {
        try
        {
            return await TrySearch(filter, initiatingUserId, cancellationToken);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error occurred while searching for authentication providers.");
            return new PagedServiceLayerResponse<ViewAuthenticationProvider>()
                .AddInfo<Error>("An error occurred while processing your request.");
        }
    }

    private async Task<PagedServiceLayerResponse<ViewAuthenticationProvider>> TrySearch(AuthenticationProviderRootFilter filter, IUserIds initiatingUserId, CancellationToken cancellationToken)
    {
        // Unauthorized callers are logged at debug level and get an Unauthorized info message
        // instead of results.
        if (await _claimsAuthorizer.Authorize(AuthorizationClaim.ViewAuthenticationProviders, initiatingUserId))
        {
            return await ValidateAndSearch(filter, initiatingUserId, cancellationToken);
        }

        _logger.LogDebug("User {UserId} attempted to search authentication providers without permission.", initiatingUserId);
        return new PagedServiceLayerResponse<ViewAuthenticationProvider>()
            .AddInfo<Unauthorized>("You do not have permission to perform this action.");
    }

    private async Task<PagedServiceLayerResponse<ViewAuthenticationProvider>> ValidateAndSearch(AuthenticationProviderRootFilter filter, IUserIds initiatingUserId, CancellationToken cancellationToken)
    {
        // Default paging is set from the SearchHardLimit application parameter before validation,
        // so the validator sees the paging values the search will use.
        filter.SetDefaultPagingIfNeeded(_applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsInt32(
            Globals.ApplicationParameter.SearchHardLimit));

        var validate = await new PagedServiceLayerResponse<ViewAuthenticationProvider>().AddValidationAsync(_filterValidator, filter, cancellationToken);


        // Only IsValidationError stops the search. When it is set, the validation response is
        // logged with the user id and returned with its messages.
        if (!validate.IsValidationError)
        {
            return await PerformSearch(filter, cancellationToken);
        }

        _logger.LogDebug("User {UserId} attempted to search authentication providers with invalid filter: {@Errors}",
            initiatingUserId, validate.Information);
        return validate;
    }

    private async Task<PagedServiceLayerResponse<ViewAuthenticationProvider>> PerformSearch(AuthenticationProviderRootFilter filter, CancellationToken cancellationToken)
    {
        // TotalItems from the repository and the filter's paging values go into the paging
        // information, and only the returned page of Items becomes the data.
        var results = await _repository.Search(filter, cancellationToken);
        return new PagedServiceLayerResponse<ViewAuthenticationProvider>()
            .AddPagingInformation(results.TotalItems, filter)
            .SetData(results.Items);
    }
}
