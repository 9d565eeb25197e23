/*
 * Extension methods add asynchronous FluentValidation rules that check a property value against a
 * repository or a supplied existence check, and fail with a message naming the missing or clashing
 * entity. Each one builds a MustAsync predicate and attaches a fixed message template; most also
 * fill message placeholders at run time through the validation context's MessageFormatter. The
 * overload is chosen by the repository interface passed in and by whether the property is a
 * nullable struct. The nullable versions fail on null without querying. DoesNotExist inverts the
 * repository's answer, so there a match is the failure.
 */
using System;
using FluentValidation;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using System.Threading;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.FluentValidationUtilities.CustomValidators
{
    public static class ValidatorsForExistingEntity
    {
        /// <summary>
        /// Runs the supplied delegate on each validated value. The rule passes exactly when the
        /// delegate's task yields true, so any null handling for the value is up to the delegate.
        /// </summary>
        public static IRuleBuilderOptions<T, TProp> DoesExist<T, TProp>(this IRuleBuilder<T, TProp> ruleBuilder, Func<TProp, Task<bool>> existCheck, string propertyName = null, string rootObjectName = null)
        {
            return ruleBuilder.MustAsync(async (T rootObject, TProp property, ValidationContext<T> context, CancellationToken cancellationToken) =>
            {
                context.MessageFormatter.AppendArgument("RootObjectName", rootObjectName ?? typeof(T).Name);
                context.MessageFormatter.AppendArgument("PropertyName", propertyName ?? typeof(TProp).Name);
                context.MessageFormatter.AppendArgument("RootObjectName", rootObject); 
                return await existCheck(property);
            }).WithMessage("{PropertyName}: {PropertyValue} does not correspond to an existing {PropertyName}.");
        }

        /// <summary>
        /// This is the same delegate-driven check as DoesExist, but it appends no placeholders. The
        /// custom message can therefore use only placeholders that FluentValidation fills itself,
        /// such as {PropertyName} and {PropertyValue}.
        /// </summary>
        public static IRuleBuilderOptions<T, TProp> DoesExistWithCustomMessage<T, TProp>(this IRuleBuilder<T, TProp> ruleBuilder, Func<TProp, Task<bool>> existCheck, string customMessage)
        {
            return ruleBuilder.MustAsync(async (T rootObject, TProp property, ValidationContext<T> context, CancellationToken cancellationToken) =>
            {
                return await existCheck(property);
            }).WithMessage(customMessage);
        }


        public static IRuleBuilderOptions<T, TProp> DoesExist<T, TProp>(this IRuleBuilder<T, TProp> ruleBuilder, IExistingEntityRepository<TProp> entityRepository, string propertyName = null)
        {
            return ruleBuilder.MustAsync(async (T rootObject, TProp property, ValidationContext<T> context, CancellationToken cancellationToken) =>
            {
                // {RootObjectName} falls back to the root type's name. For example, with a
                // CreateOrder root and a failing value 42, the message ends with "(42) does not
                // correspond to an existing CreateOrder."
                context.MessageFormatter.AppendArgument("RootObjectName", propertyName ?? typeof(T).Name);
                return await entityRepository.DoesExist(property);
            }).WithMessage("{PropertyName} ({PropertyValue}) does not correspond to an existing {RootObjectName}.");
        }

        /// <summary>
        /// This overload is picked when the repository is typed as the active-entity interface. It
        /// still calls DoesExist, not DoesExistInActiveState, so an inactive entity can pass here.
        /// </summary>
        public static IRuleBuilderOptions<T, TProp> DoesExist<T, TProp>(this IRuleBuilder<T, TProp> ruleBuilder, IExistingActiveEntityRepository<TProp> entityRepository, string propertyName = null)
        {
            return ruleBuilder.MustAsync(async (T rootObject, TProp property, ValidationContext<T> context, CancellationToken cancellationToken) =>
            {
                context.MessageFormatter.AppendArgument("RootObjectName", propertyName ?? typeof(T).Name);
                return await entityRepository.DoesExist(property);
            }).WithMessage("{PropertyName} ({PropertyValue}) does not correspond to an existing {RootObjectName}.");
        }


        public static IRuleBuilderOptions<T, TProp?> DoesExist<T, TProp>(this IRuleBuilder<T, TProp?> ruleBuilder, IExistingEntityRepository<TProp> entityRepository, string propertyName = null) where TProp : struct
        {
            return ruleBuilder.MustAsync(async (T rootObject, TProp? property, ValidationContext<T> context, CancellationToken cancellationToken) =>
            {
                context.MessageFormatter.AppendArgument("RootObjectName", propertyName ?? typeof(T).Name);
                // The && short-circuits, so a null value fails the rule without a repository call
                // and is reported as not existing. A rule that must accept null needs a separate
                // condition wrapped around this one.
                return (property.HasValue) && await entityRepository.DoesExist(property.Value); 
            }).WithMessage("{PropertyName} ({PropertyValue}) does not correspond to an existing {RootObjectName}.");
        }

        public static IRuleBuilderOptions<T, TProp?> DoesExist<T, TProp>(this IRuleBuilder<T, TProp?> ruleBuilder, IExistingActiveEntityRepository<TProp> entityRepository, string propertyName = null) where TProp : struct
        {
            return ruleBuilder.MustAsync(async (T rootObject, TProp? property, ValidationContext<T> context, CancellationToken cancellationToken) =>
            {
                context.MessageFormatter.AppendArgument("RootObjectName", propertyName ?? typeof(T).Name);
                return (property.HasValue) && await entityRepository.DoesExist(property.Value);
            }).WithMessage("{PropertyName} ({PropertyValue}) does not correspond to an existing {RootObjectName}.");
        }

        public static IRuleBuilderOptions<T, TProp?> DoesExistInActiveState<T, TProp>(this IRuleBuilder<T, TProp?> ruleBuilder, IExistingActiveEntityRepository<TProp> entityRepository, string entity) where TProp : struct
        {
            // The lambda is not async: it returns the repository's task directly, or a completed
            // false task when the value is null.
            return ruleBuilder.MustAsync((T rootObject, TProp? property, ValidationContext<T> context, CancellationToken cancellationToken) =>
            {
                // A null value returns here, before the entity name is appended and before the
                // repository is reached.
                if (!property.HasValue)
                {
                    return Task.FromResult(false);
                }
                context.MessageFormatter.AppendArgument("RootObjectName", entity);
                return entityRepository.DoesExistInActiveState(property.Value);
            }).WithMessage("{PropertyName} ({PropertyValue}) does not correspond to an active {RootObjectName}.");
        }

        /// <summary>
        /// In the non-nullable form, every value, including a reference-type null, goes straight to
        /// DoesExistInActiveState.
        /// </summary>
        public static IRuleBuilderOptions<T, TProp> DoesExistInActiveState<T, TProp>(this IRuleBuilder<T, TProp> ruleBuilder, IExistingActiveEntityRepository<TProp> entityRepository, string entity)
        {
            return ruleBuilder.MustAsync((T rootObject, TProp property, ValidationContext<T> context, CancellationToken cancellationToken) =>
            {
                context.MessageFormatter.AppendArgument("RootObjectName", entity);
                return entityRepository.DoesExistInActiveState(property);
            }).WithMessage("{PropertyName} ({PropertyValue}) does not correspond to an active {RootObjectName}");
        }


        /// <summary>
        /// This is a uniqueness rule: it passes only when the repository reports no entity for the
        /// value. The entity text fills {ObjectName}, a different placeholder from the one the
        /// DoesExist rules use.
        /// </summary>
        public static IRuleBuilderOptions<T, TProp> DoesNotExist<T, TProp>(this IRuleBuilder<T, TProp> ruleBuilder, IExistingEntityRepository<TProp> entityRepository, string entity)
        {
            return ruleBuilder.MustAsync(async (T rootObject, TProp property, ValidationContext<T> context, CancellationToken cancellationToken) =>
            {
                context.MessageFormatter.AppendArgument("ObjectName", entity);
                return !(await entityRepository.DoesExist(property));
            }).WithMessage("{PropertyName} ({PropertyValue}) matches an existing {ObjectName}");
        }

        /// <summary>
        /// This overload is picked for active-entity repositories, but it asks DoesExist, not
        /// DoesExistInActiveState. Whether an inactive match blocks the value therefore depends on
        /// what that repository's DoesExist counts.
        /// </summary>
        public static IRuleBuilderOptions<T, TProp> DoesNotExist<T, TProp>(this IRuleBuilder<T, TProp> ruleBuilder, IExistingActiveEntityRepository<TProp> entityRepository, string entity)
        {
            return ruleBuilder.MustAsync(async (T rootObject, TProp property, ValidationContext<T> context, CancellationToken cancellationToken) =>
            {
                context.MessageFormatter.AppendArgument("ObjectName", entity);
                return !(await entityRepository.DoesExist(property));
            }).WithMessage("{PropertyName} ({PropertyValue}) matches an existing {ObjectName}");
        }

    }
}
