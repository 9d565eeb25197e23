/*
 * A maximum-length check whose failure message names the member and class given to the attribute
 * instead of using the framework's default text. Before each check, the attribute hands the
 * validation context's item bag to its context container, which it later asks for the class name
 * used in that message.
 */
using System;
using System.ComponentModel.DataAnnotations;

using Obverel.Resources.Globalization;

namespace Obverel.API.Data.Models.Infrastructure.Attributes {
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
    public class CustomMaxLengthAttribute : MaxLengthAttribute {
        private readonly CustomValidationContextContainer _customValidationContextContainer;

        public CustomMaxLengthAttribute(int length, string memberNameForValidation, string containerNameForValidation) : base(length) {
            // One container per attribute instance, holding the names given to the constructor.
            _customValidationContextContainer = new CustomValidationContextContainer(memberNameForValidation, containerNameForValidation);
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext) {
            // This must come before the base check, because on failure the base calls
            // FormatErrorMessage, which reads the container.
            _customValidationContextContainer.SetValidationContextPropertyBag(validationContext.Items);

            return base.IsValid(value, validationContext);
        }

        public override string FormatErrorMessage(string name) {
            // The framework's name argument is ignored; the message comes from the API resource
            // string, filled with the member name and the class name.
            return ApplicationResourceManager.GetFormattedResourceString(ApplicationResourceManager.ResourceString.EntityPropertyLengthIsInvalid, ApplicationResourceManager.ApplicationResourceDeployment.Api, _customValidationContextContainer.MemberNameForValidation, _customValidationContextContainer.DetermineMostSpecificClassNameForValidationOperation());
        }
    }
}
