/*
 * Adds a required client secret to the inherited OAuth provider rules when creating a provider.
 */
using FluentValidation;
using Obverel.Domain.Models.OAuth;

namespace Obverel.Domain.Business.OAuth.Validators;

public class CreateOAuthProviderValidator : BaseOAuthProviderValidator<CreateOAuthProvider>
{
    public CreateOAuthProviderValidator()
    {
        RuleFor(o => o.ClientSecret)
            .NotEmpty();
    }
}
