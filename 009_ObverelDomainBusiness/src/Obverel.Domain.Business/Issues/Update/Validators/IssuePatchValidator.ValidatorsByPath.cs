/*
 * Chooses and builds the FluentValidation validator for each patch operation in an issue update
 * request, and holds checks shared across those operations. GetValidator matches an operation to a
 * patch definition and index segment through PatchHelpers. GetOperationValidator then looks up the
 * definition's PatchType in the factory dictionary that DefineValidators fills, and builds a new
 * validator from it. DefineValidators must run before any lookup, because _patchValidators is
 * assigned only there. ValidateRelatedOption checks that, when an issue type or subtype level is
 * set, each later level is sent too. Nested validators take the parent to reach its repository and
 * label translator.
 */
using FluentValidation;
using Obverel.Domain.Business.FluentValidationUtilities.CustomValidators;
using Obverel.Domain.Business.FluentValidationUtilities;
using Obverel.Domain.Business.Issues.Update.Validators;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Patch;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Encoding;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue.Update;
using Obverel.Domain.Models.Patch;
using Obverel.Domain.Models.Issue;

namespace Obverel.Domain.Business.Issues.Update.Validators;

public partial class IssuePatchValidator : AbstractValidator<PatchIssueRequest>
{
    /// <summary>
    /// Factories rather than shared instances, so every operation gets a fresh validator bound to
    /// the current request and index segment. Fixed fields are keyed by their nameof name;
    /// user-defined fields are keyed by UserDefined, an underscore and the kind. No factory here
    /// reads the definition argument, and only user-defined validators take the index. The
    /// collection initializer calls Add, so a repeated key throws when this runs.
    /// </summary>
    private void DefineValidators() => _patchValidators = new Dictionary<string, Func<PatchDefinition, PatchIssueRequest, string, IValidator<PatchRequest>>>
    {
        { nameof(PatchIssueFieldPaths.Subject), (definition, request, index) => new SubjectValidator() },
        { nameof(PatchIssueFieldPaths.Solution), (definition, request, index) => new SolutionValidator(this, request) },
        { nameof(PatchIssueFieldPaths.AssignedToUser), (definition, request, index) => new AssignedToValidator(this) },
        { nameof(PatchIssueFieldPaths.NextActionUser), (definition, request, index) => new NextActionValidator(this) },
        { nameof(PatchIssueFieldPaths.SubmittedByUser), (definition, request, index) => new SubmitterValidator(this) },
        { nameof(PatchIssueFieldPaths.TargetDate), (definition, request, index) => new TargetDateValidator(this) },
        { nameof(PatchIssueFieldPaths.RequiredByDate), (definition, request, index) => new RequiredByDateValidator(this) },
        { nameof(PatchIssueFieldPaths.Cause), (definition, request, index) => new CauseValidator(this, request) },
        { nameof(PatchIssueFieldPaths.Class), (definition, request, index) => new ClassValidator(this) },
        { nameof(PatchIssueFieldPaths.ConfigItem), (definition, request, index) => new ConfigurationItemValidator(this) },
        { nameof(PatchIssueFieldPaths.IssueType), (definition, request, index) => new IssueTypeValidator(this) },
        { nameof(PatchIssueFieldPaths.SubType1), (definition, request, index) => new Subtype1Validator(this, request) },
        { nameof(PatchIssueFieldPaths.SubType2), (definition, request, index) => new Subtype2Validator(this, request) },
        { nameof(PatchIssueFieldPaths.SubType3), (definition, request, index) => new Subtype3Validator(this, request) },
        { nameof(PatchIssueFieldPaths.SubType4), (definition, request, index) => new Subtype4Validator(this, request) },
        { nameof(PatchIssueFieldPaths.Location), (definition, request, index) => new LocationValidator(this) },
        { nameof(PatchIssueFieldPaths.Organization), (definition, request, index) => new OrganizationValidator(this, request) },
        { nameof(PatchIssueFieldPaths.Priority), (definition, request, index) => new PriorityValidator(this) },
        { nameof(PatchIssueFieldPaths.Project), (definition, request, index) => new ProjectValidator(this) },
        { nameof(PatchIssueFieldPaths.ResponsibleDepartment), (definition, request, index) => new ResponsibleDepartmentValidator(this) },
        { nameof(PatchIssueFieldPaths.Substatus), (definition, request, index) => new SubstatusValidator(this) },
        { nameof(PatchIssueFieldPaths.CustomRecordField1), (definition, request, index) => new CustomRecordFieldValidator(this, PatchIssueFieldPaths.CustomRecordField1) },
        { nameof(PatchIssueFieldPaths.CustomRecordField2), (definition, request, index) =>new CustomRecordFieldValidator(this, PatchIssueFieldPaths.CustomRecordField2) },
        { nameof(PatchIssueFieldPaths.CustomRecordField3), (definition, request, index) => new CustomRecordFieldValidator(this, PatchIssueFieldPaths.CustomRecordField3) },
        { nameof(PatchIssueFieldPaths.CustomRecordField4), (definition, request, index) => new CustomRecordFieldValidator(this, PatchIssueFieldPaths.CustomRecordField4) },
        { nameof(PatchIssueFieldPaths.CustomRecordField5), (definition, request, index) => new CustomRecordFieldValidator(this, PatchIssueFieldPaths.CustomRecordField5) },
        { PatchIssueFieldPaths.UserDefined + "_" + PatchIssueUdFieldPaths.Text, (definition, request, index) => new UserDefinedTextValidator(this, index) },
        { PatchIssueFieldPaths.UserDefined + "_" + PatchIssueUdFieldPaths.LargeText, (definition, request, index) => new UserDefinedLargeTextValidator(this, index) },
        { PatchIssueFieldPaths.UserDefined + "_" + PatchIssueUdFieldPaths.List, (definition, request, index) => new UserDefinedListValidator(this, index) },
        { PatchIssueFieldPaths.UserDefined + "_" + PatchIssueUdFieldPaths.Date, (definition, request, index) => new UserDefinedDateValidator(this, index) },
        { PatchIssueFieldPaths.UserDefined + "_" + PatchIssueUdFieldPaths.Number, (definition, request, index) => new UserDefinedNumberValidator(this, index) },
        { PatchIssueFieldPaths.UserDefined + "_" + PatchIssueUdFieldPaths.Decimal, (definition, request, index) => new UserDefinedDecimalValidator(this, index) },
        { PatchIssueFieldPaths.UserDefined + "_" + PatchIssueUdFieldPaths.YesNo, (definition, request, index) => new UserDefinedYesNoValidator(this, index) },
        { PatchIssueFieldPaths.UserDefined + "_" + PatchIssueUdFieldPaths.Hyperlink, (definition, request, index) => new UserDefinedHyperlinkValidator(this, index) },
        { PatchIssueFieldPaths.UserDefined + "_" + PatchIssueUdFieldPaths.AssociatedIssue, (definition, request, index) => new UserDefinedAssociatedIssueValidator(this, index) },
        { PatchIssueFieldPaths.UserDefined + "_" + PatchIssueUdFieldPaths.MultiSelect, (definition, request, index) => new UserDefinedMultiSelectValidator(this, index) },
        { nameof(PatchIssueFieldPaths.Asset), (definition, request, index) => new AssetValidator(this) },
        { nameof(PatchIssueFieldPaths.IsFirstCallResolution), (definition, request, index) => new FirstCallResolutionValidator(this, request) },
        { nameof(PatchIssueFieldPaths.FirstResponseTime), (definition, request, index) => new FirstResponseTimeValidator(this, request) },
        { nameof(PatchIssueFieldPaths.Severity), (definition, request, index) => new SeverityValidator(this) },
    };

    private IValidator<PatchRequest> GetOperationValidator(PatchDefinition definition, PatchIssueRequest request,
        string indexSegment)
    {
        // The dictionary uses the default string comparer, so PatchType must match a key exactly,
        // including case.
        if (_patchValidators.TryGetValue(definition.PatchType, out var func))
            return func(definition, request, indexSegment);

        // An InlineValidator with no rules passes everything, so an operation whose type has no
        // factory is not checked here.
        return new InlineValidator<PatchRequest>();
    }

    private async Task<bool> DoesIssueExist(int issueNumber)
    {
        // Wraps the number in a one-element list so the batch existence check answers for a single
        // issue.
        return await _issueRepository.DoAllExist(new List<int> { issueNumber });
    }

    private async Task<bool> IssueExists(int issueNumber)
    {
        return await DoesIssueExist(issueNumber);
    }

    private async Task ValidateRelatedOption(PatchIssueRequest request, ValidationContext<PatchIssueRequest> context,
        CancellationToken token)
    {
        // Only IsSubTypes1Enabled is read from this state; it is fetched again on every call.
        var applicationState = await _applicationParameterInteractor.GetApplicationFeatureState();
        // Order matters: each entry is treated as depending on every entry before it.
        var requiredContextDependency = new[] {
            nameof(PatchIssueFieldPaths.IssueType),
            nameof(PatchIssueFieldPaths.SubType1),
            nameof(PatchIssueFieldPaths.SubType2),
            nameof(PatchIssueFieldPaths.SubType3),
            nameof(PatchIssueFieldPaths.SubType4)
        };
        // First throws if any of these five paths has no operation, so the request must carry all
        // of them. A path counts as set when its value is not null.
        var requiredContextDependencyState = requiredContextDependency.ToDictionary(
            path => path,
            path => request.Operations.First(x => x.Path == path).Value != null);
        // Example: IssueType set, SubType1 null, SubType2 set, SubType3 and SubType4 null. From
        // IssueType, failures are added for SubType1, SubType3 and SubType4. From SubType2,
        // SubType3 and SubType4 fail again. A level can therefore get one failure for each set
        // level before it.
        for (var priorIndex = 0; priorIndex < requiredContextDependency.Length; priorIndex++)
            if (requiredContextDependencyState[requiredContextDependency[priorIndex]])
                for (var currentIndex = priorIndex + 1;
                    currentIndex < requiredContextDependency.Length;
                    currentIndex++)
                {
                    var subsequentPath = requiredContextDependency[currentIndex];
                    // When subtypes are disabled, every inner loop ends at once, so this method
                    // never adds a failure.
                    if (!applicationState.IsSubTypes1Enabled) break;
                    if (requiredContextDependencyState[subsequentPath] == false)
                    {
                        var priorDependency = requiredContextDependency[priorIndex];
                        var dependency = requiredContextDependency[currentIndex];
                        // The failure is keyed by the dependent path, so it is reported against
                        // the level that was left out.
                        context.AddFailure(dependency,
                            dependency + " must be set to a valid value or cleared when " + priorDependency +
                            " is changed.");
                    }
                }
    }

    private IValidator<PatchRequest> GetValidator(PatchIssueRequest request, PatchRequest operation)
    {
        // Resolves the operation against the static definition table, which also yields the index
        // segment used by user-defined fields. An unresolved operation gets the empty validator
        // below, so it passes this step.
        if (PatchHelpers.TryGetDefinition(operation, PatchIssueRequest.Definitions, out var definition,
                out var indexSegment))
            return GetOperationValidator(definition, request, indexSegment);
        return new InlineValidator<PatchRequest>();
    }

    #region Subvalidators

    // Subject is required and limited to 255 characters
    private class SubjectValidator : AbstractValidator<PatchRequest>
    {
        public SubjectValidator()
        {
            // IsNotNullOrWhiteSpace and MinimumLength keep their own default messages. The custom
            // message below applies only to the length check after encoding.
            var rule = RuleFor(x => x.StringValue).IsNotNullOrWhiteSpace().MinimumLength(1);

            // Length is counted after HTML encoding, so characters that expand when encoded use up
            // more of the 255 limit.
            rule.MaximumLengthWhenEncoded(255, LegacyEncoding.StringAsHtml).WithMessage(
                "Subject must be between 1 and 255 characters.");
        }
    }

    // Solution can only be modified when the issue is closed
    private class SolutionValidator : AbstractValidator<PatchRequest>
    {
        public SolutionValidator(IssuePatchValidator parent, PatchIssueRequest request)
        {
            // Cascade Stop on this rule chain means that, while the issue is open, the length
            // check further down is skipped after the first failure.
            var rule = RuleFor(x => x.StringValue).Cascade(CascadeMode.Stop)
                .MustAsync(async (patchRequest, solution, context, token) =>
                {
                    // Loads the issue by the request's number each time the rule runs. The value
                    // passes only when the issue is not open.
                    var issue = await parent._issueRepository.GetIssue(request.IssueNumber);
                    return !issue.IsOpen;
                })
                .WithMessageAsync(async () =>
                {
                    // Translations must be set up before TranslateLabels is called. The doubled
                    // braces produce a literal {custom.issue.label} placeholder for the translator
                    // to replace.
                    await parent._labelTranslator.SetupTranslations();
                    return parent._labelTranslator.TranslateLabels(
                        $"{PatchIssueFieldPaths.Solution} can only be modified when the {{custom.issue.label}} is closed.");
                });

            // The 4000 limit is counted after apostrophes are doubled and the text is
            // HTML-encoded, so the stored length and not the raw input decides the result.
            rule.MaximumLengthWhenEncoded(4000, LegacyEncoding.StringAsDoubledApostropheHtml)
                .WithMessage($"After encoding, {PatchIssueFieldPaths.Solution} must be 4000 characters or fewer.");
        }
    }

    #endregion
}
