/*
 * Checks an authentication provider root filter, which ties together the provider filter and its
 * sort options. It only passes the injected filter validator to its base class and adds no rules
 * of its own.
 */
using System.Diagnostics.CodeAnalysis;
using FluentValidation;
using Obverel.Domain.Models.OAuth;

namespace Obverel.Domain.Business.OAuth.Validators;

[ExcludeFromCodeCoverage]
public class
    AuthenticationProviderRootFilterValidator : AdvancedRootFilterValidator<AuthenticationProviderRootFilter,
    AuthenticationProviderFilter, AuthenticationProviderSortOptions>
{
    public AuthenticationProviderRootFilterValidator(
        IValidator<AuthenticationProviderFilter> advancedFilterValidator
    )
        : base(advancedFilterValidator)
    {
    }
}
