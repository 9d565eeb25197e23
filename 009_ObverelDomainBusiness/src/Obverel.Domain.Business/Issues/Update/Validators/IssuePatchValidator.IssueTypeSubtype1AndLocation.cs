/*
 * Validates single patch operations for three issue fields (subtype 1, issue type and location),
 * each with one rule on the operation's integer value. The rules reach repositories, authorizers
 * and the translator through the parent validator passed in. CascadeMode.Stop makes the first
 * failing check end the chain, and the error message names the field path. The subtype 1 and
 * location rules read "initiatingUser" from the root context data, so the caller has to store it
 * there before validation runs.
 */
using FluentValidation;
using Obverel.Domain.Business.FluentValidationUtilities;
using Obverel.Domain.Business.FluentValidationUtilities.CustomValidators;
using Obverel.Domain.Business.Patch;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Common.Translation;
using Obverel.Domain.Common.Translation.Interfaces;
using Obverel.Domain.DataAccess.Repository.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.Issue.Update;
using Obverel.Domain.Models.Restrictions;
using Obverel.Domain.Models.Subtypes;
using Obverel.Domain.Models.Translation;

namespace Obverel.Domain.Business.Issues.Update.Validators;

/// <summary>
/// A general validator for received patch entities.
/// </summary>
/// <remarks>
/// We need to provide a general validator aside from type specific validators because some values, such as a field path, 
/// are only sent through the request, meaning that if a type specific validator receives a request and the field path is for another type
/// and that other type has failing rules, the request will appear to be failing.
/// </remarks>
public partial class IssuePatchValidator : AbstractValidator<PatchIssueRequest>
{
    /// <summary>
    /// A validator for Subtype1.
    /// </summary>
    private class Subtype1Validator : AbstractValidator<PatchRequest>
    {
        /// <summary>
        /// Besides the parent, this takes the whole request, because whether a subtype fits depends
        /// on any issue type set by other operations in the same patch.
        /// </summary>
        public Subtype1Validator(IssuePatchValidator parent, PatchIssueRequest request)
        {
            // The feature check always runs. The existence, parent and visibility checks each
            // carry their own condition, so they run only when Value is not null;
            // ApplyConditionTo.CurrentValidator limits each When to the check just before it.
            RuleFor(x => x.IntValue)
                .Cascade(CascadeMode.Stop)
                .FeatureIsEnabled(
                    async () => await parent._claimsAuthorizer.AreFeaturesRequiredByClaimEnabled(AuthorizationClaim.LSSubtype1), "Subtype 1")
                .WithName("SubType1")
                .DoesExistWithCustomMessage(
                    async (int subtype1Iid)
                        => await parent._issueCreateRepositoryWrapper
                            .DoesSubtypeExist(subtype1Iid, SubtypeLevel.One),
                    $"{{PropertyValue}} is not a valid {PatchIssueFieldPaths.Subtype1}.")
                .When(x => x.Value != null, ApplyConditionTo.CurrentValidator)
                .MustAsync(async (PatchRequest patchRequest, int subtype1Iid, ValidationContext<PatchRequest> context, CancellationToken token) =>
            {
                // The indexer throws if the key is missing, and "as" yields null if the stored
                // object is not an IUserIds.
                var initiatingUser = context.RootContextData["initiatingUser"] as IUserIds;

                // This uses the first operation whose path resolves to a definition with PatchType
                // "IssueType", so an issue type set in this patch takes precedence over the stored
                // one. For example, a patch setting issue type 7 and subtype 12 checks 12 against
                // 7.
                var issueTypeId = request.Operations.FirstOrDefault(x => PatchHelpers.TryGetDefinition(x, PatchIssueRequest.Definitions, out var definition, out _) && definition.PatchType == "IssueType")
                            ?.IntValue;
                // If we did not modify the issue type in this request, check the database for the issue to get the issue type iid for validation.
                if (issueTypeId == null)
                {
                    // Falls back to the cached issue, looked up by the request's issue number for
                    // the initiating user.
                    var issue = await parent._patchIssueWrappers.GetIssueFromCache(request.IssueNumber, initiatingUser);
                    // A missing issue or issue type gives 0, so the parent check then runs against
                    // issue type 0 and does not throw.
                    issueTypeId = issue?.IssueType?.Iid ?? 0;
                }

                // .Value is safe here because both branches above leave issueTypeId set.
                return await parent._issueCreateRepositoryWrapper.DoesSubtypeHaveValidParent(subtype1Iid, issueTypeId.Value, SubtypeLevel.One);
            })
                .WithMessage($"{{PropertyValue}} is not a valid {PatchIssueFieldPaths.Subtype1}.")
                .When(x => x.Value != null, ApplyConditionTo.CurrentValidator)
                .UserCanSeeEntityWithMessage(parent._restrictionsRepository, RestrictedEntityType.SubType1, $"{{PropertyValue}} is not a valid {PatchIssueFieldPaths.Subtype1}.")
                .When(x => x.Value != null, ApplyConditionTo.CurrentValidator);
        }
    }

    /// <summary>
    /// A general validator for issue type.
    /// </summary>
    private class IssueTypeValidator : AbstractValidator<PatchRequest>
    {
        public IssueTypeValidator(IssuePatchValidator parent)
        {
            // GreaterThan(0) fails on zero or negative values and the cascade stops there, so the
            // existence and visibility checks only ever see positive values.
            RuleFor(x => x.IntValue)
                .Cascade(CascadeMode.Stop)
                .GreaterThan(0)
                    .WithMessage($"{PatchIssueFieldPaths.IssueType} must be a positive integer.")
                .DoesExistWithCustomMessage(async (issueTypeIid) 
                    => await parent._issueCreateRepositoryWrapper.DoesIssueTypeExist(issueTypeIid),
                    $"{{PropertyValue}} is not a valid {PatchIssueFieldPaths.IssueType}.")
                .When(x => x.IntValue != 0, ApplyConditionTo.CurrentValidator)
                .UserCanSeeEntityWithMessage(parent._restrictionsRepository, RestrictedEntityType.IssueType, $"{{PropertyValue}} is not a valid {PatchIssueFieldPaths.IssueType}.")
                .When(x => x.IntValue != 0, ApplyConditionTo.CurrentValidator);
        }
    }

    /// <summary>
    /// A general validator for locations.
    /// </summary>
    private class LocationValidator : AbstractValidator<PatchRequest>
    {
        public LocationValidator(IssuePatchValidator parent)
        {
            // Unlike subtype 1, these conditions test IntValue against 0, so a zero location skips
            // the existence and authorization checks but still gets the feature check.
            RuleFor(x => x.IntValue)
                .Cascade(CascadeMode.Stop)
                    .FeatureIsEnabledAsync(
                        async () => await parent._claimsAuthorizer.AreFeaturesRequiredByClaimEnabled(AuthorizationClaim.LSLocations),
                        async () =>
                        {
                            // Translations must be loaded before the placeholder label can be
                            // translated for the disabled-feature message.
                            await ((ILabelTranslator)parent._labelTranslator).SetupTranslations();
                            return ((ILabelTranslator)parent._labelTranslator).TranslateLabels("{custom.locations.menu.label}");
                        })
                .WithName("Location")
                    .DoesExistWithCustomMessage(async (locationIid) 
                        => await parent._issueCreateRepositoryWrapper.DoesLocationExist(locationIid),
                        $"{{PropertyValue}} is not a valid {PatchIssueFieldPaths.Location}.")
                .When(x => x.IntValue != 0, ApplyConditionTo.CurrentValidator)
                .MustAsync(async (PatchRequest patchRequest, int locationIid, ValidationContext<PatchRequest> context, CancellationToken token) =>
                {
                    var initiatingUser = context.RootContextData["initiatingUser"] as IUserIds;
                    // Passes only when the initiating user holds the ViewLocations claim for this
                    // location, whose id is passed as a string.
                    return await parent._entityClaimsAuthorizer.Authorize(EntityType.Location, EntityClaim.ViewLocations, locationIid.ToString(), initiatingUser);
                })
                .WithMessage($"{{PropertyValue}} is not a valid {PatchIssueFieldPaths.Location}.")
                .When(x => x.IntValue != 0, ApplyConditionTo.CurrentValidator);
        }
    }
}
