/*
 * Dispatches each operation of an issue patch to a validator factory keyed by the operation's
 * PatchType. Each validator is built from the definition, the whole request and the path's index
 * segment. Operations with no definition, or with no factory for their type, are skipped. Each
 * operation gets its own validation context, seeded with the outer root context data. Every
 * failure is copied into the outer context.
 */
using FluentValidation;
using Obverel.Domain.Business.Issues.Update.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Patch;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.Create.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.UserDefined.Interfaces;
using Obverel.Domain.DataAccess.Repository.UserDefined.Issue.ListItems.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.Patch;

namespace Obverel.Domain.Business.Issues.Update.Validators;

/// <summary>
/// Validates each operation of an issue patch with the validator that <see cref="IssuePatchValidator"/> defines for its
/// patch type, and adds their failures to the issue patch's validation.
/// </summary>
public class PatchValidator(
    IDictionary<string, Func<PatchDefinition, PatchIssueRequest, string, IValidator<PatchRequest>>> patchValidators,
    IApplicationParameterInteractor applicationParameterInteractor,
    IUserDefinedFieldsRepository userDefinedFieldsRepository,
    IUdfListItemsRepository userDefinedFieldListItemsRepository,
    ICustomScreenRepository issueFormRepository,
    IPatchIssueWrappers patchIssueWrappers,
    IIssueSlaRepository issueSlaRepository)
{
    public async Task ValidateAsync(PatchIssueRequest request, ValidationContext<PatchIssueRequest> context)
    {
        foreach (var operation in request.Operations ?? [])
        {
            if (!PatchHelpers.TryGetDefinition(operation, PatchIssueRequest.Definitions, out var definition, out var indexSegment)
                || !patchValidators.TryGetValue(definition!.PatchType, out var createValidator))
            {
                continue;
            }

            // A separate context per operation keeps each validator focused on that one operation.
            var operationContext = new ValidationContext<PatchRequest>(operation);
            // Copying the root data lets inner validators read entries such as "initiatingUser".
            // Their indexer reads would otherwise fail on a missing key.
            foreach (var item in context.RootContextData)
            {
                operationContext.RootContextData[item.Key] = item.Value;
            }

            // A new validator is built for every operation, so it can depend on that operation's
            // definition and index segment.
            var result = await createValidator(definition, request, indexSegment!).ValidateAsync(operationContext);
            foreach (var failure in result.Errors)
            {
                // Failures keep the property names the inner validator gave them.
                context.AddFailure(failure);
            }
        }
    }
}
