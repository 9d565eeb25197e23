/*
 * Declares the FluentValidation rules shared by validators of any BaseUser-derived model: required
 * names, per-field length limits measured after encoding, agent requirements tied to
 * system-administrator status and a feature condition, range and enum checks, and checks on
 * user-defined fields. Every rule is registered in the constructor, so derived validators inherit
 * them and can add their own. The user repository supplies UDF definitions and the parameter
 * interactor feeds the feature condition.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FluentValidation;
using Obverel.Domain.Business.FluentValidationUtilities.CustomValidators;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Encoding;
using Obverel.Domain.Models;
using Obverel.Domain.Models.User;
using Obverel.Domain.Models.UserDefinedFields;

namespace Obverel.Domain.Business.Users.Validators;

public abstract class BaseUserValidator<T> : AbstractValidator<T> where T : BaseUser
{
    protected BaseUserValidator(
        IOrganizationRepository organizationRepository,
        IApplicationParameterInteractor applicationParameterInteractor,
        IUserRepository userRepository)
    {
        // Lengths are checked on the encoded text, so a value with characters the encoder expands
        // can fail even when its raw length is 50 or less.
        RuleFor(u => u.FirstName)
            .NotEmpty()
            .MaximumLengthWhenEncoded(50, LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets);

        RuleFor(u => u.LastName)
            .NotEmpty()
           .MaximumLengthWhenEncoded(50, LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets);

        RuleFor(u => u.DisplayName)
            .NotEmpty()
            .MaximumLengthWhenEncoded(50, LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets);

        // Contact and address fields use a different encoder variant from the name fields, and
        // none of them is required, unlike the names.
        RuleFor(u => u.PhoneNumber)
            .MaximumLengthWhenEncoded(50, LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe);

        RuleFor(u => u.Email)
            .MaximumLengthWhenEncoded(100, LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe);

        RuleFor(u => u.Sms)
            .MaximumLengthWhenEncoded(100, LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe);

        RuleFor(u => u.AddressOne)
            .MaximumLengthWhenEncoded(50, LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe);

        RuleFor(u => u.AddressTwo)
            .MaximumLengthWhenEncoded(50, LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe);

        RuleFor(u => u.City)
            .MaximumLengthWhenEncoded(50, LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe);

        RuleFor(u => u.State)
            .MaximumLengthWhenEncoded(50, LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe);

        RuleFor(u => u.Zip)
            .MaximumLengthWhenEncoded(20, LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe);

        RuleFor(u => u.Country)
            .MaximumLengthWhenEncoded(20, LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe);

        // The two IsAgent rules are separate chains, so a non-agent system administrator under a
        // matching feature state gets both messages.
        RuleFor(u => u.IsAgent)
            .Must(s => s)
            .When(u => u.IsSysAdmin)
            .WithMessage("User must be an Agent to be given System Administrator privileges.");

        RuleFor(u => u.IsAgent)
            .Must(s => s)
            .WhenFeatureStateMeetsCondition(applicationParameterInteractor, feature => feature.IsProductivityMode)
            .WithMessage("User must be Agent when using a Productivity License.");

        // Only 1 to 87 pass: 0 and 88 both fail the strict bounds.
        RuleFor(u => u.TimeZone)
            .Must(u => u > 0 && u < 88)
            .WithMessage("{PropertyName} was not a valid Timezone option.");

        // Enum.IsDefined rejects any numeric value that has no named member, even when it fits the
        // enum's underlying type.
        RuleFor(u => u.HomePage)
            .Must(u => Enum.IsDefined(typeof(HomePage), u))
            .WithMessage("{PropertyName} was not a valid Home Page option.");

        RuleFor(u => u.RedirectAfterIssueSubmit)
           .Must(u => Enum.IsDefined(typeof(RedirectAfterIssueSubmit), u))
           .WithMessage("{PropertyName} was not a valid Redirect option.");

        // Lazy defers the repository call until Value is first read, and later reads reuse the
        // same task, so one validator instance loads definitions at most once.
        RuleFor(u => u.Udf)
            .MustBeValidUdfValues(new Lazy<Task<IEnumerable<UdfDefinition>>>(userRepository.GetUdfDefinitions));

        RuleFor(u => u.Udf)
            .MaximumLengthForTextFieldsWhenEncoded(50, LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe);
    }
}
