/*
 * Wraps a password complexity validator with tracing, running each call through the inherited
 * TraceWithResultAsync helper under the PasswordPolicy event id and the wrapped validator's
 * runtime type name. Only the user number or user id is given to TraceArguments, and the raw and
 * retyped passwords go only to the wrapped validator.
 */
using Obverel.Domain.Business.Authentication.Passwords.Interfaces;
using Obverel.Domain.Business.Authentication.Passwords.Models;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Interactors;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Authentication.Passwords.LoggingWrappers
{
    public class TracingPasswordComplexityValidator : TracingHelpers, IPasswordComplexityValidator
    {
        private readonly IPasswordComplexityValidator _passwordComplexityValidator;

        public TracingPasswordComplexityValidator(ITracingInteractor tracingInteractor
            , IPasswordComplexityValidator passwordComplexityValidator)
            : base(tracingInteractor, Globals.TraceEventID.PasswordPolicy, passwordComplexityValidator.GetType().Name)
        {
            _passwordComplexityValidator = passwordComplexityValidator;
        }

        public Task<IEnumerable<PasswordValidationResult>> ValidatePassword(int userNbr,
            string rawPassword, string retypedPassword)
        {
            TraceArguments(userNbr);
            // Both ValidatePassword overloads pass the same nameof value, so they share one traced
            // method name.
            return TraceWithResultAsync(
                () => _passwordComplexityValidator.ValidatePassword(userNbr, rawPassword, retypedPassword),
                nameof(ValidatePassword));
        }

        public Task<IEnumerable<PasswordValidationResult>> ValidatePassword(string userId,
            string rawPassword, string retypedPassword)
        {
            TraceArguments(userId);
            return TraceWithResultAsync(
                () => _passwordComplexityValidator.ValidatePassword(userId, rawPassword, retypedPassword),
                nameof(ValidatePassword));
        }

        public Task<PasswordComplexityRequirements> GetComplexityRequirements()
        {
            // There are no arguments here, so TraceArguments is not called.
            return TraceWithResultAsync(
                () => _passwordComplexityValidator.GetComplexityRequirements(),
                nameof(GetComplexityRequirements));
        }

        public Task<IEnumerable<PasswordValidationResult>> ValidatePasswordExceptHistory(string rawPassword, string retypedPassword)
        {
            // The password strings are forwarded to the wrapped validator, and nothing is given to
            // TraceArguments.
            return TraceWithResultAsync(
                () => _passwordComplexityValidator.ValidatePasswordExceptHistory(rawPassword, retypedPassword),
                nameof(ValidatePasswordExceptHistory));
        }

    }
}
