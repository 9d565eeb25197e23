/*
 * Imports a user specification set through a fixed pipeline. User IDs are resolved first, then
 * per-user property validation runs and can throw, then a licensing check records its outcome on
 * the set, and finally the set is merged into the user store in one batch labelled
 * "ActiveDirectory". Each step takes and returns a private ResolverDependencyContainer, and the
 * steps that alter the set build a new UserSpecificationSet. The order matters: validation sees
 * resolved IDs, and the merge sees the licensing outcome.
 */
using Obverel.Domain.Business.ActiveDirectory.Interfaces;
using Obverel.Domain.Business.LegacyValidation.Interfaces;
using Obverel.Domain.Common.Functional;
using Obverel.Domain.Common.Interactors;
using Obverel.Domain.Common.Resolvers.Interfaces;
using Obverel.Domain.Common.Utilities;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models.Extensions;
using Obverel.Domain.Models.Licensing.Interfaces;
using Obverel.Domain.Models.User;
using Obverel.Domain.Models.User.Errors;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using ValidationException = System.ComponentModel.DataAnnotations.ValidationException;

namespace Obverel.Domain.Business.ActiveDirectory.Dispatchers
{
    public class UserSpecificationSetImportDispatcher : IUserSpecificationSetImportDispatcher
    {
        /// <summary>
        /// Checks the whole set against licensing. ValidateUserSpecificationSetForLicensingAsync
        /// turns its result into a set-level error instead of throwing.
        /// </summary>
        private readonly IDomainSetValidatorAsync<ILicenseValidatableUserModel> _licenseValidator;
        private readonly IUserRepository _userRepository;
        private readonly ITracingInteractor _tracingInteractor;
        private readonly IUserIdResolver                           _userIdResolver;
        private readonly IUserSpecificationSetPropertyValidator _userSpecificationSetPropertyValidator;
        public UserSpecificationSetImportDispatcher(
            IDomainSetValidatorAsync<ILicenseValidatableUserModel> licenseValidator,
            IUserRepository userRepository,
            ITracingInteractor tracingInteractor,
            IUserIdResolver userIdResolver,
            IUserSpecificationSetPropertyValidator userSpecificationSetPropertyValidator
            )
        {
            _licenseValidator                       = licenseValidator;
            _userRepository                         = userRepository;
            _tracingInteractor                      = tracingInteractor;
            _userIdResolver                         = userIdResolver;
            _userSpecificationSetPropertyValidator  = userSpecificationSetPropertyValidator;
        }
        /// <summary>
        /// Throws only when at least one specification marked ShouldBePersisted carries errors, so
        /// a null collection or errors only on non-persisted specifications pass. The message lists
        /// the error text of every specification with errors, persisted or not. Example: A
        /// (persisted, "E1"), B (not persisted, "E1") and C (not persisted, "E2") throw once,
        /// listing E1 and E2 one time each. If A had no error, nothing would be thrown.
        /// </summary>
        private static void ThrowValidationExceptionIfUserSpecificationSetContainsAnyErrors(
            IReadOnlyCollection<UserSpecification> userSpecificationCollection)
        {
            if (userSpecificationCollection is not null)
            {
                if (userSpecificationCollection.Any(x => x.ShouldBePersisted && x.Errors.Count > 0))
                {
                    var errorContainerBuffer = new StringBuilder();

                    // Distinct compares the ToString text, so identical messages from different
                    // users collapse into one line.
                    userSpecificationCollection.Where(x => x.Errors.Count > 0).Select(x => x.Errors.ToString())
                                               .Distinct().ToList()
                                               .ForEach(x => errorContainerBuffer.AppendLine(x));

                    throw new ValidationException("There were property validation errors.\n" +
                                                  errorContainerBuffer);
                }
            }
        }
        
        /// <summary>
        /// Hands the resolver the current set plus CloneWithResolvedUserId as its callback, then
        /// materialises the result with ToList. The incoming set's set-level Errors are carried
        /// over unchanged.
        /// </summary>
        private ResolverDependencyContainer ResolveUserIdForUserSpecificationSet(
            ResolverDependencyContainer resolverDependencyContainer)
        {
            return new ResolverDependencyContainer(new UserSpecificationSet(
                    _userIdResolver
                        .Resolve(resolverDependencyContainer.UserSpecificationSet,
                                 UserSpecificationExtensions.CloneWithResolvedUserId)
                        .ToList(),
                    resolverDependencyContainer.UserSpecificationSet.Errors));
        }

        private async Task<IDomainValidationResults> ApplyLicensingValidationAsync(
            ResolverDependencyContainer resolverDependencyContainer)
        {
            return await _licenseValidator.ValidateSetAsync(resolverDependencyContainer.UserSpecificationSet);
        }

        /// <summary>
        /// Sends the whole set to MergeUsersInBatch with the fixed "ActiveDirectory" label. It
        /// returns the same container because it is the last step and its result is discarded.
        /// </summary>
        private async Task<ResolverDependencyContainer>
            ExecuteStoredProcedureToImportUserSpecificationSetAsync(
                ResolverDependencyContainer resolverDependencyContainer)
        {
            await _userRepository.MergeUsersInBatch(resolverDependencyContainer.UserSpecificationSet,
                                                    "ActiveDirectory");

            return resolverDependencyContainer;
        }

        /// <summary>
        /// Runs the property validator on the resolved set and throws ValidationException before
        /// licensing or persistence if a persisted specification has errors. Otherwise it wraps the
        /// validator's output in a new set whose Errors start as ErrorContainerSet.Empty, so
        /// set-level errors from the user-ID step are not passed on.
        /// </summary>
        private ResolverDependencyContainer ValidateUserSpecificationProperties(
            ResolverDependencyContainer resolverDependencyContainer)
        {
            var userSpecificationTuple = _userSpecificationSetPropertyValidator.ValidateSet(resolverDependencyContainer.UserSpecificationSet);

            ThrowValidationExceptionIfUserSpecificationSetContainsAnyErrors(userSpecificationTuple);

            return new ResolverDependencyContainer(new UserSpecificationSet(userSpecificationTuple.ToList(), ErrorContainerSet.Empty));
        }

        /// <summary>
        /// Keeps the specifications and replaces only the set-level errors. An invalid licensing
        /// result becomes one ErrorContainer holding the result's ToString text, tagged with this
        /// method's name. A valid result leaves ErrorContainerSet.Empty. Nothing is thrown, and the
        /// set moves on to the merge step with this error attached.
        /// </summary>
        private async Task<ResolverDependencyContainer> ValidateUserSpecificationSetForLicensingAsync(
            ResolverDependencyContainer resolverDependencyContainer)
        {
            var licensingValidationResult = await ApplyLicensingValidationAsync(resolverDependencyContainer);

            return new ResolverDependencyContainer(new UserSpecificationSet(resolverDependencyContainer.UserSpecificationSet.ToList(),
                                                                            !licensingValidationResult.IsValid
                                                                                ? ErrorContainerSet
                                                                                    .FromSingleErrorContainer(new ErrorContainer(licensingValidationResult.ToString(),
                                                                                         nameof(
                                                                                             ValidateUserSpecificationSetForLicensingAsync)))
                                                                                : ErrorContainerSet.Empty));
        }
        
        /// <summary>
        /// Chains the four steps so that each one receives the previous step's container. The
        /// discard drops the final container.
        /// </summary>
        private async Task ImportUserSpecificationSetImplementationAsync(
            ResolverDependencyContainer resolverDependencyContainer)
        {
            _ = await resolverDependencyContainer
                            .Map(ResolveUserIdForUserSpecificationSet)
                            .Map(ValidateUserSpecificationProperties)
                            .MapAsync(ValidateUserSpecificationSetForLicensingAsync)
                            .MapAsync(ExecuteStoredProcedureToImportUserSpecificationSetAsync);
        }
        /// <summary>
        /// The null check sits before the trace call, which reads Count through the null-forgiving
        /// operator. The trace wrapper's delegate must return a value, which is why it returns the
        /// constant true.
        /// </summary>
        public async Task ImportUserSpecificationSetAsync(UserSpecificationSet? userSpecificationSetToImport)
        {
            Throw.IfIsNull(userSpecificationSetToImport, $"The {nameof(UserSpecificationSet)} instance for the import operation was null.");

            _tracingInteractor.WriteTraceEvent("Executing ImportUserSpecificationSetAsync with {0} UserSpecification instances.",
                                               Domain.Common.Globals.Globals.TraceEventID.InfoDatabase, TraceEventType.Verbose,
                                               new object[] { userSpecificationSetToImport!.Count });

            await _tracingInteractor.ExecuteFuncWithBeforeAndAfterTraceStepsAsync(async () =>
                                                                                   {
                                                                                       await ImportUserSpecificationSetImplementationAsync(
                                                                                        new ResolverDependencyContainer(userSpecificationSetToImport));
                                                                                       return true;
                                                                                   },
                                                                                   Domain.Common.Globals.Globals.TraceEventID.InfoDatabase,
                                                                                   false,
                                                                                   TraceEventType.Verbose,
                                                                                   "",
                                                                                   nameof(ImportUserSpecificationSetAsync));
        }

        /// <summary>
        /// Immutable carrier between pipeline steps that holds one possibly-null set. It has no
        /// setter, so a step that changes the set must construct a new instance.
        /// </summary>
        private class ResolverDependencyContainer
        {
            public ResolverDependencyContainer(UserSpecificationSet? userSpecificationSet)
            {
                UserSpecificationSet = userSpecificationSet;
            }

            public UserSpecificationSet? UserSpecificationSet { get; }
        }
    }
}
