/*
 * Custom asynchronous check for issue patch requests. Each operation's path is resolved to a patch
 * definition, and the definition's PatchType is looked up in a static map to find a claim. A
 * failure is added on the operation's path when the initiating user lacks that claim. Operations
 * with an unresolved path, or whose patch type is not in the map, pass this check. The initiating
 * user is read from the root context data under "initiatingUser", so the caller must put it there
 * before validating.
 */
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Patch;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.Create.Interfaces;
using Obverel.Domain.DataAccess.Repository.Users.Interfaces;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Issue;

namespace Obverel.Domain.Business.Issues.Update.Validators;

/// <summary>
/// Checks that the initiating user holds the claim to set each issue field that a patch changes.
/// </summary>
public class ClaimsValidator(
    ICachedClaimsAuthorizer claimsAuthorizer,
    IIssueCreateRepositoryWrapper issueCreateRepositoryWrapper,
    IEntityClaimsAuthorizer entityClaimsAuthorizer,
    IUserRestrictionsRepository restrictionsRepository,
    IOrganizationMembershipRepository organizationMembershipRepository)
{
    /// <summary>
    /// Keys are PatchType values, matched with the dictionary's default case-sensitive comparer. A
    /// patch type with no entry here is not claim-checked by this validator.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, AuthorizationClaim> ClaimsByPatchType = new Dictionary<string, AuthorizationClaim>
    {
        { "AssignedToUser", AuthorizationClaim.Issue_Edit_SetAssignedTo },
        { "NextActionUser", AuthorizationClaim.Issue_Edit_SetNextAction },
        { "SubmittedByUser", AuthorizationClaim.Issue_Edit_SetSubmitter },
        { "TargetDate", AuthorizationClaim.Issue_Edit_SetTargetDate },
        { "RequiredByDate", AuthorizationClaim.Issue_Edit_SetRequiredByDate },
        { "Cause", AuthorizationClaim.Issue_Edit_SetCause },
        { "Class", AuthorizationClaim.Issue_Edit_SetClass },
        { "ConfigItem", AuthorizationClaim.Issue_Edit_SetConfigItem },
        { "SubType1", AuthorizationClaim.Issue_Edit_SetSubType1 },
        { "SubType2", AuthorizationClaim.Issue_Edit_SetSubType2 },
        { "SubType3", AuthorizationClaim.Issue_Edit_SetSubType3 },
        { "SubType4", AuthorizationClaim.Issue_Edit_SetSubType4 },
        { "Priority", AuthorizationClaim.Issue_Edit_SetPriority },
        { "Project", AuthorizationClaim.Issue_Edit_SetProject },
        { "ResponsibleDepartment", AuthorizationClaim.Issue_Edit_SetResponsibleDepartment },
        { "Severity", AuthorizationClaim.Issue_Edit_SetSeverity },
        { "Substatus", AuthorizationClaim.Issue_Edit_SetSubstatus },
        { "Asset", AuthorizationClaim.Issue_Edit_SetAsset },
        { "IsFirstCallResolution", AuthorizationClaim.Issue_Edit_SetFirstCallResolution },
        { "FirstResponseTime", AuthorizationClaim.Issue_Edit_SetFirstResponseTime },
        { "UserDefined_AssociatedIssue", AuthorizationClaim.Issue_Edit_SetAssociatedIssueUdf },
    };

    public async Task ValidateAsync(PatchIssueRequest request, ValidationContext<PatchIssueRequest> context)
    {
        // If the entry is missing or of another type, `as` yields null, and null is passed on to
        // the authorizer.
        var initiatingUser = context.RootContextData["initiatingUser"] as IUserIds;

        // A null Operations list is treated as empty.
        foreach (var operation in request.Operations ?? [])
        {
            // The authorizer is only called for resolved, mapped types. Two operations of the same
            // type each call it.
            if (PatchHelpers.TryGetDefinition(operation, PatchIssueRequest.Definitions, out var definition, out _)
                && ClaimsByPatchType.TryGetValue(definition!.PatchType, out var claim)
                && !await claimsAuthorizer.Authorize(claim, initiatingUser))
            {
                // For a Priority operation the message reads "User is not authorized to set
                // Priority."
                context.AddFailure(operation.Path, $"User is not authorized to set {definition.PatchType}.");
            }
        }
    }
}
