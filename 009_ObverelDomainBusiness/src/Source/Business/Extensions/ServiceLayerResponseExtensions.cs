/*
 * Extension methods for building service-layer responses in chained calls: reading the Information
 * list by entry type, setting Data, running FluentValidation validators and appending the
 * converted failures as entries, recording a fixed Failure for exceptions, and adding an
 * Unauthorized entry when a claims check fails. Nearly every method changes the response it is
 * given and returns that same instance, so calls can be strung together. AddData is the exception:
 * it builds a new typed response. Some AddValidationAsync overloads skip validation once the
 * response already HasErrors, while others always validate. Entries therefore pile up across
 * steps, and callers read the outcome from the final list.
 */
using FluentValidation;
using FluentValidation.Internal;
using FluentValidation.Results;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.FluentValidationUtilities;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;

namespace Obverel.Domain.Business
{
   public static class ServiceLayerResponseExtensions
    {
        /// <summary>
        /// Checks only for Error entries, so an empty list counts as success. The Is* checks below
        /// return true if at least one entry has the named type, and false on an empty list.
        /// </summary>
        public static bool IsSuccess(this IEnumerable<Information> info) 
            => !info.Any(i => i is Error);

        public static bool IsConflict(this IEnumerable<Information> info)
            => info.Any(i => i is Conflict);

        public static bool IsAuthorizationError(this IEnumerable<Information> info)
            => info.Any(e => e is Unauthorized);

        public static bool IsValidationError(this IEnumerable<Information> info)
            => info.Any(e => e is ValidationError);

        public static bool IsFailure(this IEnumerable<Information> info)
            => info.Any(e => e is Failure);

        public static bool IsWarning(this IEnumerable<Information> info)
            => info.Any(e => e is Warning);

        public static bool IsNotFound(this IEnumerable<Information> info)
            => info.Any(e => e is NotFound);


        /// <summary>
        /// Overwrites Data and returns the same response instance, so further extension calls can
        /// follow in one expression.
        /// </summary>
        public static TResponse SetData<TEntity, TResponse>(this TResponse serviceLayerResponse, TEntity data)
            where TResponse : ServiceLayerResponse<TEntity>
        {
            serviceLayerResponse.Data = data;
            return serviceLayerResponse;
        }

        public static TResponse SetData<TEntity, TResponse>(this TResponse serviceLayerResponse, IEnumerable<TEntity> data)
            where TResponse : ServiceLayerResponse<IEnumerable<TEntity>>
        {
            serviceLayerResponse.Data = data;
            return serviceLayerResponse;
        }

        /// <summary>
        /// An IList argument binds to this overload rather than the IEnumerable one because it is
        /// the more specific match. The list is assigned to Data as an IEnumerable.
        /// </summary>
        public static TResponse SetData<TEntity, TResponse>(this TResponse serviceLayerResponse, IList<TEntity> data)
            where TResponse : ServiceLayerResponse<IEnumerable<TEntity>>
        {
            serviceLayerResponse.Data = data;
            return serviceLayerResponse;
        }

        /// <summary>
        /// Only data.Items is stored in Data. Nothing else on the Paged object is written to the
        /// response.
        /// </summary>
        public static TResponse SetData<TEntity, TResponse>(this TResponse serviceLayerResponse, Paged<TEntity> data)
            where TResponse : ServiceLayerResponse<IEnumerable<TEntity>>
        {
            serviceLayerResponse.Data = data.Items;
            return serviceLayerResponse;
        }

        /// <summary>
        /// Wraps data in a new ServiceLayerResponse&lt;TEntity&gt; and hands the untyped response's
        /// Information to its AddInfo. The returned object is the new response, not the one passed
        /// in.
        /// </summary>
        public static ServiceLayerResponse<TEntity> AddData<TEntity>(this ServiceLayerResponse serviceLayerResponse, TEntity data)
            => new ServiceLayerResponse<TEntity>(data).AddInfo<TEntity>(serviceLayerResponse.Information);

        /// <summary>
        /// TInformation and TEntity appear only in constraints, so the compiler cannot infer them.
        /// Callers must give all three type arguments explicitly.
        /// </summary>
        public static TResponse AddInformation<TInformation, TResponse, TEntity>(this TResponse serviceLayerResponse, string message)
            where TInformation : Information, new()
            where TResponse : ServiceLayerResponse<TEntity>
        {
            serviceLayerResponse.Information.Add(new TInformation { Description = message });
            return serviceLayerResponse;
        }


        /// <summary>
        /// Runs synchronously and limits validation to the "default" rule set. TResponseEntity can
        /// only be given explicitly, because it appears only in the constraint.
        /// </summary>
        public static TResponse AddValidation<TResponse, TResponseEntity, TValidator, TEntity>(this TResponse serviceLayerResponse, TValidator validator, TEntity entity)
           where TResponse : ServiceLayerResponse<TResponseEntity>
           where TValidator : IValidator<TEntity>
            => Validate<TResponse, TResponseEntity, TValidator, TEntity>(serviceLayerResponse, validator, entity, "default");

        /// <summary>
        /// Only the named rule sets are run, passed to IncludeRuleSets by ValidateAsync. Failures
        /// are appended to the same response.
        /// </summary>
        public static async Task<TResponse> AddValidationWithExclusiveRuleSetsAsync<TResponse, TResponseEntity, TValidator, TEntity>(this TResponse serviceLayerResponse, TValidator validator, TEntity entity, params string[] ruleSets)
           where TResponse : ServiceLayerResponse<TResponseEntity>
           where TValidator : IValidator<TEntity>
         => await ValidateAsync<TResponse, TResponseEntity, TValidator, TEntity>(serviceLayerResponse, validator, entity, ruleSets);

        /// <summary>
        /// Same as the overload above, but for a response without a typed Data value.
        /// </summary>
        public static async Task<TResponse> AddValidationWithExclusiveRuleSetsAsync<TResponse, TValidator, TEntity>(this TResponse serviceLayerResponse, TValidator validator, TEntity entity, params string[] ruleSets)
           where TResponse : ServiceLayerResponse
           where TValidator : IValidator<TEntity>
         => await ValidateAsync(serviceLayerResponse, validator, entity, ruleSets);

        /// <summary>
        /// Validation is skipped when earlier steps have already recorded errors. This keeps
        /// validation failures from being stacked on top of a response that is already failed.
        /// </summary>
        public static async Task<ServiceLayerResponse<TResponseEntity>> AddValidationAsync<TResponseEntity, TValidator, TEntity>(this ServiceLayerResponse<TResponseEntity> serviceLayerResponse, TValidator validator, TEntity entity, CancellationToken cancellationToken = default)
            where TValidator : IValidator<TEntity>
        {
            if (serviceLayerResponse.HasErrors) 
            {
                return serviceLayerResponse;
            }
            
            var result = await validator.ValidateAsync(entity, cancellationToken);
            serviceLayerResponse.Information.AddRange(result.ToValidationErrors());

            return serviceLayerResponse;
        }

        /// <summary>
        /// Accepts the pending task, so it can be chained straight off another async call. It
        /// awaits that task first, then applies the same HasErrors short-circuit before validating.
        /// </summary>
        public static async Task<ServiceLayerResponse<TResponseEntity>> AddValidationAsync<TResponseEntity, TEntity>(this Task<ServiceLayerResponse<TResponseEntity>> serviceLayerResponseTask, IValidator<TEntity> validator, TEntity entity, CancellationToken cancellationToken = default)
        {
            var serviceLayerResponse = await serviceLayerResponseTask;
            if (serviceLayerResponse.HasErrors)
            {
                return serviceLayerResponse;
            }

            var result = await validator.ValidateAsync(entity, cancellationToken);
            serviceLayerResponse.Information.AddRange(result.ToValidationErrors());

            return serviceLayerResponse;
        }

        /// <summary>
        /// Unlike the non-paged overloads above, this one has no HasErrors check, so validation
        /// runs and its failures are appended even after earlier errors.
        /// </summary>
        public static async Task<PagedServiceLayerResponse<TResponseEntity>> AddValidationAsync<TResponseEntity, TValidator, TEntity>(this PagedServiceLayerResponse<TResponseEntity> serviceLayerResponse, TValidator validator, TEntity entity, CancellationToken cancellationToken = default)
            where TValidator : IValidator<TEntity>
        {   

            var result = await validator.ValidateAsync(entity, cancellationToken);
            serviceLayerResponse.Information.AddRange(result.ToValidationErrors());
        
            return serviceLayerResponse;
        }

        /// <summary>
        /// If the awaited response's IsSuccess is true, the result of operation replaces it
        /// entirely. Entries on the earlier response are not carried forward by this method.
        /// Otherwise the earlier response is returned and operation is never invoked.
        /// </summary>
        public static async Task<PagedServiceLayerResponse<TResponseEntity>> OnSuccessAsync<TResponseEntity>(this Task<PagedServiceLayerResponse<TResponseEntity>> serviceLayerResponseTask, Func<Task<PagedServiceLayerResponse<TResponseEntity>>> operation)
        {
            var serviceLayerResponse = await serviceLayerResponseTask;
            return serviceLayerResponse.IsSuccess ? await operation() : serviceLayerResponse;
        }

        /// <summary>
        /// The validationStrategy callback is forwarded to FluentValidation, so the caller decides
        /// which rule sets or properties are checked. This overload does not check HasErrors first.
        /// </summary>
        public static async Task<ServiceLayerResponse<TResponseEntity>> AddValidationAsync<TResponseEntity, TValidator, TEntity>(this ServiceLayerResponse<TResponseEntity> serviceLayerResponse, TValidator validator, TEntity entity, Action<ValidationStrategy<TEntity>> validationStrategy, CancellationToken cancellationToken = default)
            where TValidator : IValidator<TEntity>
        {
            var result = await validator.ValidateAsync(entity, validationStrategy, cancellationToken);
            serviceLayerResponse.Information.AddRange(result.ToValidationErrors());

            return serviceLayerResponse;
        }

        public static async Task<PagedServiceLayerResponse<TResponseEntity>> AddValidationAsync<TResponseEntity, TValidator, TEntity>(this PagedServiceLayerResponse<TResponseEntity> serviceLayerResponse, TValidator validator, TEntity entity, Action<ValidationStrategy<TEntity>> validationStrategy, CancellationToken cancellationToken = default)
            where TValidator : IValidator<TEntity>
        {
            var result = await validator.ValidateAsync(entity, validationStrategy, cancellationToken);
            serviceLayerResponse.Information.AddRange(result.ToValidationErrors());

            return serviceLayerResponse;
        }

        /// <summary>
        /// The rule set names go to IncludeRuleSets, so only those rule sets run. The array is a
        /// normal parameter here, not params, so callers must build it.
        /// </summary>
        public static async Task<PagedServiceLayerResponse<TResponseEntity>> AddValidationAsync<TResponseEntity, TValidator, TEntity>(this PagedServiceLayerResponse<TResponseEntity> serviceLayerResponse, TValidator validator, TEntity entity, string[] ruleSets)
            where TValidator : IValidator<TEntity>
        {
            var result = await validator.ValidateAsync(entity, options =>
            {
                options.IncludeRuleSets(ruleSets);
            });

            serviceLayerResponse.Information.AddRange(result.ToValidationErrors());

            return serviceLayerResponse;
        }

        /// <summary>
        /// Takes a prebuilt ValidationContext, so any options set on that context apply. No
        /// cancellation token is passed to the validator.
        /// </summary>
        public static async Task<ServiceLayerResponse> AddValidationAsync<TValidator, TEntity>(this ServiceLayerResponse serviceLayerResponse, TValidator validator, ValidationContext<TEntity> entity)
            where TValidator : IValidator<TEntity>
        {
            var validationResult = await validator.ValidateAsync(entity);
            serviceLayerResponse.Information.AddRange(validationResult.ToValidationErrors());
            return serviceLayerResponse;
        }

        public static async Task<ServiceLayerResponse<TResponseEntity>> AddValidationAsync<TResponseEntity, TValidator, TEntity>(this ServiceLayerResponse<TResponseEntity> serviceLayerResponse, TValidator validator, ValidationContext<TEntity> entity)
            where TValidator : IValidator<TEntity>
        {
            var validationResult = await validator.ValidateAsync(entity);
            serviceLayerResponse.Information.AddRange(validationResult.ToValidationErrors());
            return serviceLayerResponse;
        }

        /// <summary>
        /// No options are passed, so FluentValidation's default rule selection applies. Any
        /// failures are appended whatever the response already holds.
        /// </summary>
        public static async Task<ServiceLayerResponse> AddValidationAsync<TValidator, TEntity>(this ServiceLayerResponse serviceLayerResponse, TValidator validator, TEntity entity)
            where TValidator : IValidator<TEntity>
        {
            var validationResult = await validator.ValidateAsync(entity);
            serviceLayerResponse.Information.AddRange(validationResult.ToValidationErrors());
            return serviceLayerResponse;
        }

        /// <summary>
        /// Adds a Failure with a fixed generic message through AddInfo, so IsFailure becomes true.
        /// It casts the result back to TResponse with as.
        /// </summary>
        public static TResponse HandleException<TResponse, TResponseEntity>(this TResponse serviceLayerResponse, Exception exception)
           where TResponse : ServiceLayerResponse<TResponseEntity>
            => serviceLayerResponse.AddInfo<Failure>("An unrecoverable error was encountered.") as TResponse;

        // Forms of SetData, AddValidation and HandleException whose type arguments the callers' arguments determine.
        public static ServiceLayerResponse<TEntity> SetData<TEntity>(this ServiceLayerResponse<TEntity> serviceLayerResponse, TEntity data)
            where TEntity : struct
        {
            serviceLayerResponse.Data = data;
            return serviceLayerResponse;
        }

        public static PagedServiceLayerResponse<TEntity> SetData<TEntity>(this PagedServiceLayerResponse<TEntity> serviceLayerResponse, IEnumerable<TEntity> data)
        {
            serviceLayerResponse.Data = data;
            return serviceLayerResponse;
        }

        /// <summary>
        /// Synchronous counterpart of AddValidation above, with the "default" rule set selected. It
        /// works on any ServiceLayerResponse, and both type arguments are inferred.
        /// </summary>
        public static TResponse AddValidation<TResponse, TEntity>(this TResponse serviceLayerResponse, IValidator<TEntity> validator, TEntity entity)
           where TResponse : ServiceLayerResponse
        {
            var result = validator.Validate(entity, options => options.IncludeRuleSets("default"));
            serviceLayerResponse.Information.AddRange(result.ToValidationErrors());
            return serviceLayerResponse;
        }

        /// <summary>
        /// Appends the Failure directly to Information, with the same fixed message as the typed
        /// overload. It then returns the instance unchanged in type.
        /// </summary>
        public static TResponse HandleException<TResponse>(this TResponse serviceLayerResponse, Exception exception)
           where TResponse : ServiceLayerResponse
        {
            serviceLayerResponse.Information.Add(new Failure { Description = "An unrecoverable error was encountered." });
            return serviceLayerResponse;
        }

        /// <summary>
        /// Shared synchronous helper: only the rule sets in ruleSets are included. The converted
        /// failures are appended to the response that was passed in.
        /// </summary>
        private static TResponse Validate<TResponse, TResponseEntity, TValidator, TEntity>(TResponse serviceLayerResponse, TValidator validator, TEntity entity, params string[] ruleSets)
        where TResponse : ServiceLayerResponse<TResponseEntity>
        where TValidator : IValidator<TEntity>
        {
            var result = validator.Validate(entity, options =>
            {
                options.IncludeRuleSets(ruleSets);
            });

            serviceLayerResponse.Information.AddRange(result.ToValidationErrors());
            return serviceLayerResponse;
        }

        /// <summary>
        /// Async helper for typed responses. It awaits the validator with the given rule sets and
        /// appends the converted failures.
        /// </summary>
        private static async Task<TResponse> ValidateAsync<TResponse, TResponseEntity, TValidator, TEntity>(TResponse serviceLayerResponse, TValidator validator, TEntity entity, params string[] ruleSets)
        where TResponse : ServiceLayerResponse<TResponseEntity>
        where TValidator : IValidator<TEntity>
        {
            var result = await validator.ValidateAsync(entity, options =>
            {
                options.IncludeRuleSets(ruleSets);
            });

            serviceLayerResponse.Information.AddRange(result.ToValidationErrors());
            return serviceLayerResponse;
        }

        /// <summary>
        /// Same as the helper above but constrained to the untyped ServiceLayerResponse base.
        /// </summary>
        private static async Task<TResponse> ValidateAsync<TResponse, TValidator, TEntity>(TResponse serviceLayerResponse, TValidator validator, TEntity entity, params string[] ruleSets)
            where TResponse : ServiceLayerResponse
            where TValidator : IValidator<TEntity>
        {
            var result = await validator.ValidateAsync(entity, options =>
            {
                options.IncludeRuleSets(ruleSets);
            });

            serviceLayerResponse.Information.AddRange(result.ToValidationErrors());
            return serviceLayerResponse;
        }

        /// <summary>
        /// A denied claim only adds an Unauthorized entry carrying message, which makes
        /// IsAuthorizationError true. Execution continues and the same response is returned, so
        /// callers must inspect it before proceeding.
        /// </summary>
        public static async Task<ServiceLayerResponse> Authorize(this ServiceLayerResponse srl, IClaimsAuthorizer authorizer, AuthorizationClaim claim, IUserIds initiatingUser, string message)
        {
            if (!await authorizer.Authorize(claim, initiatingUser))
            {
                srl.AddInfo<Unauthorized>(message);
            }

            return srl;
        }

        /// <summary>
        /// Typed-response counterpart of the Authorize above, with the same rule that a denial
        /// records an entry and does not stop the chain.
        /// </summary>
        public static async Task<ServiceLayerResponse<TEntity>> Authorize<TEntity>(this ServiceLayerResponse<TEntity> srl, IClaimsAuthorizer authorizer, AuthorizationClaim claim, IUserIds initiatingUser, string message)
        {
            if (!await authorizer.Authorize(claim, initiatingUser))
            {
                srl.AddInfo<Unauthorized>(message);
            }

            return srl;
        }
    }
}
