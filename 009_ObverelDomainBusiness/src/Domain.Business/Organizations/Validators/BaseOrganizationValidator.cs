/*
 * Defines the shared FluentValidation rules for organization records, with each rule registered
 * once in the constructor. Text fields get length limits that are checked against an encoded form
 * of the value, using one of two legacy encodings per field. The reply-to address and name are
 * checked as a pair. Each user-defined field value is passed to a validator that derived classes
 * supply.
 */
using FluentValidation;
using Obverel.Domain.Business.FluentValidationUtilities.CustomValidators;
using Obverel.Domain.Business.UserDefinedFields.Validators;
using Obverel.Domain.Encoding;
using Obverel.Domain.Models.Organization;

namespace Obverel.Domain.Business.Organizations.Validators;

public abstract class BaseOrganizationValidator<TOrg> : AbstractValidator<TOrg> where TOrg : BaseOrganization
{
    protected BaseOrganizationValidator
        (
        IValidator<Models.UserDefinedFields.UserDefinedFieldValue> udfValidator
        )
    {
        // Name is the only field with NotEmpty. Every other limit applies to the value after the
        // given legacy encoding, not to the raw string length.
        RuleFor(o => o.Name)
            .NotEmpty()
            .MaximumLengthWhenEncoded(100, LegacyEncoding.StringAsHtml);

        RuleFor(o => o.SiteTitle)
            .MaximumLengthWhenEncoded(500, LegacyEncoding.StringAsHtml);

        RuleFor(o => o.ContactPerson)
            .MaximumLengthWhenEncoded(50, LegacyEncoding.StringAsDoubledApostropheHtml);

        RuleFor(o => o.Email)
            .MaximumLengthWhenEncoded(100, LegacyEncoding.StringAsDoubledApostropheHtml);

        RuleFor(o => o.Phone)
            .MaximumLengthWhenEncoded(50, LegacyEncoding.StringAsDoubledApostropheHtml);

        RuleFor(o => o.Address1)
            .MaximumLengthWhenEncoded(50, LegacyEncoding.StringAsDoubledApostropheHtml);

        RuleFor(o => o.Address2)
            .MaximumLengthWhenEncoded(50, LegacyEncoding.StringAsDoubledApostropheHtml);

        RuleFor(o => o.City)
            .MaximumLengthWhenEncoded(50, LegacyEncoding.StringAsDoubledApostropheHtml);

        RuleFor(o => o.State)
            .MaximumLengthWhenEncoded(20, LegacyEncoding.StringAsDoubledApostropheHtml);

        RuleFor(o => o.Zip)
            .MaximumLengthWhenEncoded(20, LegacyEncoding.StringAsDoubledApostropheHtml);

        RuleFor(o => o.WebAddress)
            .MaximumLengthWhenEncoded(1000, LegacyEncoding.StringAsDoubledApostropheHtml);

        // A null or whitespace EmailDomain skips both rules, so a blank domain passes. Any other
        // value must fit 50 encoded characters and begin with "@".
        RuleFor(o => o.EmailDomain)
            .MaximumLengthWhenEncoded(50, LegacyEncoding.StringAsDoubledApostropheHtml)
            .Unless(o => string.IsNullOrWhiteSpace(o.EmailDomain));

        RuleFor(o => o.EmailDomain)
            .StartsWith("@")
            .Unless(o => string.IsNullOrWhiteSpace(o.EmailDomain));

        RuleFor(o => o.ReplyToEmailAddress)
            .IsRequiredWith(o => o.ReplyToEmailName);

        // Format and length checks on the address run only when ReplyToEmailName is non-blank.
        RuleFor(o => o.ReplyToEmailAddress)
            .EmailAddress(FluentValidation.Validators.EmailValidationMode.AspNetCoreCompatible)
            .MaximumLengthWhenEncoded(50, LegacyEncoding.StringAsDoubledApostropheHtml)
            .Unless(o => string.IsNullOrWhiteSpace(o.ReplyToEmailName));

        RuleFor(o => o.ReplyToEmailName)
            .IsRequiredWith(o => o.ReplyToEmailAddress);

        // Mirrors the address rule: the name's length is checked only when ReplyToEmailAddress is
        // non-blank.
        RuleFor(o => o.ReplyToEmailName)
            .MaximumLengthWhenEncoded(50, LegacyEncoding.StringAsDoubledApostropheHtml)
            .Unless(o => string.IsNullOrWhiteSpace(o.ReplyToEmailAddress));

        RuleFor(o => o.Note)
            .MaximumLengthWhenEncoded(1000, LegacyEncoding.StringAsDoubledApostropheHtml);

        // Each element of Udf is validated in turn by the injected validator.
        RuleForEach(o => o.Udf)
            .SetValidator(udfValidator);
    }
}
