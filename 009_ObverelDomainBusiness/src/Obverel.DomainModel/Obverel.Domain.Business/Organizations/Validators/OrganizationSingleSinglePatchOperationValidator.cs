/*
 * Checks one patch operation against an organization update, with rules chosen by operation kind
 * and by target path. The base class runs the matching override for each operation. Removal
 * rejects a fixed set of paths, while add and replace share one rule set. In that set, each
 * field's string value is limited by its length after a legacy encoding. Each rule is tied by When
 * to a single path.
 */
#nullable enable
using FluentValidation;
using Obverel.Domain.Business.Base.Validators;
using Obverel.Domain.Business.FluentValidationUtilities.CustomValidators;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.Encoding;
using Obverel.Domain.Models.Organization;
using System;
using System.Collections.Generic;

namespace Obverel.Domain.Business.Organizations.Validators
{
    public class OrganizationSingleSinglePatchOperationValidator : SinglePatchValidatorBase<UpdateOrganization>
    {
        protected override void ValidatePropertyReplace()
        {
            // Add and replace are validated the same way, so a field limit changed in
            // ValidateAddOrReplace changes both.
            ValidateAddOrReplace();
        }

        protected override void ValidatePropertyAdd()
        {
            ValidateAddOrReplace();
        }

        protected override void ValidatePropertyRemove()
        {
            // Removing the id, Name or UDF path always fails with the given message.
            RuleForPathIsAlwaysInvalid("/id", "Can not modify iid");
            RuleForPathIsAlwaysInvalid("/Name", "Name is required");
            RuleForPathIsAlwaysInvalid("/UDF", "Invalid Operation");
        }

        private void ValidateAddOrReplace()
        {
            RuleForPathIsAlwaysInvalid("/id", "Can not modify iid");

            // Name is the only field here that must be non-empty. Its limit of 100 counts the
            // HTML-encoded form, so characters the encoding expands count as more than one.
            RuleFor(p => p.StringValue).NotEmpty().MaximumLengthWhenEncoded(100, LegacyEncoding.StringAsHtml).When("/Name", "Value");
            RuleFor(p => p.StringValue).MaximumLengthWhenEncoded(500, LegacyEncoding.StringAsHtml).When("/SiteTitle", "Value");
            RuleFor(p => p.StringValue).MaximumLengthWhenEncoded(50, LegacyEncoding.StringAsDoubledApostropheHtml).When("/ContactPerson", "Value");
            // The Unless targets only the EmailAddress check. An empty email passes the format
            // check, but the encoded length limit still applies to it.
            RuleFor(p => p.StringValue).MaximumLengthWhenEncoded(100, LegacyEncoding.StringAsDoubledApostropheHtml).EmailAddress(FluentValidation.Validators.EmailValidationMode.AspNetCoreCompatible).Unless(r => r.StringValue.IsNullOrEmpty()==true, ApplyConditionTo.CurrentValidator).When("/Email", "Value");
            RuleFor(p => p.StringValue).MaximumLengthWhenEncoded(50, LegacyEncoding.StringAsDoubledApostropheHtml).When("/Phone", "Value");
            RuleFor(p => p.StringValue).MaximumLengthWhenEncoded(50, LegacyEncoding.StringAsDoubledApostropheHtml).When("/Address1", "Value");
            RuleFor(p => p.StringValue).MaximumLengthWhenEncoded(50, LegacyEncoding.StringAsDoubledApostropheHtml).When("/Address2", "Value");
            RuleFor(p => p.StringValue).MaximumLengthWhenEncoded(50, LegacyEncoding.StringAsDoubledApostropheHtml).When("/City", "Value");
            RuleFor(p => p.StringValue).MaximumLengthWhenEncoded(20, LegacyEncoding.StringAsDoubledApostropheHtml).When("/State", "Value");
            RuleFor(p => p.StringValue).MaximumLengthWhenEncoded(500, LegacyEncoding.StringAsHtml).When("/Zip", "Value");
            RuleFor(p => p.StringValue).MaximumLengthWhenEncoded(500, LegacyEncoding.StringAsHtml).When("/WebAddress", "Value");
            RuleFor(p => p.StringValue).MaximumLengthWhenEncoded(1000, LegacyEncoding.StringAsDoubledApostropheHtml).When("/Note", "Value");
            // Unless here applies to every check in this chain, so a blank or whitespace value
            // skips both checks. Any other value must start with "@", so a domain given without
            // the "@" fails.
            RuleFor(p => p.StringValue)
                .MaximumLengthWhenEncoded(50, LegacyEncoding.StringAsDoubledApostropheHtml)
                .StartsWith("@")
                .Unless(o => string.IsNullOrWhiteSpace(o.StringValue))
                .When("/EmailDomain", "Value");
        }

        /// <summary>
        /// Both lists are empty, so this validator adds no valid or invalid paths beyond those of
        /// the base class.
        /// </summary>
        protected override IList<string> AdditionalValidPaths { get; } = new List<string>();
        protected override IList<string> AdditionalInValidPaths { get; } = new List<string>();
    }
}
