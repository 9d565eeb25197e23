using System.Diagnostics.CodeAnalysis;
using FluentValidation;
using Obverel.Domain.Models.OAuth;

namespace Obverel.Domain.Business.OAuth.Validators;

/// <summary>
///     Handles Validation for the Base OAuth Provider.  Does not handle the client secret.
/// </summary>
[ExcludeFromCodeCoverage]
public abstract class BaseOAuthProviderValidator<T> : AbstractValidator<T>
    where T : BaseOAuthProvider
{
    protected BaseOAuthProviderValidator()
    {
        RuleFor(o => o.ClientId).NotEmpty().MaximumLength(256);
        RuleFor(o => o.Name).NotEmpty();
        RuleFor(o => o.AuthenticationProviderTypeId).IsInEnum();
    }
}
