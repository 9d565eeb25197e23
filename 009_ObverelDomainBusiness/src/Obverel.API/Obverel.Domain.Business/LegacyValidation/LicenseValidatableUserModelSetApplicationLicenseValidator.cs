/*
 * Checks a set of user models against the application license and returns domain validation
 * results. ValidateSetAsync turns a null set into a single invalid result; otherwise two rule
 * evaluators run. The agent-count evaluator first needs a lookup of existing active, non-system
 * users of record type "User", loaded from the repository and mapped to Agent or NonAgent. The
 * user-type evaluator then runs on the same list. Broken outcomes are merged into one invalid
 * result, or a valid result is returned when none are broken; each step is wrapped in before and
 * after trace events, and the license is disposed together with the validator.
 */
using FluentValidation;
using Obverel.Domain.Business.LegacyValidation.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Common.Exceptions;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Interactors;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Permissions;
using Obverel.Domain.Models.User;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Obverel.Domain.Models.Licensing.Interfaces;

namespace Obverel.Domain.Business.LegacyValidation
{
	public class LicenseValidatableUserModelSetApplicationLicenseValidator : IDisposable, IDomainSetValidatorAsync<ILicenseValidatableUserModel>
	{
		#region Private Static Fields

		/// <summary>
		/// Returned as the sole error when ValidateSetAsync gets a null set.
		/// </summary>
		private const string _licenseValidatableUserModelSetIsNullErrorMessage = "The user model set is null.  Licensing validation cannot proceed.";
		/// <summary>
		/// Record-type text matched when loading existing application users for the agent lookup.
		/// </summary>
		private static readonly string _applicationUserRecordTypeTextForUserRecordType = "User";
		/// <summary>
		/// Default for a model whose UserId is not in the existing-user lookup, so such models
		/// never count as existing agents.
		/// </summary>
		private const UserType _unknownUserType = UserType.Unknown;

		#endregion Private Static Fields

		#region Private Fields

		private readonly ITracingInteractor _tracingInteractor;
		private readonly IApplicationLicense _applicationLicense;
		private readonly IUserRepository _userRepository;
		/// <summary>
		/// Makes repeated Dispose calls do nothing after the first.
		/// </summary>
		private bool _isDisposed;

		#endregion Private Fields

		#region Private Methods

		/// <summary>
		/// The first count includes active models marked for persistence that are agents, or every
		/// active persisted model when the productivity model is enabled; the second counts active
		/// persisted models whose UserId maps to Agent among existing users. Example with
		/// productivity off: an active persisted Agent model with a new id, plus an active
		/// persisted Agent model whose id is already an agent, gives counts 2 and 1.
		/// </summary>
		private ApplicationLicenseAgentLicenseCountRuleEvaluator GenerateApplicationLicenseAgentLicensingRulesEvaluatorInstanceForlicenseValidatableUserModelSet(IEnumerable<ILicenseValidatableUserModel> licenseValidatableUserModelSet, IReadOnlyDictionary<string, UserType> existingApplicationUserIdToUserTypeDictionary)
		{
			_tracingInteractor.WriteVerboseTraceEvent("Application License Model:  {0}", Globals.TraceEventID.BusinessLogic, new[] {_applicationLicense.LicenseModelTextDescription });

			return _tracingInteractor.ExecuteFuncWithBeforeAndAfterTraceSteps(() =>
			{
				// The input is materialised once so both Count passes enumerate the same list.
				var licenseValidatableUserModelList = (licenseValidatableUserModelSet.EmptyEnumerableIfNull() ?? Enumerable.Empty<ILicenseValidatableUserModel>()).ToList();

				return new ApplicationLicenseAgentLicenseCountRuleEvaluator(
					countOfUserModelInstancesMappedToAgentUserType: licenseValidatableUserModelList.Count(userSpecification => ((_applicationLicense.IsProductivityModelEnabled || userSpecification.UserType == UserType.Agent) && userSpecification.IsActive && userSpecification.ShouldBePersisted)),
					countOfUserModelInstancesMappedToExistingEntityUsersOfAgentUserType: licenseValidatableUserModelList.Count(userSpecification => (userSpecification.IsActive && userSpecification.ShouldBePersisted && existingApplicationUserIdToUserTypeDictionary.ValueForKeyOrDefault(userSpecification.UserId, _unknownUserType) == UserType.Agent)),
					applicationLicense: _applicationLicense,
					tracingInteractor: _tracingInteractor
				);
			}, Globals.TraceEventID.BusinessLogic);
		}

		/// <summary>
		/// A null set yields an empty map; ToDictionary throws if two users share an Id under
		/// UserIdComparer, and passing the same comparer to the immutable copy keeps lookups
		/// matching keys the same way.
		/// </summary>
		private IImmutableDictionary<string, UserType> GenerateImmutableDictionaryOfUserIdsMappedToUserTypesFromEntityUserSet(IEnumerable<Models.User.User> entityUserSet)
		{
			return _tracingInteractor.ExecuteFuncWithBeforeAndAfterTraceSteps(() =>
			{
				return (entityUserSet ?? Enumerable.Empty<Models.User.User>())
					.ToDictionary(keySelector: user => user.Id, elementSelector: user => user.IsAgent ? UserType.Agent : UserType.NonAgent, comparer: Globals.UserIdComparer)
					.ToImmutableDictionary(keyComparer: Globals.UserIdComparer);
			}, Globals.TraceEventID.BusinessLogic, traceEventType: TraceEventType.Verbose);
		}

		/// <summary>
		/// Queries active non-system users of the "User" record type with Permission.None, then
		/// traces the mapping count, reporting 0 when the result is null.
		/// </summary>
		private async Task<IImmutableDictionary<string, UserType>> GenerateExistingApplicationUserIdToUserTypeImmutableDictionaryAsync()
		{
			var generationResult = await _tracingInteractor.ExecuteFuncWithBeforeAndAfterTraceStepsAsync(async () =>
			{
				var applicationUserSet = await _userRepository.Get(new UserFilter() { RecordType = StringFilter.MatchAny(_applicationUserRecordTypeTextForUserRecordType), IsActive = true, IsSystemUser = false }, Permission.None);
				return GenerateImmutableDictionaryOfUserIdsMappedToUserTypesFromEntityUserSet(applicationUserSet);
			}, Globals.TraceEventID.BusinessLogic, traceEventType: TraceEventType.Verbose);

			_tracingInteractor.WriteVerboseTraceEvent("Total UserId, UserType Mapping Count:  {0}", Globals.TraceEventID.BusinessLogic, new object[] { generationResult?.Count ?? 0 });

			return generationResult;
		}

		/// <summary>
		/// The existing-user lookup must be loaded before the evaluator is built, because the
		/// second agent count depends on it.
		/// </summary>
		private Task<IRuleEvaluatorResult> GenerateRuleEvaluatorResultForApplicationLicenseAgentLicensingRulesEvaluatorAsync(IEnumerable<ILicenseValidatableUserModel> licenseValidatableUserModelSet)
		{
			return _tracingInteractor.ExecuteFuncWithBeforeAndAfterTraceStepsAsync(async () =>
			{
				var existingApplicationUserIdToUserTypeDictionary = await GenerateExistingApplicationUserIdToUserTypeImmutableDictionaryAsync();
				var applicationLicenseAgentLicensingRulesEvaluator = GenerateApplicationLicenseAgentLicensingRulesEvaluatorInstanceForlicenseValidatableUserModelSet(licenseValidatableUserModelSet, existingApplicationUserIdToUserTypeDictionary);

				return applicationLicenseAgentLicensingRulesEvaluator.EvaluateRule();
			}, Globals.TraceEventID.BusinessLogic, traceEventType: TraceEventType.Verbose);
		}

		/// <summary>
		/// This evaluator works from the license and the models alone and does not touch the
		/// repository.
		/// </summary>
		private IRuleEvaluatorResult GenerateRuleEvaluatorResultForApplicationLicenseUserTypeRulesEvaluator(IEnumerable<ILicenseValidatableUserModel> licenseValidatableUserModelSet)
		{
			return _tracingInteractor.ExecuteFuncWithBeforeAndAfterTraceSteps(() =>
			{
				return (new ApplicationLicenseUserTypeRuleEvaluator(_applicationLicense, _tracingInteractor, licenseValidatableUserModelSet).EvaluateRule());
			}, Globals.TraceEventID.BusinessLogic, traceEventType: TraceEventType.Verbose);
		}

		/// <summary>
		/// The list is built once and shared by both evaluators; the agent evaluator is awaited
		/// before the user-type evaluator runs, and this list order sets the order of the merged
		/// error messages.
		/// </summary>
		private async Task<IReadOnlyList<IRuleEvaluatorResult>> GenerateRuleEvaluatorResultListForLicensingRulesAsync(IEnumerable<ILicenseValidatableUserModel> licenseValidatableUserModelSet)
		{
			var userSpecificationList = (licenseValidatableUserModelSet.EmptyEnumerableIfNull() ?? Enumerable.Empty<ILicenseValidatableUserModel>()).ToList();

			var ruleEvaluatorResultList = new List<IRuleEvaluatorResult> {
				await GenerateRuleEvaluatorResultForApplicationLicenseAgentLicensingRulesEvaluatorAsync(userSpecificationList),
				GenerateRuleEvaluatorResultForApplicationLicenseUserTypeRulesEvaluator(userSpecificationList)
			};

			return ruleEvaluatorResultList;
		}

		/// <summary>
		/// Only broken results are kept. Example: if both rules break with messages "A" and "B",
		/// one invalid result holds both validation results, with the custom message "A B".
		/// </summary>
		private async Task<IDomainValidationResults> ValidatelicenseValidatableUserModelSetAgainstLicensingRulesAsync(IEnumerable<ILicenseValidatableUserModel> licenseValidatableUserModelSet)
		{
			var domainValidationResults = await _tracingInteractor.ExecuteFuncWithBeforeAndAfterTraceStepsAsync(async () =>
			{
				var ruleEvaluatorResultList = await GenerateRuleEvaluatorResultListForLicensingRulesAsync(licenseValidatableUserModelSet);
				var brokenRuleEvaluatorResultList = ruleEvaluatorResultList.Where(x => x.IsRuleBroken).ToList();

				return (brokenRuleEvaluatorResultList.Count > 0 ? DomainValidationResultsFactory.FromInvalidResults(
					validationResultset: brokenRuleEvaluatorResultList.Select(x => x.BrokenRuleValidationResult),
					customValidationErrorMessage: String.Join(" ", brokenRuleEvaluatorResultList.Select(x => x.BrokenRuleMessage)),
					validationErrorSource: nameof(ValidatelicenseValidatableUserModelSetAgainstLicensingRulesAsync)
				) : DomainValidationResultsFactory.FromValidResults());
			}, Globals.TraceEventID.BusinessLogic, traceEventType:TraceEventType.Verbose);

			return domainValidationResults;
		}

		#endregion Private Methods

		#region Public Constructors

		/// <summary>
		/// The three arguments are stored as given without null checks, so callers must supply all
		/// of them.
		/// </summary>
		public LicenseValidatableUserModelSetApplicationLicenseValidator(IApplicationLicense applicationLicense, ITracingInteractor tracingInteractor, IUserRepository userRepository)
		{
			_tracingInteractor = tracingInteractor;
			_applicationLicense = applicationLicense;
			_userRepository = userRepository;
		}

		#endregion Public Constructors

		/// <summary>
		/// The license summary is traced before validation so each run logs which license it was
		/// checked against.
		/// </summary>
		public async Task<IDomainValidationResults> ValidateSetAsync(IEnumerable<ILicenseValidatableUserModel> setToBeValidated)
		{
			_tracingInteractor.WriteVerboseTraceEvent("Application License Summary:  {0}", Globals.TraceEventID.BusinessLogic, traceMessageArguments: new[] { _applicationLicense.ToString() });

			var domainValidationResults = await _tracingInteractor.ExecuteFuncWithBeforeAndAfterTraceStepsAsync(async () =>
			{
				// A null set returns early, before any repository query or rule evaluation.
				if (setToBeValidated == null)
				{
					return DomainValidationResultsFactory.FromSingleInvalidResultMessage(_licenseValidatableUserModelSetIsNullErrorMessage, nameof(ValidateSetAsync));
				}

				return await ValidatelicenseValidatableUserModelSetAgainstLicensingRulesAsync(setToBeValidated);
			}, Globals.TraceEventID.BusinessLogic, traceEventType: TraceEventType.Verbose);

			return domainValidationResults;
		}

		#region Disposing

		/// <summary>
		/// Only the license is disposed, and only when called through Dispose(); the tracing
		/// interactor and the repository are left to whoever supplied them.
		/// </summary>
		protected virtual void Dispose(bool isDisposing)
		{
			if (!_isDisposed)
			{
				if (isDisposing)
				{
					if (_applicationLicense != null)
					{
						_applicationLicense.Dispose();
					}
				}
				_isDisposed = true;
			}
		}

		public void Dispose()
		{
			Dispose(isDisposing: true);
		}

		#endregion Disposing
	}
}
