/*
 * Extension methods tie FluentValidation rules to the application's feature state, which is
 * fetched from IApplicationParameterInteractor every time a rule or condition is evaluated. One
 * variant makes the state a requirement that fails the rule. Another makes it a condition that
 * skips the preceding validators. The combined method chains the requirement ahead of an existence
 * check.
 */
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Licensing;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.DataAccess.Repository.Common.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;

namespace Obverel.Domain.Business.FluentValidationUtilities.CustomValidators
{
    public static class ValidatorsForFeatureState
    {
        /// <summary>
        /// The property value is ignored: the rule fails whenever the predicate rejects the current
        /// state. The message text completes the sentence, so "licensing is enabled" gives "... can
        /// not be set unless licensing is enabled."
        /// </summary>
        public static IRuleBuilderOptions<T, TProp> FeatureStateMustMeetCondition<T, TProp>(this IRuleBuilder<T, TProp> ruleBuilder, IApplicationParameterInteractor applicationParameterInteractor, System.Func<ApplicationFeatureState, bool> predicate, string message)
        {
            return ruleBuilder.MustAsync(async (T rootObject, TProp property, ValidationContext<T> context, System.Threading.CancellationToken cancellationToken) =>
            {
                context.MessageFormatter.AppendArgument("DependsOnProperty", message);
                var applicationFeatureState = await applicationParameterInteractor.GetApplicationFeatureState();
                return predicate(applicationFeatureState);
            }).WithMessage("{PropertyName} can not be set unless {DependsOnProperty}.");
        }

        public static IRuleBuilderOptions<T, TProp> WhenFeatureStateMeetsCondition<T, TProp>(this IRuleBuilderOptions<T, TProp> ruleBuilder, IApplicationParameterInteractor applicationParameterInteractor, System.Func<ApplicationFeatureState, bool> predicate)
        {
            // Unlike FeatureStateMustMeetCondition, a false predicate here skips the earlier
            // validators in the chain instead of failing them. The root object is not used.
            return ruleBuilder.WhenAsync(async (thing, cancelationToken) => {
                var applicationFeatureState = await applicationParameterInteractor.GetApplicationFeatureState();
                return predicate(applicationFeatureState);
            });
        }

        /// <summary>The property may only be set while the feature state meets the condition, and then must correspond to an existing entity.</summary>
        public static IRuleBuilderOptions<T, TProp> MustExistOnlyWhenFeatureStateMeetsCondition<T, TProp>(this IRuleBuilderInitial<T, TProp> ruleBuilder, IApplicationParameterInteractor applicationParameterInteractor, System.Func<ApplicationFeatureState, bool> predicate, string message, IActivatable entityRepository, System.Func<TProp, System.Threading.Tasks.Task<bool>> existCheck)
        {
            // With the Stop cascade, if the feature state rejects the property, the existence
            // delegate is never called and only one error is reported.
            return ruleBuilder.Cascade(CascadeMode.Stop)
                .FeatureStateMustMeetCondition(applicationParameterInteractor, predicate, message)
                .DoesExistWithCustomMessage(existCheck, "{PropertyName} ({PropertyValue}) does not correspond to an existing active entity.");
        }


    }
}
