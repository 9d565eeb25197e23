/*
 * Builds the FluentValidation rules for an advanced issue search filter, with every rule
 * registered once in the constructor. Text filters go first through the shared string filter
 * validator and then through a per-field cap on the length of each value they hold. Name filters
 * on related records get only a length cap, and only when their Name filter is set. The seven
 * user-defined field filters share one UDF validator plus an asynchronous collection check that is
 * built from the parameters repository and tied to a running position number.
 */
using FluentValidation;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Filters.FieldFilters.ReferencedSetFilters;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.Parameters;
using System.Linq;
using Obverel.Domain.Common.Constants;
using Obverel.Domain.Common.Schema;

namespace Obverel.Domain.Business.Issues.Search.Validators
{
    public class AdvancedIssueFilterValidator : AdvancedFilterValidator<AdvancedIssueFilter>
    {
        /// <summary>
        /// The child validators are injected and attached to properties. The parameters repository
        /// is not used directly; it is handed to each user-defined field rule.
        /// </summary>
        public AdvancedIssueFilterValidator(ICachedParametersRepository parametersRepository, IValidator<BooleanFilter> booleanFilterValidator, IValidator<StringFilter> stringFilterValidator, IValidator<IssueUdfFilter> issueUdfFilterValidator, IValidator<ReferencedAssetCollectionFilter> referencedAssetCollectionFilterValidator)
        {
            // The open flag is checked only by the injected boolean filter validator.
            RuleFor(t => t.IsOpen)
                .SetValidator(booleanFilterValidator);

            // Each text field runs the shared string filter validator and then a Must that holds
            // when every entry in Values is at most the limit. All is true for an empty Values
            // list, so a filter with no values passes this check. For example, Subject values of
            // 10 and 256 characters fail, because 256 exceeds 255.
            RuleFor(t => t.Subject)
                .SetValidator(stringFilterValidator)
                .Must((subject) => { return subject.Values.All(value => value.Length <= 255); }).WithMessage("One or more values exceeds the maximum character length of 255.");

            // AutoAssignType is capped at 50 characters, the same cap used by most related-record
            // names below.
            RuleFor(t => t.AutoAssignType)
                .SetValidator(stringFilterValidator)
                .Must((AutoAssignType) => { return AutoAssignType.Values.All(value => value.Length <= 50); }).WithMessage("One or more values exceeds the maximum character length of 50.");

            // Description and Solution allow the largest values, 4000 characters each, while the
            // five custom record fields share a 500 limit.
            RuleFor(t => t.Description)
                .SetValidator(stringFilterValidator)
                .Must((description) => { return description.Values.All(value => value.Length <= 4000); }).WithMessage("One or more values exceeds the maximum character length of 4000.");

            RuleFor(t => t.Solution)
                .SetValidator(stringFilterValidator)
                .Must((solution) => { return solution.Values.All(value => value.Length <= 4000); }).WithMessage("One or more values exceeds the maximum character length of 4000.");

            RuleFor(t => t.CustomRecordField1)
                .SetValidator(stringFilterValidator)
                .Must((customRecordField) => { return customRecordField.Values.All(value => value.Length <= 500); }).WithMessage("One or more values exceeds the maximum character length of 500.");

            RuleFor(t => t.CustomRecordField2)
                .SetValidator(stringFilterValidator)
                .Must((customRecordField) => { return customRecordField.Values.All(value => value.Length <= 500); }).WithMessage("One or more values exceeds the maximum character length of 500.");

            RuleFor(t => t.CustomRecordField3)
                .SetValidator(stringFilterValidator)
                .Must((customRecordField) => { return customRecordField.Values.All(value => value.Length <= 500); }).WithMessage("One or more values exceeds the maximum character length of 500.");

            RuleFor(t => t.CustomRecordField4)
                .SetValidator(stringFilterValidator)
                .Must((customRecordField) => { return customRecordField.Values.All(value => value.Length <= 500); }).WithMessage("One or more values exceeds the maximum character length of 500.");

            RuleFor(t => t.CustomRecordField5)
                .SetValidator(stringFilterValidator)
                .Must((customRecordField) => { return customRecordField.Values.All(value => value.Length <= 500); }).WithMessage("One or more values exceeds the maximum character length of 500.");

            // The When condition is evaluated for each filter instance, so this length rule runs
            // only when the Name filter is present. Unlike the top-level text fields, these names
            // get no string filter validator, only the length cap. The message is prefixed with
            // the nested path so the caller can tell which related record failed.
            When(t => t.EnteredByUser.Name != null,
                () =>
                {
                    RuleFor(t => t.EnteredByUser.Name)
                        .Must((f) => { return f.Values.All(name => name.Length <= 50); }).WithMessage("EnteredByUser.Name: One or more values exceeds the maximum character length of 50.");
                });

            When(t => t.SubmittedByUser.Name != null,
                () =>
                {
                    // The limit comes from the user schema constant instead of a literal. The
                    // interpolated message is built from that same constant when the constructor
                    // runs, so the message and the check use one value.
                    RuleFor(t => t.SubmittedByUser.Name)
                        .Must((f) => { return f.Values.All(name => name.Length <= UserSchema.NAME_MAX_LENGTH); }).WithMessage($"SubmittedByUser.Name: One or more values exceeds the maximum character length of {UserSchema.NAME_MAX_LENGTH}.");
                });

            When(t => t.Severity.Name != null,
                () =>
                {
                    RuleFor(t => t.Severity.Name)
                        .Must((f) => { return f.Values.All(name => name.Length <= 50); }).WithMessage("Severity.Name: One or more values exceeds the maximum character length of 50.");
                });

            When(t => t.ServiceLevel.Name != null,
                () =>
                {
                    // Service level names allow 100 characters, twice the 50 used by most other
                    // related-record names.
                    RuleFor(t => t.ServiceLevel.Name)
                        .Must((f) => { return f.Values.All(name => name.Length <= 100); }).WithMessage("ServiceLevel.Name: One or more values exceeds the maximum character length of 100.");
                });

            When(t => t.SubStatus.Name != null,
                () =>
                {
                    RuleFor(t => t.SubStatus.Name)
                        .Must((f) => { return f.Values.All(name => name.Length <= 50); }).WithMessage("SubStatus.Name: One or more values exceeds the maximum character length of 50.");
                });

            When(t => t.SubType1.Name != null,
                () =>
                {
                    RuleFor(t => t.SubType1.Name)
                        .Must((f) => { return f.Values.All(name => name.Length <= 50); }).WithMessage("SubType1.Name: One or more values exceeds the maximum character length of 50.");
                });

            When(t => t.SubType2.Name != null,
                () =>
                {
                    RuleFor(t => t.SubType2.Name)
                        .Must((f) => { return f.Values.All(name => name.Length <= 50); }).WithMessage("SubType2.Name: One or more values exceeds the maximum character length of 50.");
                });

            When(t => t.SubType3.Name != null,
                () =>
                {
                    RuleFor(t => t.SubType3.Name)
                        .Must((f) => { return f.Values.All(name => name.Length <= 50); }).WithMessage("SubType3.Name: One or more values exceeds the maximum character length of 50.");
                });

            When(t => t.SubType4.Name != null,
                () =>
                {
                    RuleFor(t => t.SubType4.Name)
                        .Must((f) => { return f.Values.All(name => name.Length <= 50); }).WithMessage("SubType4.Name: One or more values exceeds the maximum character length of 50.");
                });

            When(t => t.ParentIssue.Name != null,
                () =>
                {
                    // Parent issue names share the 255 limit used for Subject.
                    RuleFor(t => t.ParentIssue.Name)
                        .Must((f) => { return f.Values.All(name => name.Length <= 255); }).WithMessage("ParentIssue.Name: One or more values exceeds the maximum character length of 255.");
                });

            // User Defined Fields
            int index = 1;
            // index++ is a post-increment evaluated while the constructor builds each rule. CoiUdf
            // receives 1, DepartmentUdf 2 and LocationUdf 3, and CustomUdf1 through CustomUdf4
            // receive 4 to 7, so reordering these lines changes which number each field gets.
            // IsValidCollection is called once per rule here, and its result is the async
            // predicate chained after the UDF child validator.
            RuleFor(t => t.CoiUdf).SetValidator(issueUdfFilterValidator).MustAsync(IsValidCollection(DataAccess.SearchType.Issue, UserDefinedFields.ReferencedSetType.ContactsOrgs, index++, parametersRepository));
            RuleFor(t => t.DepartmentUdf).SetValidator(issueUdfFilterValidator).MustAsync(IsValidCollection(DataAccess.SearchType.Issue, UserDefinedFields.ReferencedSetType.Department, index++, parametersRepository));
            RuleFor(t => t.LocationUdf).SetValidator(issueUdfFilterValidator).MustAsync(IsValidCollection(DataAccess.SearchType.Issue, UserDefinedFields.ReferencedSetType.Location, index++, parametersRepository));
            // The custom filters map one to one onto ReferencedSetType Custom1 to Custom4, all
            // under the issue search type.
            RuleFor(t => t.CustomUdf1).SetValidator(issueUdfFilterValidator).MustAsync(IsValidCollection(DataAccess.SearchType.Issue, UserDefinedFields.ReferencedSetType.Custom1, index++, parametersRepository));
            RuleFor(t => t.CustomUdf2).SetValidator(issueUdfFilterValidator).MustAsync(IsValidCollection(DataAccess.SearchType.Issue, UserDefinedFields.ReferencedSetType.Custom2, index++, parametersRepository));
            RuleFor(t => t.CustomUdf3).SetValidator(issueUdfFilterValidator).MustAsync(IsValidCollection(DataAccess.SearchType.Issue, UserDefinedFields.ReferencedSetType.Custom3, index++, parametersRepository));
            RuleFor(t => t.CustomUdf4).SetValidator(issueUdfFilterValidator).MustAsync(IsValidCollection(DataAccess.SearchType.Issue, UserDefinedFields.ReferencedSetType.Custom4, index++, parametersRepository));

            // Assignees get no length cap or async check here; all their rules come from the
            // injected referenced asset collection validator.
            RuleFor(t => t.Assignees).SetValidator(referencedAssetCollectionFilterValidator);
        }
    }
}
