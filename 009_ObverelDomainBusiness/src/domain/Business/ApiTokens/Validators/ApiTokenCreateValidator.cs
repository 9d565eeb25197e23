/*
 * Checks a token creation request: Name is required and at most 50 characters long,
 * ExpirationDate, if given, must not fall before today, and UserNumber and ModifiedBy must name
 * existing active users.
 */
using FluentValidation;
using Obverel.Domain.Business.FluentValidationUtilities.CustomValidators;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models.Api;

namespace Obverel.Domain.Business.ApiTokens.Validators;

public class ApiTokenCreateValidator: AbstractValidator<ApiTokenCreate>
{
    public ApiTokenCreateValidator(IUserRepository userRepository, IApplicationParameterInteractor applicationParameterInteractor)
    {
        // UserNumber 0 is skipped because Create later replaces it with the requesting user.
        RuleFor(t => t.UserNumber)
            .DoesExistInActiveState(userRepository, "User")
            .When(x => x.UserNumber != 0);

        RuleFor(t => t.Name)
            .NotEmpty()
            .MaximumLength(50);

        // Only the date part is compared, so an expiry later today passes.
        RuleFor(t => t.ExpirationDate)
            .Must(x => x!.Value.Date >= DateTime.Today)
            .When(x => x.ExpirationDate.HasValue)
            .WithMessage("{PropertyName} must not be in the past.");

        //modified by
        RuleFor(t => t.ModifiedBy)
            .DoesExistInActiveState(userRepository, "User");
    }
}
