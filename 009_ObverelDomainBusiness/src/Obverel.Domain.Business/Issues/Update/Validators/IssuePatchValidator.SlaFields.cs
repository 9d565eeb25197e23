/*
 * Nested validators inside IssuePatchValidator check single patch operations on the SLA fields of
 * an issue. Each is built with the parent validator so it can use the parent's private claims
 * authorizer and repositories. The first-call-resolution and first-response-time validators also
 * take the whole issue request, because the issue number lives there and not on the single patch
 * operation. Every rule chain uses stop cascade, so the feature check runs first and a failure
 * there skips the later checks. Severity changes also need an authorized user and, when nonzero, a
 * severity id that exists.
 */
using FluentValidation;
using Obverel.Domain.Business.FluentValidationUtilities.CustomValidators;
using Obverel.Domain.Business.Issues.Interfaces;
using Obverel.Domain.Business.Issues.Update.Models;
using Obverel.Domain.Business.Patch;
using Obverel.Domain.Business.Users;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.Issue.Create;
using Obverel.Domain.Models.Issue.Update;
using Obverel.Domain.Models.IssueForm;
using Obverel.Domain.Models.Patch;
using Obverel.Domain.Transactions;

namespace Obverel.Domain.Business.Issues.Update.Validators
{
    public partial class IssuePatchValidator : AbstractValidator<PatchIssueRequest>
    {
        /// <summary>
        /// Checks a patch of the first-call-resolution flag: the SLA first-call-resolution feature
        /// must be enabled, and the issue must have an SLA applied.
        /// </summary>
        private class FirstCallResolutionValidator : AbstractValidator<PatchRequest>
        {
            /// <summary>
            /// The request is captured so the async rule can read its IssueNumber when validation
            /// runs.
            /// </summary>
            public FirstCallResolutionValidator(
                IssuePatchValidator parent,
                 PatchIssueRequest request)
            {

                // The name set here is used in failure messages instead of the property name
                // BoolValue.
                RuleFor(x => x.BoolValue)
                   .Cascade(CascadeMode.Stop)
                    .FeatureIsEnabled(
                    requiredFeature: "SLAs",
                    featureCheck: async () =>
                        await parent._claimsAuthorizer.AreFeaturesRequiredByClaimEnabled(AuthorizationClaim.SLAsFirstCallResolutionUse))
                    .WithName(nameof(PatchIssueFieldPaths.IsFirstCallResolution))
                    .MustAsync(async (PatchRequest patchRequest, bool isFirstCallResolution, ValidationContext<PatchRequest> context, CancellationToken token) =>
                    {
                        // Is there an applied SLA? If no, validation fails.
                        var appliedSlaForIssue = await parent._issueSlaRepository.GetCurrentAppliedSlaId(
                            request.IssueNumber);
                        // A default id from the repository is taken to mean no SLA is applied, so
                        // any value of the flag, true or false, is rejected.
                        return appliedSlaForIssue != default;
                    })
                    .WithMessage($"{PatchIssueFieldPaths.IsFirstCallResolution} cannot be modified since there is no SLA applied.");
            }
        }

        /// <summary>
        /// Works like the first-call-resolution validator, but for the first-response date, under
        /// the SLA first-response claim.
        /// </summary>
        private class FirstResponseTimeValidator : AbstractValidator<PatchRequest>
        {
            public FirstResponseTimeValidator(
                IssuePatchValidator parent,
                PatchIssueRequest request)
            {   
                // The stop cascade means the repository lookup only runs once the feature check
                // has passed.
                RuleFor(x => x.DateValue)
                    .Cascade(CascadeMode.Stop)
                    .FeatureIsEnabled(
                        requiredFeature: "SLAs",
                        featureCheck: async () =>
                            await parent._claimsAuthorizer.AreFeaturesRequiredByClaimEnabled(AuthorizationClaim.SLAsFirstResponseUse))
                    .WithName(nameof(PatchIssueFieldPaths.FirstResponseTime))
                    .MustAsync(async (PatchRequest patchRequest, System.DateTime firstResponseTime, ValidationContext<PatchRequest> context, CancellationToken token) =>
                    {
                        // Is there an applied SLA? If no, validation fails.
                        var appliedSlaForIssue = await parent._issueSlaRepository.GetCurrentAppliedSlaId(
                            request.IssueNumber);
                        // As above, a default id means no SLA is applied, so the date patch fails
                        // whatever its value.
                        return appliedSlaForIssue != default;
                    })
                    .WithMessage($"{PatchIssueFieldPaths.FirstResponseTime} cannot be modified since there is no SLA applied.");
            }
        }

        private class SeverityValidator : AbstractValidator<PatchRequest>
        {
            /// <summary>
            /// Needs no issue request, because none of its checks depends on the issue number.
            /// </summary>
            public SeverityValidator(
                IssuePatchValidator parent)
            {
                // Order matters: feature gate, then user authorization, then severity existence,
                // each skipped after the first failure.
                RuleFor(x => x.IntValue)
                    .Cascade(CascadeMode.Stop)
                    // Feature Enabled Required Claim
                    .FeatureIsEnabled(
                    requiredFeature: "SLAs",
                    featureCheck: async () =>
                        await parent._claimsAuthorizer.AreFeaturesRequiredByClaimEnabled(AuthorizationClaim.SLAsEscalationSeverityUse))
                    .WithName(nameof(PatchIssueFieldPaths.Severity))
                    // Authorized to set? => Authorize(AuthorizationClaim.SLAsEscalationSeverityUse, initiatingUser)
                    .MustAsync(async (PatchRequest patchRequest, int severityIid, ValidationContext<PatchRequest> context, CancellationToken cancellationToken) =>
                    {
                        // The caller must store the user under "initiatingUser" before validating,
                        // or the dictionary lookup throws; the as cast gives null if the stored
                        // object is not an IUserIds.
                        var initiatingUser = context.RootContextData["initiatingUser"] as IUserIds;
                        // The authorization result decides the rule even for a zero severity,
                        // since the When below applies only to the existence check.
                        return await parent._claimsAuthorizer
                            .Authorize(AuthorizationClaim.SLAsEscalationSeverityUse, initiatingUser);
                    })
                    .WithMessage($"User is not authorized to set {PatchIssueFieldPaths.Severity}.")
                    // The int value is a valid Severity
                    .DoesExistWithCustomMessage(async (int severityIid) =>
                        await parent._issueCreateRepositoryWrapper.DoesSeverityExist(severityIid),
                        $"{{PropertyValue}} is not a valid {PatchIssueFieldPaths.Severity}.")
                    // Only validate if the value is set
                    .When(x => x.IntValue != default, ApplyConditionTo.CurrentValidator);
            }
        }
    }
}
