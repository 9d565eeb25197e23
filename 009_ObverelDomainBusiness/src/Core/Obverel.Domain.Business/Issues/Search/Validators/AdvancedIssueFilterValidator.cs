/*
 * Checks an advanced issue search filter by handing each of its field filters to a validator for
 * that filter's kind: integer, string, boolean, date, string-id or int-id reference, user-defined
 * fields, asset collection, or the SubmissionMethod enum. All rules are built once in the
 * constructor and held by the validator, and each later validation runs them in the order they
 * were added. Failures from every rule are collected rather than stopping at the first. One
 * injected validator instance is reused for every field of its kind, so the real checks for a kind
 * live in that validator. Many rules sit inside When blocks whose null test makes an absent
 * criterion produce no failures.
 */
using FluentValidation;
using Obverel.Domain.Business.FilterValidators.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Filters.FieldFilters.ReferencedSetFilters;
using Obverel.Domain.Models.Issue;

namespace Obverel.Domain.Business.Issues.Search.Validators
{

    /// <summary>
    /// The base constructor runs before this one, so any rules it registers come ahead of the ones
    /// added here in the rule list, and both sets run on every validation of an
    /// AdvancedIssueFilter.
    /// </summary>
    public class AdvancedIssueFilterValidator : AdvancedFilterValidator<AdvancedIssueFilter>
    {
        /// <summary>
        /// Each validator parameter covers one filter type and is shared across properties. For
        /// example, changing stringFilterValidator alters the checks on Subject, AutoAssignType,
        /// Description, Solution and CustomRecordField1 to CustomRecordField5, nine properties in
        /// all. The enum factory is used once, further down, to build the SubmissionMethod check.
        /// </summary>
        public AdvancedIssueFilterValidator(ICachedParametersRepository parametersRepository, IValidator<IntFilter> intFilterValidator, IValidator<StringFilter> stringFilterValidator, IValidator<BooleanFilter> booleanFilterValidator, IValidator<DateFilter> dateFilterValidator, IEnumFilterValidatorFactory enumFilterValidatorFactory, IValidator<IssueUdfFilter> issueUdfFilterValidator, IValidator<ReferencedAssetCollectionFilter> referencedAssetCollectionFilterValidator, IValidator<ReferencedEntityStringIdFilter> referencedEntityStringFilterValidator, IValidator<ReferencedEntityIntIdFilter> referencedEntityIntFilterValidator)
        {
            // Iid, IssueNumber and LaborHours have no When guard; when such a property is null the
            // child validator is not run, so an absent integer criterion passes just as a guarded
            // one would.
            RuleFor(t => t.Iid).SetValidator(intFilterValidator);
            RuleFor(t => t.IssueNumber).SetValidator(intFilterValidator);
            RuleFor(t => t.LaborHours).SetValidator(intFilterValidator);

            // The When predicate is evaluated on the instance being validated, at validation time
            // rather than at construction, and applies to every rule declared inside the lambda;
            // with IsOpen null, the boolean validator is skipped for it.
            When(t => t.IsOpen != null, () =>
            {
                RuleFor(t => t.IsOpen).SetValidator(booleanFilterValidator);
            });

            When(t => t.Subject != null, () =>
            {
                RuleFor(t => t.Subject).SetValidator(stringFilterValidator);
            });

            When(t => t.AutoAssignType != null, () =>
            {
                RuleFor(t => t.AutoAssignType).SetValidator(stringFilterValidator);
            });

            When(t => t.Description != null, () =>
            {
                RuleFor(t => t.Description).SetValidator(stringFilterValidator);
            });

            When(t => t.Solution != null, () => 
            {
                RuleFor(t => t.Solution).SetValidator(stringFilterValidator);
            });

            // The five custom record fields all go through the same string filter validator, so
            // they accept and reject exactly the same inputs, and each is validated only when set.
            When(t => t.CustomRecordField1 != null, () => 
            {
                RuleFor(t => t.CustomRecordField1).SetValidator(stringFilterValidator);
            });

            When(t => t.CustomRecordField2 != null, () => 
            { 
                RuleFor(t => t.CustomRecordField2).SetValidator(stringFilterValidator);
            });

            When(t => t.CustomRecordField3 != null, () => 
            { 
                RuleFor(t => t.CustomRecordField3).SetValidator(stringFilterValidator);
            });

            When(t => t.CustomRecordField4 != null, () => 
            { 
                RuleFor(t => t.CustomRecordField4).SetValidator(stringFilterValidator);
            });

            When(t => t.CustomRecordField5 != null, () => 
            { 
                RuleFor(t => t.CustomRecordField5).SetValidator(stringFilterValidator);
            });

            // These four boolean flags are registered without a guard, unlike IsOpen above; the
            // outcome for a null flag is still no failure, because the child validator only runs
            // on a non-null value.
            RuleFor(t => t.ShouldSuppressEmailNotifications).SetValidator(booleanFilterValidator);

            RuleFor(t => t.IsGlobalIssue).SetValidator(booleanFilterValidator);

            RuleFor(t => t.IsChildIssue).SetValidator(booleanFilterValidator);

            RuleFor(t => t.IsFirstCallResolution).SetValidator(booleanFilterValidator);

            // Eleven date criteria, from SubmittedDate to AssignedDate, share dateFilterValidator;
            // FirstResponseTime is among them and is therefore checked as a date filter, not as a
            // number.
            RuleFor(t => t.SubmittedDate).SetValidator(dateFilterValidator);

            RuleFor(t => t.EnteredDate).SetValidator(dateFilterValidator);

            RuleFor(t => t.ClosedDate).SetValidator(dateFilterValidator);

            RuleFor(t => t.ReopenedDate).SetValidator(dateFilterValidator);

            RuleFor(t => t.TargetDate).SetValidator(dateFilterValidator);

            RuleFor(t => t.RequiredByDate).SetValidator(dateFilterValidator);

            RuleFor(t => t.LastActivityDate).SetValidator(dateFilterValidator);

            RuleFor(t => t.EscalateDate).SetValidator(dateFilterValidator);

            RuleFor(t => t.FirstResponseTime).SetValidator(dateFilterValidator);

            RuleFor(t => t.NextActionByDate).SetValidator(dateFilterValidator);

            RuleFor(t => t.AssignedDate).SetValidator(dateFilterValidator);

            // User and location references carry string ids and use
            // referencedEntityStringFilterValidator, while the lookups from Cause to ParentIssue
            // use referencedEntityIntFilterValidator; SetValidator is typed, so each property can
            // only take a validator for its own filter type.
            RuleFor(t => t.EnteredByUser).SetValidator(referencedEntityStringFilterValidator);

            When(t => t.EnteredByUser != null,() =>
            {
                RuleFor(t => t.EnteredByUser).SetValidator(referencedEntityStringFilterValidator);
            });


            RuleFor(t => t.SubmittedByUser).SetValidator(referencedEntityStringFilterValidator);

            When(t => t.SubmittedByUser != null, () => 
            {
                RuleFor(t => t.SubmittedByUser).SetValidator(referencedEntityStringFilterValidator);
            });

            RuleFor(t => t.ClosedBy).SetValidator(referencedEntityStringFilterValidator);

            When(t => t.ClosedBy != null, () => 
            { 
                RuleFor(t => t.ClosedBy).SetValidator(referencedEntityStringFilterValidator);
            });

            RuleFor(t => t.ReopenedBy).SetValidator(referencedEntityStringFilterValidator);

            When(t => t.ReopenedBy != null, () => 
            { 
                RuleFor(t => t.ReopenedBy).SetValidator(referencedEntityStringFilterValidator);
            });

            RuleFor(t => t.LastActivityBy).SetValidator(referencedEntityStringFilterValidator);

            When(t => t.LastActivityBy != null, () => 
            {
                RuleFor(t => t.LastActivityBy).SetValidator(referencedEntityStringFilterValidator);
            });

            RuleFor(t => t.Location).SetValidator(referencedEntityStringFilterValidator);

            When(t => t.Location != null, () => 
            { 
                RuleFor(t => t.Location).SetValidator(referencedEntityStringFilterValidator);
            });

            RuleFor(t => t.AssignedToUser).SetValidator(referencedEntityStringFilterValidator);

            When(t => t.AssignedToUser != null, () => 
            { 
                RuleFor(t => t.AssignedToUser).SetValidator(referencedEntityStringFilterValidator);
            });

            RuleFor(t => t.NextActionUser).SetValidator(referencedEntityStringFilterValidator);

            When(t => t.NextActionUser != null, () => 
            { 
                RuleFor(t => t.NextActionUser).SetValidator(referencedEntityStringFilterValidator);
            });

            // Cause and the fields that follow are int-id references; a failure from the child
            // validator is reported under the property's name, so the caller can tell which lookup
            // was rejected.
            RuleFor(t => t.Cause).SetValidator(referencedEntityIntFilterValidator);

            When(t => t.Cause != null, () => 
            {
                RuleFor(t => t.Cause).SetValidator(referencedEntityIntFilterValidator);
            });

            RuleFor(t => t.Class).SetValidator(referencedEntityIntFilterValidator);

            When(t => t.Class != null, () => 
            {
                RuleFor(t => t.Class).SetValidator(referencedEntityIntFilterValidator);
            });

            RuleFor(t => t.ConfigItem).SetValidator(referencedEntityIntFilterValidator);

            When(t => t.ConfigItem != null, () => 
            { 
                RuleFor(t => t.ConfigItem).SetValidator(referencedEntityIntFilterValidator);
            });

            RuleFor(t => t.IssueType).SetValidator(referencedEntityIntFilterValidator);

            When(t => t.IssueType != null, () => 
            { 
                RuleFor(t => t.IssueType).SetValidator(referencedEntityIntFilterValidator);
            });

            RuleFor(t => t.IssueForm).SetValidator(referencedEntityIntFilterValidator);

            When(t => t.IssueForm != null, () => 
            {
                RuleFor(t => t.IssueForm).SetValidator(referencedEntityIntFilterValidator);
            });

            RuleFor(t => t.Organization).SetValidator(referencedEntityIntFilterValidator);

            When(t => t.Organization != null, () => 
            {
                RuleFor(t => t.Organization).SetValidator(referencedEntityIntFilterValidator);
            });

            RuleFor(t => t.Priority).SetValidator(referencedEntityIntFilterValidator);

            When(t => t.Priority != null, () => 
            {
                RuleFor(t => t.Priority).SetValidator(referencedEntityIntFilterValidator);
            });

            RuleFor(t => t.IssueTemplate).SetValidator(referencedEntityIntFilterValidator);

            When(t => t.IssueTemplate != null, () => 
            {
                RuleFor(t => t.IssueTemplate).SetValidator(referencedEntityIntFilterValidator);
            });

            RuleFor(t => t.Project).SetValidator(referencedEntityIntFilterValidator);

            When(t => t.Project != null, () => 
            {
                RuleFor(t => t.Project).SetValidator(referencedEntityIntFilterValidator);
            });

            RuleFor(t => t.ResponsibleDepartment).SetValidator(referencedEntityIntFilterValidator);

            When(t => t.ResponsibleDepartment != null, () => 
            {
                RuleFor(t => t.ResponsibleDepartment).SetValidator(referencedEntityIntFilterValidator);
            });

            RuleFor(t => t.Severity).SetValidator(referencedEntityIntFilterValidator);

            When(t => t.Severity != null, () => 
            { 
                RuleFor(t => t.Severity).SetValidator(referencedEntityIntFilterValidator);
            });

            RuleFor(t => t.ServiceLevel).SetValidator(referencedEntityIntFilterValidator);

            When(t => t.ServiceLevel != null, () => 
            {
                RuleFor(t => t.ServiceLevel).SetValidator(referencedEntityIntFilterValidator);
            });

            RuleFor(t => t.SubStatus).SetValidator(referencedEntityIntFilterValidator);

            When(t => t.SubStatus != null, () => 
            {
                RuleFor(t => t.SubStatus).SetValidator(referencedEntityIntFilterValidator);
            });

            RuleFor(t => t.SubType1).SetValidator(referencedEntityIntFilterValidator);

            When(t => t.SubType1 != null, () => 
            {
                RuleFor(t => t.SubType1).SetValidator(referencedEntityIntFilterValidator);
            });

            RuleFor(t => t.SubType2).SetValidator(referencedEntityIntFilterValidator);

            When(t => t.SubType2 != null, () => 
            {
                RuleFor(t => t.SubType2).SetValidator(referencedEntityIntFilterValidator);
            });

            RuleFor(t => t.SubType3).SetValidator(referencedEntityIntFilterValidator);

            When(t => t.SubType3 != null, () => 
            {
                RuleFor(t => t.SubType3).SetValidator(referencedEntityIntFilterValidator);
            });

            RuleFor(t => t.SubType4).SetValidator(referencedEntityIntFilterValidator);

            When(t => t.SubType4 != null, () => 
            {
                RuleFor(t => t.SubType4).SetValidator(referencedEntityIntFilterValidator);
            });

            // ParentIssue is checked as an int-id reference in the same way as the lookup fields
            // above it.
            RuleFor(t => t.ParentIssue).SetValidator(referencedEntityIntFilterValidator); 

            When(t => t.ParentIssue != null, () => 
            {
                RuleFor(t => t.ParentIssue).SetValidator(referencedEntityIntFilterValidator); 
            });


            // Udfs is validated as one IssueUdfFilter object; any checks on the individual
            // user-defined fields are made inside issueUdfFilterValidator, not here.
            When(t => t.Udfs != null, () => 
            {
                RuleFor(t => t.Udfs).SetValidator(issueUdfFilterValidator);
            });

            // SetValidator here validates the asset collection filter object as a whole;
            // RuleForEach is not used, so any per-item checks belong to
            // referencedAssetCollectionFilterValidator.
            When(t => t.Assets != null, () => 
            { 
                RuleFor(t => t.Assets).SetValidator(referencedAssetCollectionFilterValidator);
            });

            // Create<SubmissionMethod>() is called once, while this validator is being built, and
            // the enum validator it returns is held by the rule and reused for every validation;
            // SubmissionMethod has no guard, but a null value is still not passed to it.
            RuleFor(t => t.SubmissionMethod).SetValidator(enumFilterValidatorFactory.Create<SubmissionMethod>());

            // Each registered rule runs on its own even when another rule already targets the same
            // property, and its failures are added to the result in registration order, so the
            // guarded rules from here on contribute alongside the earlier ones.
            When(t => t.Cause != null, () => 
            {
                RuleFor(t => t.Cause)
                .SetValidator(referencedEntityIntFilterValidator);
            });

            When(t => t.Class != null, () => 
            {
                RuleFor(t => t.Class)
                .SetValidator(referencedEntityIntFilterValidator);
            });

            When(t => t.ConfigItem != null, () => 
            {
                RuleFor(t => t.ConfigItem)
                .SetValidator(referencedEntityIntFilterValidator);
            });

            When(t => t.Project != null, () => 
            {
                RuleFor(t => t.Project)
                .SetValidator(referencedEntityIntFilterValidator);
            });

            When(t => t.ResponsibleDepartment != null, () => 
            {
                RuleFor(t => t.ResponsibleDepartment)
                .SetValidator(referencedEntityIntFilterValidator);
            });

            When(t => t.Severity != null, () => 
            {
                RuleFor(t => t.Severity)
                .SetValidator(referencedEntityIntFilterValidator);
            });

            When(t => t.ServiceLevel != null, () => 
            {
                RuleFor(t => t.ServiceLevel)
                .SetValidator(referencedEntityIntFilterValidator);
            });

            When(t => t.SubStatus != null, () => 
            {
                RuleFor(t => t.SubStatus)
                .SetValidator(referencedEntityIntFilterValidator);
            });

            When(t => t.SubType1 != null, () => 
            {
                RuleFor(t => t.SubType1)
                .SetValidator(referencedEntityIntFilterValidator);
            });

            When(t => t.SubType2 != null, () => 
            {
                RuleFor(t => t.SubType2)
                .SetValidator(referencedEntityIntFilterValidator);
            });

            When(t => t.SubType3 != null, () => 
            {
                RuleFor(t => t.SubType3)
                .SetValidator(referencedEntityIntFilterValidator);
            });

            When(t => t.SubType4 != null, () => 
            {
                RuleFor(t => t.SubType4)
                .SetValidator(referencedEntityIntFilterValidator);
            });

            // Location is the one string-id reference in this later group; the references before
            // it in the group use the int-id validator.
            When(t => t.Location != null, () => 
            {
                RuleFor(t => t.Location)
                .SetValidator(referencedEntityStringFilterValidator);
            });

            // With the When guard, dateFilterValidator only sees NextActionByDate when the
            // criterion is set; the same holds for RequiredByDate and TargetDate below.
            When(t => t.NextActionByDate != null, () => 
            {
                RuleFor(t => t.NextActionByDate)
                .SetValidator(dateFilterValidator);
            });

            // IsGlobalIssue is checked with the boolean validator only when the flag criterion is
            // present on the filter.
            When(t => t.IsGlobalIssue != null, () => 
            {
                RuleFor(t => t.IsGlobalIssue)
                .SetValidator(booleanFilterValidator);
            });

            When(t => t.RequiredByDate != null, () => 
            {
                RuleFor(t => t.RequiredByDate)
                .SetValidator(dateFilterValidator);
            });

            When(t => t.TargetDate != null, () => 
            {
                RuleFor(t => t.TargetDate)
                .SetValidator(dateFilterValidator);
            });

            // The five custom record fields close the rule list; like the other guarded string
            // criteria, they are skipped entirely when null and otherwise checked by the shared
            // string filter validator.
            When(t => t.CustomRecordField1 != null, () => 
            {
                RuleFor(t => t.CustomRecordField1)
                .SetValidator(stringFilterValidator);
            });

            When(t => t.CustomRecordField2 != null, () => 
            {
                RuleFor(t => t.CustomRecordField2)
                .SetValidator(stringFilterValidator);
            });

            When(t => t.CustomRecordField3 != null, () => 
            {
                RuleFor(t => t.CustomRecordField3)
                .SetValidator(stringFilterValidator);
            });

            When(t => t.CustomRecordField4 != null, () => 
            {
                RuleFor(t => t.CustomRecordField4)
                .SetValidator(stringFilterValidator);
            });

            When(t => t.CustomRecordField5 != null, () => 
            {
                RuleFor(t => t.CustomRecordField5)
                .SetValidator(stringFilterValidator);
            });
        }
    }
}
