/*
 * Validator for a single patch operation. It applies only when the operation's definition has a
 * PatchType starting with "CustomRecordField" (ordinal, so case-sensitive). It then requires the
 * Issue_Edit_SetCustomRecordTable claim for the user stored under "initiatingUser" in the root
 * context data. The failure message names the operation path and passes through the label
 * translator.
 */
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Patch;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Common.Translation.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Issue;

namespace Obverel.Domain.Business.Issues.Update.Validators;

/// <summary>
/// Checks one patch operation on a custom record field (the dropdowns of the custom record tables) against the claim
/// to set those fields.
/// </summary>
public class CountrySubDropdownOperationClaimValidator : AbstractValidator<PatchRequest>
{
    public CountrySubDropdownOperationClaimValidator(ICachedClaimsAuthorizer claimsAuthorizer, ICachedLabelTranslator labelTranslator)
    {
        RuleFor(operation => operation)
            .MustAsync(async (operation, _, context, _) =>
                await claimsAuthorizer.Authorize(AuthorizationClaim.Issue_Edit_SetCustomRecordTable,
                    context.RootContextData["initiatingUser"] as IUserIds))
            .WithMessage(operation => labelTranslator.TranslateLabelsSync(
                $"User is not authorized to set {operation.Path} on this {{custom.label.issue}}."))
            .When(IsCustomRecordFieldOperation);
    }

    private static bool IsCustomRecordFieldOperation(PatchRequest operation)
    {
        // Operations whose path resolves to no definition are skipped by the When condition and
        // never checked.
        return PatchHelpers.TryGetDefinition(operation, PatchIssueRequest.Definitions, out var definition, out _)
               && definition!.PatchType.StartsWith("CustomRecordField", StringComparison.Ordinal);
    }
}
