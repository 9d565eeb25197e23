/*
 * Validates patch operations that set an issue's level-3 or level-2 subtype, as nested validators
 * that reach the outer validator's services through a parent reference. Each rule stops at its
 * first failure. It checks, in order, that the feature is enabled, that the subtype exists, that
 * it sits under the right parent subtype, and that the user may see it. The last three checks are
 * skipped when the operation's Value is null. The parent is taken from a sibling operation in the
 * same request if there is one, otherwise from the cached issue.
 */
using System.Linq;
using FluentValidation;
using Obverel.Domain.Business.FluentValidationUtilities.CustomValidators;
using Obverel.Domain.Business.Patch;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Issue.Update;
using Obverel.Domain.Models.Restrictions;
using Obverel.Domain.Models.Subtypes;
using Obverel.Domain.Models.Issue;

namespace Obverel.Domain.Business.Issues.Update.Validators;

public partial class IssuePatchValidator : AbstractValidator<PatchIssueRequest>
{
    #region SubtypeLevel4

    private partial class Subtype4Validator : AbstractValidator<PatchRequest>
    {
    }

    #endregion




    #region SubtypeLevel3

    /// <summary>
    /// Checks one operation's IntValue as a level-3 subtype id.
    /// </summary>
    private class Subtype3Validator : AbstractValidator<PatchRequest>
    {
        /// <summary>
        /// The whole request is captured so the parent check can read the other operations in the
        /// same patch.
        /// </summary>
        public Subtype3Validator(IssuePatchValidator parent, PatchIssueRequest request)
        {
            // The stop cascade means the repository lookups only run after the feature check
            // passes, and the parent check only runs for an id that exists.
            RuleFor(x => x.IntValue)
                    .Cascade(CascadeMode.Stop)
                .FeatureIsEnabled(
                    async () => await parent._claimsAuthorizer.AreFeaturesRequiredByClaimEnabled(
                        AuthorizationClaim.SubType3),
                    "Subtype 3")
                .WithName("SubType3")
                    .DoesExistWithCustomMessage(async (subtype3Iid) => 
                        await parent._issueCreateRepositoryWrapper.DoesSubtypeExist(subtype3Iid, SubtypeLevel.Level3), $"{{PropertyValue}} is not a valid {PatchIssueFieldPaths.SubTypeLevelThreeId}.")
                    .When(x => x.Value is not null, ApplyConditionTo.CurrentValidator)
                .MustAsync(async (patchRequest, subtype3Iid, context, token) =>
                {
                    // An as-cast gives null rather than throwing when the stored entry is not an
                    // IUserIds.
                    IUserIds initiatingUser = context.RootContextData["initiatingUser"] as IUserIds;
                    
                    // Parent resolution example: if another operation in this request sets
                    // SubType2 to 7, then 7 is used. With no such operation, the cached issue's
                    // SubType2 Iid is used. If that is also missing, or the sibling operation's
                    // IntValue is null, 0 is used.
                    int subtype2Iid = request.Operations
                        .FirstOrDefault(x =>
                            PatchHelpers.TryGetDefinition(x, PatchIssueRequest.Definitions, out var definition, out _)
                            && definition.PatchType == "SubType2")
                        ?.IntValue // possibly doing patches all at once.
                        ?? (
                            await parent._patchIssueWrappers.GetIssueFromCache(request.IssueNumber, initiatingUser)
                            )
                            ?.SubType2
                            ?.Iid
                        ?? 0;

                    // The level passed is the child's own level, Level3, not the parent's.
                    return await parent._issueCreateRepositoryWrapper.DoesSubtypeHaveValidParent(subtype3Iid, subtype2Iid, SubtypeLevel.Level3);
                })
                    .WithMessage($"{{PropertyValue}} is not a valid {PatchIssueFieldPaths.SubTypeLevelThreeId}.")
                .When(x => x.Value is not null, ApplyConditionTo.CurrentValidator)
                    .UserCanSeeEntityWithMessage(parent._restrictionsRepository, RestrictedEntityType.SubType3, $"{{PropertyValue}} is not a valid {PatchIssueFieldPaths.SubTypeLevelThreeId}.")
                .When(x => x.Value is not null, ApplyConditionTo.CurrentValidator);
        }
    }

    #endregion


    #region SubtypeLevel2


    /// <summary>
    /// Same checks as the level-3 validator, one level up, with SubType1 as the parent.
    /// </summary>
    private class Subtype2Validator : AbstractValidator<PatchRequest>
    {
        /// <summary>
        /// The request is needed so a SubType1 change in the same patch can serve as the parent.
        /// </summary>
        public Subtype2Validator(IssuePatchValidator parent, PatchIssueRequest request)
        {
            // The check order matches the level-3 rule. A failure at any step ends the chain.
            RuleFor(x => x.IntValue)
                 .Cascade(CascadeMode.Stop)
                .FeatureIsEnabled(
                    async () => await parent._claimsAuthorizer.AreFeaturesRequiredByClaimEnabled(
                        AuthorizationClaim.SubType2),
                    "Subtype 2")
                .WithName("SubType2")
                    .DoesExistWithCustomMessage(async (subtype2Iid) =>
                        await parent._issueCreateRepositoryWrapper.DoesSubtypeExist(subtype2Iid, SubtypeLevel.Level2), $"{{PropertyValue}} is not a valid {PatchIssueFieldPaths.SubTypeLevelTwoId}.")
                    .When(x => x.Value is not null, ApplyConditionTo.CurrentValidator)
                .MustAsync(async (patchRequest, subtype2Iid, context, token) =>
                {
                    // The user is passed to the cache lookup, which may be used to fetch the
                    // issue.
                    IUserIds initiatingUser = context.RootContextData["initiatingUser"] as IUserIds;

                    // A SubType1 operation in the same request takes precedence over the issue's
                    // stored SubType1, so both values can change together. If neither is found,
                    // the id falls back to 0.
                    int subtype1Iid = request.Operations
                        .FirstOrDefault(x =>
                            PatchHelpers.TryGetDefinition(x, PatchIssueRequest.Definitions, out var definition, out _)
                            && definition.PatchType == "SubType1")
                        ?.IntValue // possibly doing patches all at once.
                        ?? (
                            await parent._patchIssueWrappers.GetIssueFromCache(request.IssueNumber, initiatingUser)
                            )
                            ?.SubType1
                            ?.Iid
                        ?? 0;

                    // Asks whether the level-2 id is a child of the resolved level-1 id.
                    return await parent._issueCreateRepositoryWrapper.DoesSubtypeHaveValidParent(subtype2Iid, subtype1Iid, SubtypeLevel.Level2);
                })     
                    .WithMessage($"{{PropertyValue}} is not a valid {PatchIssueFieldPaths.SubTypeLevelTwoId}.")
                .When(x => x.Value is not null, ApplyConditionTo.CurrentValidator)
                    .UserCanSeeEntityWithMessage(parent._restrictionsRepository, RestrictedEntityType.SubType2, $"{{PropertyValue}} is not a valid {PatchIssueFieldPaths.SubTypeLevelTwoId}.")
                .When(x => x.Value is not null, ApplyConditionTo.CurrentValidator);
        }
    }
    #endregion

}
