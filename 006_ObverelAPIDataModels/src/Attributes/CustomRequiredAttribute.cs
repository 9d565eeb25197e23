/*
 * Extends the standard required check so that, unless ShouldAllowOnlyWhitespace is set, a string
 * also needs at least one non-whitespace character, and builds a localized error message. The
 * context-aware IsValid first stores the validation context's item bag in the shared container and
 * then hands off to the base class. The base class calls the single-argument IsValid and, on
 * failure, FormatErrorMessage. That message reads the member and class names from the same
 * container, so the bag must be set before the message is formatted.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;

using Obverel.Resources.Globalization;

namespace Obverel.API.Data.Models.Infrastructure.Attributes {
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
    public class CustomRequiredAttribute : RequiredAttribute {
        private readonly CustomValidationContextContainer _customValidationContextContainer;

        public bool ShouldAllowOnlyWhitespace {
            get; set;
        }

        public CustomRequiredAttribute(string memberNameForValidation, string containerNameForValidation) {
            _customValidationContextContainer = new CustomValidationContextContainer(memberNameForValidation, containerNameForValidation);
        }

        private static bool DoesStringContainNonWhitespaceCharacters(string textToCheck) {
            return !string.IsNullOrEmpty(textToCheck) && !textToCheck.All(Char.IsWhiteSpace);
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext) {
            // Must run before base.IsValid, because a failed check formats its message from this
            // container.
            _customValidationContextContainer.SetValidationContextPropertyBag(validationContext.Items);

            return base.IsValid(value, validationContext);
        }

        public override bool IsValid(object value) {
            var valueAsText = value as string;
            bool fundamentalRequiredValidation = base.IsValid(value);

            // With the flag false, " " or "" must pass the base check and the non-whitespace test.
            // Non-string values depend only on the base result.
            return fundamentalRequiredValidation && (ShouldAllowOnlyWhitespace || valueAsText == null || DoesStringContainNonWhitespaceCharacters(valueAsText));
        }

        /// <summary>
        /// The argument is not used. The member name comes from the container, and the flag picks
        /// which of two resource strings is filled.
        /// </summary>
        public override string FormatErrorMessage(string valueThatIsRequired) {
            return ApplicationResourceManager.GetFormattedResourceString(!ShouldAllowOnlyWhitespace ? ApplicationResourceManager.ResourceString.FieldIsRequired : ApplicationResourceManager.ResourceString.FieldIsRequiredAndFieldCannotContainOnlyEmptySpace, ApplicationResourceManager.ApplicationResourceDeployment.Api, _customValidationContextContainer.MemberNameForValidation, _customValidationContextContainer.DetermineMostSpecificClassNameForValidationOperation());
        }
    }
}
