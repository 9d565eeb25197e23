/*
 * These nested validators each check a single PatchRequest for one issue field, working on its
 * IntValue or DateValue. They reach into the parent IssuePatchValidator for its claims authorizer,
 * label translator, repositories and factories. Every rule uses Cascade(CascadeMode.Stop), so its
 * checks run top to bottom and stop at the first failure; feature gates and permission checks
 * therefore usually run before repository lookups. Several checks read "initiatingUser" from
 * RootContextData, so the caller must store an IUserIds under that key before validating.
 * Validators that also receive the PatchIssueRequest use it to find the issue being patched.
 */
using FluentValidation;
using Obverel.Domain.Business.FluentValidationUtilities;
using Obverel.Domain.Business.FluentValidationUtilities.CustomValidators;
using Obverel.Domain.Business.Issues.Create.Validators;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Issue.Create;
using Obverel.Domain.Models.Issue.Update;
using Obverel.Domain.Models.Patch;
using Obverel.Domain.Models.Restrictions;
using Obverel.Domain.Models.Subtypes;
using Obverel.Domain.Business.Patch;
using Obverel.Domain.Models.Issue;
using static Obverel.Domain.Business.FluentValidationUtilities.CustomValidators.ValidatorsForClaimsAuthorization;
using static Obverel.Domain.Business.FluentValidationUtilities.CustomValidators.ValidatorsForEntities;
using static Obverel.Domain.Business.FluentValidationUtilities.CustomValidators.ValidatorsForExistingEntity;

namespace Obverel.Domain.Business.Issues.Update.Validators;

public partial class IssuePatchValidator : AbstractValidator<PatchIssueRequest>
{
	/// <summary>
	/// Validates the user ID an issue is being assigned to.
	/// </summary>
	private class AssignedToValidator : AbstractValidator<PatchRequest>
	{
		public AssignedToValidator(IssuePatchValidator parent)
		{
			// The initiating user must hold ModifyIssueAssignedTo. After that, a nonzero ID must
			// belong to a user holding RecieveAssignedTo and must be positive. A value of 0 skips
			// both later checks, so it passes once the initiator is authorized. Because of the
			// check order, -5 is first tested for RecieveAssignedTo and only then rejected by
			// GreaterThan.
			RuleFor(x => x.IntValue)
					.Cascade(CascadeMode.Stop)
					.MustAsync(async (request, assignedToIid, context, cancellationToken) =>
						await parent._claimsAuthorizer.Authorize(AuthorizationClaim.ModifyIssueAssignedTo, context.RootContextData["initiatingUser"] as IUserIds))
				.WithMessageAsync(async () =>
				{
					// Translations are loaded first so that TranslateLabels can replace the
					// {custom.issue.label.plural} placeholder in the message.
					await parent._labelTranslator.SetupTranslations();

					return parent._labelTranslator.TranslateLabels("User is not authorized to assign {custom.issue.label.plural}.");
				})
					.UserHasPermission(
						async (PatchRequest request) => await parent._claimsAuthorizer.Authorize(AuthorizationClaim.RecieveAssignedTo, parent._userIdsFactory.Create(request.IntValue)),
						null)
					.When(x => x.IntValue is not 0, ApplyConditionTo.CurrentValidator)
				.WithMessageAsync(async () =>
				{
					await parent._labelTranslator.SetupTranslations();

					return parent._labelTranslator.TranslateLabels("User is not authorized to be assigned {custom.issue.label.plural}.");
				})
					.GreaterThan(0)
					.When(x => x.IntValue is not 0, ApplyConditionTo.CurrentValidator)
					.WithMessage($"{PatchIssueFieldPaths.AssignedTo} must be a positive integer.");
		}
	}
	/// <summary>
	/// Validates the user set as next action on an issue, gated by the features tied to the
	/// ModifyIssueNextAction claim.
	/// </summary>
	private class NextActionValidator : AbstractValidator<PatchRequest>
	{
		public NextActionValidator(IssuePatchValidator parent)
		{
			// Order is: feature enabled, initiator holds ModifyIssueNextAction, a nonzero target
			// holds RecieveNextAction, and a nonzero value is positive. WithName sets the property
			// name used in the feature-gate failure.
			RuleFor(x => x.IntValue)
					.Cascade(CascadeMode.Stop)
					.FeatureIsEnabled(
						async () =>
							await parent._claimsAuthorizer.AreFeaturesRequiredByClaimEnabled(AuthorizationClaim.ModifyIssueNextAction),
						 "Next Action")
					.WithName("NextActionUser")

					.MustAsync(
						async (request, assignedToIid, context, cancellationToken) =>
								await parent._claimsAuthorizer.Authorize(AuthorizationClaim.ModifyIssueNextAction, context.RootContextData["initiatingUser"] as IUserIds))
				.WithMessageAsync(async () =>
				{
					// Translations are loaded before the label placeholder is replaced.
					await parent._labelTranslator.SetupTranslations();

					return parent._labelTranslator.TranslateLabels("User is not authorized to next action {custom.issue.label.plural}.");
				})

					.MustAsync(async (request, assignedToIid, context, cancellationToken) =>
							await parent._claimsAuthorizer.Authorize(AuthorizationClaim.RecieveNextAction, parent._userIdsFactory.Create(request.IntValue)))
					.When(x => x.IntValue is not 0, ApplyConditionTo.CurrentValidator)
				.WithMessageAsync(async () =>
				{
					await parent._labelTranslator.SetupTranslations();

					return parent._labelTranslator.TranslateLabels("User is not authorized to be next actioned on {custom.issue.label.plural}.");
				})

					.GreaterThan(0)
					.When(x => x.IntValue is not 0, ApplyConditionTo.CurrentValidator)
					.WithMessage($"{PatchIssueFieldPaths.NextActionUser} must be a positive integer.");
		}
	}
	/// <summary>
	/// Validates a change of submitter, with no exemption for 0.
	/// </summary>
	private class SubmitterValidator : AbstractValidator<PatchRequest>
	{
		public SubmitterValidator(IssuePatchValidator parent)
		{
			// Once the initiator holds ModifyIssueSubmitter, GreaterThan rejects 0 and negative
			// IDs. This differs from the assignment validators, where 0 is allowed.
			RuleFor(x => x.IntValue)
					.Cascade(CascadeMode.Stop)
					.MustAsync(async (request, submitterIid, context, cancellationToken) =>
						await parent._claimsAuthorizer.Authorize(AuthorizationClaim.ModifyIssueSubmitter, context.RootContextData["initiatingUser"] as IUserIds))
				.WithMessageAsync(async () =>
				{
					await parent._labelTranslator.SetupTranslations();

					return parent._labelTranslator.TranslateLabels("User is not authorized to change the submitter on {custom.issue.label.plural}.");
				})
					.GreaterThan(0)
					.WithMessage($"{PatchIssueFieldPaths.SubmitUser} must be a positive integer.");
		}
	}
	/// <summary>
	/// Only checks that the target-date feature is enabled for the claim; the date value itself is
	/// not inspected here.
	/// </summary>
	private class TargetDateValidator : AbstractValidator<PatchRequest>
	{
		public TargetDateValidator(IssuePatchValidator parent)
		{
			// WithName("TargetDate") names the property in the failure message produced by
			// FeatureIsEnabled.
			RuleFor(x => x.DateValue)
					.Cascade(CascadeMode.Stop)
					.FeatureIsEnabled(async () =>
						await parent._claimsAuthorizer.AreFeaturesRequiredByClaimEnabled(AuthorizationClaim.ModifyIssueTargetDate),
						 "Target Date")
					.WithName("TargetDate");
		}
	}
	/// <summary>
	/// Like the target-date check, this gates only on the feature required by
	/// ModifyIssueRequiredByDate.
	/// </summary>
	private class RequiredByDateValidator : AbstractValidator<PatchRequest>
	{
		public RequiredByDateValidator(IssuePatchValidator parent)
		{
			RuleFor(x => x.DateValue)
					.Cascade(CascadeMode.Stop)
					.FeatureIsEnabled(
						async () =>
						await parent._claimsAuthorizer.AreFeaturesRequiredByClaimEnabled(AuthorizationClaim.ModifyIssueRequiredByDate),
						 "Required By Date")
					.WithName("RequiredByDate");
		}
	}
	/// <summary>
	/// Validates a cause change; it needs the outer request to find the issue by IssueNumber.
	/// </summary>
	private class CauseValidator : AbstractValidator<PatchRequest>
	{
		public CauseValidator(IssuePatchValidator parent, PatchIssueRequest request)
		{
			// The feature gate runs first. A nonzero cause must then exist, while 0 skips that
			// lookup. The closed-issue check has no When condition, so it runs for every value,
			// including 0.
			RuleFor(x => x.IntValue)
					.Cascade(CascadeMode.Stop)
					.FeatureIsEnabled(
						async () =>
						await parent._claimsAuthorizer.AreFeaturesRequiredByClaimEnabled(AuthorizationClaim.ModifyIssueCause),
						 "Causes")
					.WithName("Cause")
					.DoesExistWithCustomMessage(
						async (int causeIid) => await parent._issueCreateRepositoryWrapper.DoesCauseExist(causeIid),
						$"{{PropertyValue}} is not a valid {PatchIssueFieldPaths.Cause}.")
					.When(x => x.IntValue is not 0, ApplyConditionTo.CurrentValidator)
					 .MustAsync(async (patchRequest, cause, context, token) =>
					 {
						 // Loads the stored issue so that its current open state decides the
						 // result, regardless of other operations in the same patch.
						 var currentIssue = await parent._issueRepository.GetIssue(request.IssueNumber!);

						 // Passes only when the issue is closed.
						 return !currentIssue.IsOpen;
					 })
				.WithMessageAsync(async () =>
				{
					await parent._labelTranslator.SetupTranslations();

					return parent._labelTranslator.TranslateLabels($"{PatchIssueFieldPaths.Cause} can only be modified when the {{custom.issue.label}} is closed.");
				});
		}
	}
	/// <summary>
	/// Validates a class change; here the positivity check comes before the feature gate.
	/// </summary>
	private class ClassValidator : AbstractValidator<PatchRequest>
	{
		public ClassValidator(IssuePatchValidator parent)
		{
			// GreaterThan fails 0 and negatives before any feature or repository call is made.
			// Only positive IDs reach the feature check and then the DoesClassExist lookup.
			RuleFor(x => x.IntValue)
					.Cascade(CascadeMode.Stop)
					.GreaterThan(0)
				.WithMessage($"{PatchIssueFieldPaths.Class} must be a positive integer.")

					.FeatureIsEnabled(
						async () =>
						await parent._claimsAuthorizer.AreFeaturesRequiredByClaimEnabled(AuthorizationClaim.ModifyIssueClass),
						 "Classes")
					.WithName("Class")
					.DoesExistWithCustomMessage(
						async (int classIid) => await parent._issueCreateRepositoryWrapper.DoesClassExist(classIid),
						$"{{PropertyValue}} is not a valid {PatchIssueFieldPaths.Class}.")
					.When(x => x.IntValue is not 0, ApplyConditionTo.CurrentValidator);
		}
	}
	/// <summary>
	/// Validates a configuration item change; 0 passes once the feature is enabled.
	/// </summary>
	private class ConfigurationItemValidator : AbstractValidator<PatchRequest>
	{
		public ConfigurationItemValidator(IssuePatchValidator parent)
		{
			// A nonzero ID must exist according to DoesConfigurationItemExist; the existence check
			// is skipped for 0.
			RuleFor(x => x.IntValue)
					.Cascade(CascadeMode.Stop)
					.FeatureIsEnabled(
						async () =>
						await parent._claimsAuthorizer.AreFeaturesRequiredByClaimEnabled(AuthorizationClaim.ModifyIssueConfigurationItem),
						 "Configuration Items")
					.WithName("ConfigItem")
					.DoesExistWithCustomMessage(
						async (int configItemIid) => await parent._issueCreateRepositoryWrapper.DoesConfigurationItemExist(configItemIid),
						$"{{PropertyValue}} is not a valid {PatchIssueFieldPaths.ConfigurationItem}.")
					.When(x => x.IntValue is not 0, ApplyConditionTo.CurrentValidator);
		}
	}
	private partial class Subtype4Validator : AbstractValidator<PatchRequest>
	{
		/// <summary>
		/// Validates a level-4 subtype, which must exist, sit under the effective level-3 subtype
		/// and be visible to the user. These later checks are conditioned on Value being non-null
		/// rather than on IntValue being nonzero.
		/// </summary>
		public Subtype4Validator(IssuePatchValidator parent, PatchIssueRequest request)
		{
			RuleFor(x => x.IntValue)
					.Cascade(CascadeMode.Stop)
					.FeatureIsEnabled(
						async () => await parent._claimsAuthorizer.AreFeaturesRequiredByClaimEnabled(AuthorizationClaim.ModifyIssueProductSubType4Item),
						 "Subtype 4")
					.WithName("SubType4")
					.DoesExistWithCustomMessage(
						async (int subtype4Iid)
							=> await parent._issueCreateRepositoryWrapper.DoesSubtypeExist(subtype4Iid, SubtypeLevel.Subtype4)
					,
						$"{{PropertyValue}} is not a valid {PatchIssueFieldPaths.ProductSubType4Item}.")
				.When(x => x.Value is not null, ApplyConditionTo.CurrentValidator)

					.MustAsync(async (patchRequest, subtype4Iid, context, token) =>
					{
						// Read here because the cached-issue lookup below needs the initiating
						// user.
						IUserIds initiatingUser = context.RootContextData["initiatingUser"] as IUserIds;

						// The parent is taken from the first SubType3 operation in the same patch,
						// else from the cached issue's SubType3, else 0. For example, a patch
						// setting SubType3 to 12 and SubType4 to 40 checks 40 under 12, even if
						// the issue currently has 7. If that SubType3 operation's IntValue is
						// null, the lookup falls through to the cached issue.
						int subtype3Iid = request.Operations
							.FirstOrDefault(x =>
								PatchHelpers.TryGetDefinition(x, PatchIssueRequest.Definitions, out var definition, out _)
								&& definition.PatchType == "SubType3")
							?.IntValue
							?? (await parent._patchIssueWrappers.GetIssueFromCache(request.IssueNumber, initiatingUser))?.SubType3?.Iid
							?? 0;

						// Delegates the parent-child check to the repository wrapper at the
						// Subtype4 level.
						return await parent._issueCreateRepositoryWrapper.DoesSubtypeHaveValidParent(subtype4Iid, subtype3Iid, SubtypeLevel.Subtype4);
					})
				.WithMessage($"{{PropertyValue}} is not a valid {PatchIssueFieldPaths.ProductSubType4Item}.")
					.When(x => x.Value is not null, ApplyConditionTo.CurrentValidator)

					.UserCanSeeEntityWithMessage(
						parent._restrictionsRepository,
						RestrictedEntityType.SubType4,
						$"{{PropertyValue}} is not a valid {PatchIssueFieldPaths.ProductSubType4Item}.")
					.When(x => x.Value is not null, ApplyConditionTo.CurrentValidator);
		}
	}

}
