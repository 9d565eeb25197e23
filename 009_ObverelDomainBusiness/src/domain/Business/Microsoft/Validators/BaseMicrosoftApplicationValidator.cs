/*
 * Shared validation rules for any BaseMicrosoftApplication model: tenant and client ids are
 * required and capped at 250 characters, and a name is required.
 */
using FluentValidation;
using Obverel.Domain.Models.Microsoft;

namespace Obverel.Domain.Business.Microsoft.Validators;

public abstract class BaseMicrosoftApplicationValidator<T> : AbstractValidator<T> where T : BaseMicrosoftApplication
{
    protected BaseMicrosoftApplicationValidator()
    {
        RuleFor(o => o.TenantId)
            .NotEmpty()
            .MaximumLength(250);
        RuleFor(o => o.ClientId)
            .NotEmpty()
            .MaximumLength(250);
        RuleFor(o => o.Name)
            .NotEmpty();
        // Both bounds are accepted, so 1 and 4 pass while 0 or 5 fail.
        RuleFor(o => o.AzureInstanceType)
            .InclusiveBetween(1, 4);
    }
}
