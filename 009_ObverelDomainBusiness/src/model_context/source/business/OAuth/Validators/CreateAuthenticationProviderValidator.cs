/*
 * Checks a request to create an authentication provider. Display fields get length limits and most
 * must be filled for every request, and the domain must not already belong to another provider.
 * ProviderType then selects one rule block, which decides which connection fields are required and
 * which must be left empty. Each injected repository serves one lookup: provider domains, active
 * LDAP settings, and the Microsoft application referenced by Windows AD providers.
 */
using System.Text.RegularExpressions;
using FluentValidation;
using Obverel.Domain.DataAccess.Repository.Authentication.Interfaces;
using Obverel.Domain.DataAccess.Repository.IdentityManagement.Interfaces;
using Obverel.Domain.DataAccess.Repository.Microsoft.Interfaces;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.IdentityManagement.Ldap;
using Obverel.Domain.Models.OAuth;
using Obverel.Domain.Business.FluentValidationUtilities.CustomValidators;

namespace Obverel.Domain.Business.OAuth.Validators;

public class CreateAuthenticationProviderValidator : AbstractValidator<CreateAuthenticationProviderRequest>
{
    /// <summary>
    /// Accepts only http or https addresses whose host is made of dot-separated labels ending in a
    /// letters-only suffix of two or more characters. An optional port of 2 to 5 digits and an
    /// optional path without '?' may follow. A bare host name with no dot fails, and so does any
    /// query string. NonBacktracking keeps matching time linear in the input length.
    /// </summary>
    private readonly Regex _regexToMatchValidUrl = new Regex(@"^(?:(?:http(?:s)?):\/\/)(?:(?:[a-z0-9\u00a1-\uffff](?:-)*)*(?:[a-z0-9\u00a1-\uffff])+)(?:\.(?:[a-z0-9\u00a1-\uffff](?:-)*)*(?:[a-z0-9\u00a1-\uffff])+)*(?:\.(?:[a-z]){2,})(?::(?:\d){2,5})?(?:\/(?:[^?])*)?$",
        RegexOptions.Compiled | RegexOptions.CultureInvariant | RegexOptions.IgnoreCase | RegexOptions.NonBacktracking);
    public CreateAuthenticationProviderValidator(
        ILdapSettingsRepository ldapSettingsRepository,
        IMicrosoftApplicationRepository microsoftApplicationRepository,
        IAuthenticationProvidersRepository authenticationProvidersRepository)
    {
        RuleFor(p => p.Domain)
            .NotEmpty()
            .MaximumLength(50);

        RuleFor(p => p.ButtonName)
            .NotEmpty()
            .MaximumLength(50);

        RuleFor(p => p.ButtonBackgroundColor)
            .NotEmpty()
            .MaximumLength(7);

        RuleFor(p => p.ButtonTextColor)
            .NotEmpty()
            .MaximumLength(7);

        RuleFor(p => p.ButtonBorderColor)
            .NotEmpty()
            .MaximumLength(7);

        RuleFor(p => p.ButtonHoverBackgroundColor)
            .NotEmpty()
            .MaximumLength(7);

        RuleFor(p => p.IsActive)
            .NotNull();

        RuleFor(p => p.ProviderType)
            .IsInEnum();

        // Applies to every provider type. The lambda returns true only when a one-item search
        // finds no stored provider for this domain, because a single hit is enough to reject it.
        RuleFor(p => p.Domain).IsUnique(async (domain) =>
        {
            var validationSearch = await authenticationProvidersRepository.Search(
                new AuthenticationProviderRootFilter
                {
                    PageSize = 1,
                    Filter = new AuthenticationProviderFilter
                    {
                        Domain = StringFilter.MatchAny(domain)
                    }
                });
            return !validationSearch.Items.Any();
        });

        // Azure AD needs its own name, client credentials and provider URL. The token, discovery
        // and scope fields, which only Generic requires, must stay empty.
        When(p => p.ProviderType == Domain.Models.AuthenticationProvider.ProviderType.AzureAd, () =>
        {
            RuleFor(p => p.Name)
                .NotEmpty()
                .MaximumLength(50);

            RuleFor(p => p.ClientId)
                .NotEmpty()
                .MaximumLength(250);

            RuleFor(p => p.ProviderUrl)
                .NotEmpty()
                .MaximumLength(1000)
                .Matches(_regexToMatchValidUrl);

            RuleFor(p => p.ClientSecret)
                .NotEmpty()
                .MaximumLength(1000);

            RuleFor(p => p.TokenUrl)
                .Empty();

            RuleFor(p => p.DiscoveryUrl)
                .Empty();

            RuleFor(p => p.Scopes)
                .Empty();

            // For active Azure AD providers, the domain also must not be claimed by any active
            // LDAP settings. An inactive provider skips this lookup entirely.
            RuleFor(p => p.Domain)
                .IsUnique(async (domain) =>
                {
                    var validationSearch = await ldapSettingsRepository.Search(
                        new LdapSettingsFilter
                        {
                            Domain = StringFilter.MatchAny(domain),
                            IsActive = true
                        });
                    return !validationSearch.Items.Any();
                }).When(p => p.IsActive);
        });

        When(p => p.ProviderType == Domain.Models.AuthenticationProvider.ProviderType.WindowsAd, () =>
        {
            // Windows AD refers to an existing Microsoft application instead of carrying
            // credentials, so every OAuth field below must be empty.
            RuleFor(p => p.ApplicationId)
                .NotNull()
                .DoesExist(microsoftApplicationRepository);

            RuleFor(p => p.Name)
                .Empty();

            RuleFor(p => p.ClientSecret)
                .Empty();

            RuleFor(p => p.ClientId)
                .Empty();

            RuleFor(p => p.ProviderUrl)
                .Empty();

            RuleFor(p => p.TokenUrl)
                .Empty();

            RuleFor(p => p.DiscoveryUrl)
                .Empty();

            RuleFor(p => p.Scopes)
                .Empty();
        });

        // Generic providers must supply every endpoint explicitly, and the provider, token and
        // discovery URLs must each pass the same pattern check.
        When(p => p.ProviderType == Domain.Models.AuthenticationProvider.ProviderType.Generic, () =>
        {
            RuleFor(p => p.Name)
                .NotEmpty()
                .MaximumLength(50);

            RuleFor(p => p.ClientId)
                .NotEmpty()
                .MaximumLength(250);

            RuleFor(p => p.ClientSecret)
                .NotEmpty()
                .MaximumLength(1000);

            RuleFor(p => p.ProviderUrl)
                .NotEmpty()
                .MaximumLength(1000)
                .Matches(_regexToMatchValidUrl);

            RuleFor(p => p.TokenUrl)
                .NotEmpty()
                .MaximumLength(1000)
                .Matches(_regexToMatchValidUrl);

            RuleFor(p => p.DiscoveryUrl)
                .NotEmpty()
                .MaximumLength(1000)
                .Matches(_regexToMatchValidUrl);

            RuleFor(p => p.Scopes)
                .NotEmpty()
                .MaximumLength(1000);
        });
    }
}
