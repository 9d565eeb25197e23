/*
 * Validates the integer value of an issue patch operation that sets a user-defined
 * associated-issue field, a user-defined multi-select list field, or the asset, using validators
 * nested in the partial IssuePatchValidator. Each nested validator runs one rule chain on IntValue
 * with stop cascade, so the first failing check ends the chain and skips the later repository and
 * authorization calls. The checks run in this order: the value is positive, the field exists, the
 * user may edit a private field, and then the value itself is valid or permitted. Repositories and
 * authorizers come from the parent, and the initiating user is read from the root context data
 * under "initiatingUser", which the caller must put there.
 */
using FluentValidation;
using Obverel.Domain.Business.FluentValidationUtilities;
using Obverel.Domain.Business.FluentValidationUtilities.CustomValidators;
using Obverel.Domain.Business.Issues.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Common.Interfaces;
using Obverel.Domain.Common.Translation.Interfaces;
using Obverel.Domain.DataAccess;
using Obverel.Domain.DataAccess.Repository.Issues.UserDefined.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.UserDefined.Issue.ListItems.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.Issue.Update;
using Obverel.Domain.Models.UserDefinedFields;
using Obverel.Domain.Models.UserDefinedFields.Issue;
using Obverel.Domain.Models.UserDefinedFields.Issue.ListItems;

namespace Obverel.Domain.Business.Issues.Update.Validators;
public partial class IssuePatchValidator : AbstractValidator<PatchIssueRequest>
{
	/// <summary>
	/// The index is the user-defined field id as text, taken from the patch path. It is parsed
	/// inside each check, so a bad index becomes a validation failure instead of an exception.
	/// </summary>
	private class UserDefinedAssociatedIssueValidator : AbstractValidator<PatchRequest>
	{
		public UserDefinedAssociatedIssueValidator (IssuePatchValidator parent, string index)
		{
			// ApplyConditionTo.CurrentValidator ties each When only to the validator just before
			// it. The positivity check and the final issue-existence check therefore apply only to
			// Replace, while the field-existence and private-field checks run for every operation.
			_ = RuleFor(x => x.IntValue)
				.Cascade(CascadeMode.Stop)
				.GreaterThan(0)
				.WithMessage($"{PatchIssueFieldPaths.UserDefinedValues}/{PatchIssueUdFieldPaths.UdfAssociatedIssues} value must be a positive integer.")
				.When(x => x.Op == PatchOperation.Replace, ApplyConditionTo.CurrentValidator)
				.MustAsync(async (PatchRequest request, int value, ValidationContext<PatchRequest> context, CancellationToken token) =>
				{
					// A non-numeric index such as "abc" fails with the not-a-valid-field message.
					// A numeric index must match a field whose type is AssociatedIssue.
					if (int.TryParse(index, out int iid))
					{
						IUserDefinedFieldsRepository repository = parent._userDefinedFieldsRepository;
						return await repository.DoesExist(new UserDefinedFieldFilter
						{
							Iid = new IntFilter { Type = IntMatchType.Equals, Values = new List<int> { iid } },
							KeyId = new EnumFilter<UdfType> { Type = EnumMatchType.Equals, Values = new List<UdfType> { UdfType.AssociatedIssue } },
						});
					}
					return false;
				})
				.WithMessage($"{index} is not a valid {PatchIssueFieldPaths.UserDefinedValues}/{PatchIssueUdFieldPaths.UdfAssociatedIssues} field.")
				.MustAsync(async (PatchRequest request, int value, ValidationContext<PatchRequest> context, CancellationToken token) =>
				{
					// Because of stop cascade, this runs only after the previous check has parsed
					// the same index, so the false branch is normally not reached.
					if (!int.TryParse(index, out int iid))
					{
						return false;
					}

					var accessor = parent._userDefinedFieldsRepository;

					AdvancedUserDefinedFieldRootFilter request2 = new()
					{
						Filter = new()
						{
							Iid = new IntFilter { Type = IntMatchType.Equals, Values = new List<int> { iid } },
							KeyId = new EnumFilter<UdfType> { Type = EnumMatchType.Equals, Values = new List<UdfType> { UdfType.AssociatedIssue } },
						}
					};

					// The search uses the same id and type filter as the existence check, and
					// FirstOrDefault takes the first match.
					ViewUserDefinedField? udf = (await accessor.Search(request2)).Items.FirstOrDefault();
					// If no field is found, the check passes, because existence is the previous
					// rule's job. A field that is not private also passes without calling the
					// authorizer. Only a private field needs the claim, checked for the initiating
					// user, which the as cast turns to null if the stored object is not an
					// IUserIds.
					return udf == null || udf.IsPrivate is false || await parent._claimsAuthorizer.Authorize(global::Obverel.Domain.Models.Authorization.AuthorizationClaim.Issue_Edit_SetPrivateUserDefinedField, context.RootContextData["initiatingUser"] as IUserIds);
				})
				.WithMessage($"User is not authorized to edit this User Defined Associated Issues Field ({index}).")
				.MustAsync(async (int x, CancellationToken cancellationToken) =>
				{
					var accessor = parent._issueRepository;
					// The patch value is the id of the issue to associate, so its existence is
					// checked against the issue repository.
					return await accessor.DoesExist(x);
				})
				.WithMessage("{PropertyValue} must be a valid Issue.")
				.When(x => x.Op == PatchOperation.Replace, ApplyConditionTo.CurrentValidator);
		}
	}

	/// <summary>
	/// This validator follows the same chain as the associated-issue validator, but the field must
	/// be a MultiSelectList field and the value must be a list item id.
	/// </summary>
	private class UserDefinedMultiSelectValidator : AbstractValidator<PatchRequest>
	{
		public UserDefinedMultiSelectValidator (IssuePatchValidator parent, string index)
		{
			_ = RuleFor(x => x.IntValue)
				.Cascade(CascadeMode.Stop)
				.GreaterThan(0)
				.WithMessage($"{PatchIssueFieldPaths.UserDefinedValues}/{PatchIssueUdFieldPaths.UdfMultiSelectList} value must be a positive integer.")
				.When(x => x.Op == PatchOperation.Replace, ApplyConditionTo.CurrentValidator)
				.MustAsync(async (PatchRequest request, int value, ValidationContext<PatchRequest> context, CancellationToken token) =>
				{
					if (int.TryParse(index, out int iid))
					{
						IUserDefinedFieldsRepository repository = parent._userDefinedFieldsRepository;
						return await repository.DoesExist(new UserDefinedFieldFilter
						{
							Iid = new IntFilter { Type = IntMatchType.Equals, Values = new List<int> { iid } },
							KeyId = new EnumFilter<UdfType> { Type = EnumMatchType.Equals, Values = new List<UdfType> { UdfType.MultiSelectList } },
						});
					}
					return false;
				})
				.WithMessage($"{index} is not a valid {PatchIssueFieldPaths.UserDefinedValues}/{PatchIssueUdFieldPaths.UdfMultiSelectList} field.")
				.MustAsync(async (PatchRequest request, int value, ValidationContext<PatchRequest> context, CancellationToken token) =>
				{
					if (!int.TryParse(index, out int iid))
					{
						return false;
					}

					var accessor = parent._userDefinedFieldsRepository;

					AdvancedUserDefinedFieldRootFilter request2 = new()
					{
						Filter = new()
						{
							Iid = new IntFilter { Type = IntMatchType.Equals, Values = new List<int> { iid } },
							KeyId = new EnumFilter<UdfType> { Type = EnumMatchType.Equals, Values = new List<UdfType> { UdfType.MultiSelectList } },
						}
					};


					ViewUserDefinedField? udf = (await accessor.Search(request2)).Items.FirstOrDefault();
					return udf == null || udf.IsPrivate is false || await parent._claimsAuthorizer.Authorize(global::Obverel.Domain.Models.Authorization.AuthorizationClaim.Issue_Edit_SetPrivateUserDefinedField, context.RootContextData["initiatingUser"] as IUserIds);
				})
				.WithMessage($"User is not authorized to edit this User Defined Multi-Select List Field ({index}).")
				.MustAsync(async (PatchRequest request, int listIid, ValidationContext<PatchRequest> context, CancellationToken token) =>
				{
					// The item is looked up by its own id alone. The filter does not include the
					// field index.
					var accessor = parent._userDefinedFieldListItemsRepository;
					return await accessor.DoesExist(new UdfListItemFilter
					{
						Iid = new IntFilter { Type = IntMatchType.Equals, Values = new List<int> { listIid } },
					});
				})
				.WithMessage($"{{PropertyValue}} is not a valid {PatchIssueFieldPaths.UserDefinedValues}/{PatchIssueUdFieldPaths.UdfMultiSelectList} value.")
				.When(x => x.Op == PatchOperation.Replace, ApplyConditionTo.CurrentValidator);
		}
	}

	/// <summary>
	/// The asset is a fixed issue property, so this validator takes no field index.
	/// </summary>
	private class AssetValidator : AbstractValidator<PatchRequest>
	{
		public AssetValidator (IssuePatchValidator parent)
		{
			// The order is: positive for Replace, the Asset Management feature enabled, the user
			// holding the set-asset claim, and then per-asset permission for a nonzero Replace.
			// The feature and claim checks have no When, so they run for every operation.
			_ = RuleFor(x => x.IntValue)
				.Cascade(CascadeMode.Stop)
				.GreaterThan(0)
				.WithMessage($"{PatchIssueFieldPaths.Asset} must be a positive integer.")
				.When(x => x.Op == PatchOperation.Replace, ApplyConditionTo.CurrentValidator)
				.FeatureIsEnabled(async () => await parent._claimsAuthorizer.AreFeaturesRequiredByClaimEnabled(global::Obverel.Domain.Models.Authorization.AuthorizationClaim.Issue_Edit_SetAsset), "Asset Management")
				.WithName("Asset")
				.MustAsync(async (PatchRequest request, int priorityIid, ValidationContext<PatchRequest> context, CancellationToken cancellationToken) =>
				{
					return await parent._claimsAuthorizer.Authorize(global::Obverel.Domain.Models.Authorization.AuthorizationClaim.Issue_Edit_SetAsset, context.RootContextData["initiatingUser"] as IUserIds);
				})
				.WithMessageAsync(async () =>
				{
					// Translations are loaded before TranslateLabels so that the
					// {custom.asset.label} placeholder can be resolved. This delegate runs only
					// when the claim check has failed.
					await parent._labelTranslator.SetupTranslations();
					return parent._labelTranslator.TranslateLabels("User is not authorized to set the {custom.asset.label}.");
				})
				.MustAsync(async (PatchRequest patchRequest, int assetIid, ValidationContext<PatchRequest> context, CancellationToken token) =>
				{
					IUserIds? initiatingUser = context.RootContextData["initiatingUser"] as IUserIds;
					// The per-entity check passes the asset id as a string, for example 42 becomes
					// "42", with the asset entity type and the set-asset entity claim.
					return await parent._entityClaimsAuthorizer.Authorize(global::Obverel.Domain.Models.Translation.EntityType.AssetManagement_Asset, global::Obverel.Domain.Models.Authorization.EntityClaim.Issue_Edit_SetAsset, assetIid.ToString(), initiatingUser);
				})
				.WithMessage($"{{PropertyValue}} is not a valid {PatchIssueFieldPaths.Asset}.")
				.When(x => x.Op == PatchOperation.Replace && x.IntValue != 0, ApplyConditionTo.CurrentValidator);
		}
	}
}
