/*
 * Validates an update request for an authentication provider with FluentValidation. Shared rules
 * check the domain, the button name and colours, and the provider type. ProviderType then selects
 * one of three conditional blocks: some blocks make provider-specific fields required, and others
 * require those fields to be blank. The domain checks and the Microsoft application check query
 * the repositories passed to the constructor, so each validation run reads current stored data.
 */
using FluentValidation;
using Obverel.Domain.Business.FluentValidationUtilities.CustomValidators;
using Obverel.Domain.DataAccess.Repository.Authentication.Interfaces;
using Obverel.Domain.DataAccess.Repository.IdentityManagement.Interfaces;
using Obverel.Domain.DataAccess.Repository.Microsoft.Interfaces;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.IdentityManagement.Ldap;
using Obverel.Domain.Models.OAuth;
using System.Text.RegularExpressions;

namespace Obverel.Domain.Business.OAuth.Validators
{
    public class UpdateAuthenticationProviderValidator : AbstractValidator<UpdateAuthenticationProviderRequest>
    {
        private readonly Regex _regexToMatchValidUrl = new(@"^(?:(?:http(?:s)?):\/\/)(?:(?:[a-z0-9\u00a1-\uffff](?:-)*)*(?:[a-z0-9\u00a1-\uffff])+)(?:\.(?:[a-z0-9\u00a1-\uffff](?:-)*)*(?:[a-z0-9\u00a1-\uffff])+)*(?:\.(?:[a-z]){2,})(?::(?:\d){2,5})?(?:\/(?:[^?])*)?$",
                                                                  RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant | RegexOptions.NonBacktracking);

        public UpdateAuthenticationProviderValidator(
            ILdapSettingsRepository ldapSettingsRepository,
            IMicrosoftApplicationRepository microsoftApplicationRepository,
            IAuthenticationProvidersRepository authenticationProvidersRepository)
        {
            RuleFor(p => p.Domain).NotEmpty().MaximumLength(50);
            RuleFor(p => p.ButtonName).NotEmpty().MaximumLength(50);
            // Seven characters is the upper bound for each colour, so '#1A2B3C' passes and
            // '#1A2B3C4' fails.
            RuleFor(p => p.ButtonBackgroundColor).NotEmpty().MaximumLength(7);
            RuleFor(p => p.ButtonTextColor).NotEmpty().MaximumLength(7);
            RuleFor(p => p.ButtonBorderColor).NotEmpty().MaximumLength(7);
            RuleFor(p => p.ButtonHoverBackgroundColor).NotEmpty().MaximumLength(7);
            RuleFor(p => p.IsActive).NotNull();
            RuleFor(p => p.ProviderType).IsInEnum();
            // The lambda ignores its domain argument, and DomainIsUnique reads both Domain and Id
            // from the whole request.
            RuleFor(p => p.Domain).IsUnique(async (request, domain) => await DomainIsUnique(request, authenticationProvidersRepository));

            // For Google, name, client id and provider URL are required, while the token URL,
            // discovery URL and scopes must be left blank.
            When(p => p.ProviderType == Models.AuthenticationProvider.ProviderType.Google, () =>
            {
                RuleFor(p => p.Name).NotEmpty().MaximumLength(50);
                RuleFor(p => p.ClientId).NotEmpty().MaximumLength(250);
                RuleFor(p => p.ProviderUrl).NotEmpty().MaximumLength(1000).Matches(_regexToMatchValidUrl);
                RuleFor(p => p.TokenUrl).Empty();
                RuleFor(p => p.DiscoveryUrl).Empty();
                RuleFor(p => p.Scopes).Empty();

                // This LDAP clash check runs only when the request marks the provider active, so
                // an inactive Google provider may share a domain with an active LDAP settings
                // record.
                RuleFor(p => p.Domain)
                    .IsUnique(async (domain) => !(await ldapSettingsRepository.Search(new LdapSettingsFilter
                    {
                        Domain = StringFilter.MatchAny(domain),
                        IsActive = true,
                    })).Items.Any())
                    .When(p => p.IsActive);
            });

            // For Microsoft, the request carries only an ApplicationId, which must refer to a
            // record known to microsoftApplicationRepository. Every name, client and URL field
            // must be blank.
            When(p => p.ProviderType == Models.AuthenticationProvider.ProviderType.Microsoft, () =>
            {
                RuleFor(p => p.ApplicationId)
                    .NotNull()
                    .DoesExist(microsoftApplicationRepository);

                RuleFor(p => p.Name).Empty();
                RuleFor(p => p.ClientId).Empty();
                RuleFor(p => p.ProviderUrl).Empty();
                RuleFor(p => p.TokenUrl).Empty();
                RuleFor(p => p.DiscoveryUrl).Empty();
                RuleFor(p => p.Scopes).Empty();
            });

            // For Custom, all three URLs, name, client id and scopes are required. A provider type
            // outside these three blocks is checked by the shared rules only.
            When(p => p.ProviderType == Models.AuthenticationProvider.ProviderType.Custom, () =>
            {
                RuleFor(p => p.Name).NotEmpty().MaximumLength(50);
                RuleFor(p => p.ClientId).NotEmpty().MaximumLength(250);
                RuleFor(p => p.ProviderUrl).NotEmpty().MaximumLength(1000).Matches(_regexToMatchValidUrl);
                RuleFor(p => p.TokenUrl).NotEmpty().MaximumLength(1000).Matches(_regexToMatchValidUrl);
                RuleFor(p => p.DiscoveryUrl).NotEmpty().MaximumLength(1000).Matches(_regexToMatchValidUrl);
                RuleFor(p => p.Scopes).NotEmpty().MaximumLength(1000);
            });
        }

        /// <summary>
        /// Counts other providers using the same domain by ANDing two nested filters: one with
        /// NegateAll on the Id match, which selects providers other than request.Id, and one
        /// matching request.Domain. Excluding the request's own Id lets a provider keep its current
        /// domain on update. PageSize is 1 because only TotalItems is read. For example, if another
        /// provider already uses the domain, TotalItems is 1 and the rule fails.
        /// </summary>
        private static async Task<bool> DomainIsUnique(UpdateAuthenticationProviderRequest request, IAuthenticationProvidersRepository authenticationProvidersRepository)
        {
            var searchResponse = await authenticationProvidersRepository.Search(new AuthenticationProviderRootFilter
            {
                PageSize = 1,
                Filter = new AuthenticationProviderFilter
                {
                    QueryOperator = Models.Filters.LogicalOperator.And,
                    NestedFilters = new List<AuthenticationProviderFilter>
                    {
                        new()
                        {
                            NegateAll = true,
                            Id = new GuidFilter()
                            {
                                Type = GuidMatchType.Any,
                                Values = new List<Guid>()
                                {
                                    request.Id
                                }
                            }
                        },
                        new()
                        {
                            Domain = StringFilter.MatchAny(request.Domain)
                        }
                    }
                }
            });

            return searchResponse.TotalItems == 0;
        }
    }
}
