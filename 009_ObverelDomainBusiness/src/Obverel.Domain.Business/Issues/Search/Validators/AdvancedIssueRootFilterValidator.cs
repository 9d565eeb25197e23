/*
 * Validates the root of an advanced issue search by rejecting any sort field whose application
 * feature is switched off. The nested filter is handled by the base class, which receives the
 * injected filter validator. Feature flags come from the cached parameters repository on the first
 * rule that needs them. They are then kept in a field and reused by every later rule and
 * validation on the same validator instance. All sort rules sit inside one condition, so they run
 * only when the root filter carries a sort.
 */
using FluentValidation;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.Issue.Visibility;

namespace Obverel.Domain.Business.Issues.Search.Validators;

public class AdvancedIssueRootFilterValidator : AdvancedRootFilterValidator<AdvancedIssueRootFilter, AdvancedIssueFilter, AdvancedIssueSortOptions>
{
    /// <summary>
    /// Starts null and is filled by GetFeatureState on first use; afterwards it is never refreshed,
    /// so flags reflect the repository state at the first load for the lifetime of this instance.
    /// </summary>
    private FeatureState _featureState;

    /// <summary>
    /// Returns the memoized flags or loads them once from the repository and copies them into a
    /// FeatureState; every sort rule below reaches the flags only through this method.
    /// </summary>
    private async Task<FeatureState> GetFeatureState(ICachedParametersRepository parametersRepository)
    {
        // After the first load this returns immediately, so the repository is queried at most once
        // per instance, not once per rule.
        if (_featureState != null) return _featureState;
        var applicationFeatureState = await parametersRepository.GetApplicationFeatureState();
        // Property names differ between the two types, for example IsSubTypes1Enabled maps to
        // UseIssueSubTypes and IsSlaEnabled to UseSla; a new flag must be added both here and in
        // the rule that reads it. SystemTimezoneName and AllowEmailDistNote are copied although no
        // rule in this class reads them.
        _featureState = new FeatureState
        {
            AllowEmailDistNote = applicationFeatureState.AllowSubscribersToAddNotesToIssues,
            UseIssueSubTypes = applicationFeatureState.IsSubTypes1Enabled,
            UseIssueSubType2 = applicationFeatureState.IsSubTypes2Enabled,
            UseIssueSubType3 = applicationFeatureState.IsSubTypes3Enabled,
            UseIssueSubType4 = applicationFeatureState.IsSubTypes4Enabled,
            UseLocations = applicationFeatureState.IsLocationsEnabled,
            UseNextActionBy = applicationFeatureState.IsNextActionEnabled,
            UseProjects = applicationFeatureState.IsProjectsEnabled,
            UseSla = applicationFeatureState.IsSlaEnabled,
            UseTasks = applicationFeatureState.IsTasksEnabled,
            IsDepartmentBasedOnSubmitter = applicationFeatureState.IsDepartmentBasedOnSubmitter,
            IsDepartmentsEnabled = applicationFeatureState.IsDepartmentsEnabled,
            IsGlobalIssuesEnabled = applicationFeatureState.IsGlobalIssuesEnabled,
            IsCausesEnabled = applicationFeatureState.IsCausesEnabled,
            IsConfigItemsEnabled = applicationFeatureState.IsConfigItemsEnabled,
            IsClassesEnabled = applicationFeatureState.IsClassesEnabled,
            IsRequiredByDateEnabled = applicationFeatureState.IsRequiredByDateEnabled,
            IsResponsibleDepartmentEnabled = applicationFeatureState.IsResponsibleDepartmentEnabled,
            IsSubStatusEnabled = applicationFeatureState.IsSubStatusEnabled,
            IsTargetDateEnabled = applicationFeatureState.IsTargetDateEnabled,
            SystemTimezoneName = applicationFeatureState.SystemTimeZoneName,
            IsCustomRecordTableEnabled = applicationFeatureState.IsCustomRecordTableEnabled,
        };
        return _featureState;
    }

    /// <summary>
    /// The repository is not stored in a field; it is captured by each rule's lambda and passed to
    /// GetFeatureState when that rule runs.
    /// </summary>
    public AdvancedIssueRootFilterValidator(
        ICachedParametersRepository parametersRepository,
        IValidator<AdvancedIssueFilter> advancedFilterValidator) : base(advancedFilterValidator)
    {
        // Every rule dereferences m.Sort.Field, so this guard is what keeps a null Sort from
        // throwing; a search without a sort skips all these checks.
        When(t => t.Sort != null, () =>
        {
            // Each rule targets the whole model and passes when the sort field is some other value
            // or the matching flag is on. Because || short-circuits, flags load only when the
            // field matches. Example: Field = Cause with IsCausesEnabled false gives false ||
            // false, which fails with the message below; Field = Project passes this rule without
            // touching the repository.
            RuleFor(t => t)
                .MustAsync(async (m, cancellationToken) => m.Sort.Field != AdvancedIssueSortOptions.Cause || (await GetFeatureState(parametersRepository)).IsCausesEnabled)
                .WithMessage("Cause: Causes must be enabled to be used as a sortField.");

            RuleFor(t => t)
                .MustAsync(async (m, cancellationToken) => m.Sort.Field != AdvancedIssueSortOptions.Class || (await GetFeatureState(parametersRepository)).IsClassesEnabled)
                .WithMessage("Class: Classes must be enabled to be used as a sortField.");

            RuleFor(t => t)
                .MustAsync(async (m, cancellationToken) => m.Sort.Field != AdvancedIssueSortOptions.ConfigItem || (await GetFeatureState(parametersRepository)).IsConfigItemsEnabled)
                .WithMessage("ConfigItem: Config Items must be enabled to be used as a sortField.");

            RuleFor(t => t)
                .MustAsync(async (m, cancellationToken) => m.Sort.Field != AdvancedIssueSortOptions.Project || (await GetFeatureState(parametersRepository)).UseProjects)
                .WithMessage("Project: Projects must be enabled to be used as a sortField.");

            RuleFor(t => t)
                .MustAsync(async (m, cancellationToken) => m.Sort.Field != AdvancedIssueSortOptions.ResponsibleDepartment || (await GetFeatureState(parametersRepository)).IsResponsibleDepartmentEnabled)
                .WithMessage("ResponsibleDepartment: Responsible Departments must be enabled to be used as a sortField.");

            // Severity and ServiceLevel, in the next rule, are both gated by the same UseSla flag,
            // so disabling SLA blocks both sort fields.
            RuleFor(t => t)
                .MustAsync(async (m, cancellationToken) => m.Sort.Field != AdvancedIssueSortOptions.Severity || (await GetFeatureState(parametersRepository)).UseSla)
                .WithMessage("Severity: Service Level Agreements must be enabled to use Severity as a sortField.");

            RuleFor(t => t)
                .MustAsync(async (m, cancellationToken) => m.Sort.Field != AdvancedIssueSortOptions.ServiceLevel || (await GetFeatureState(parametersRepository)).UseSla)
                .WithMessage("ServiceLevel: Service Level Agreements must be enabled to be used as a sortField.");

            RuleFor(t => t)
                .MustAsync(async (m, cancellationToken) => m.Sort.Field != AdvancedIssueSortOptions.SubStatus || (await GetFeatureState(parametersRepository)).IsSubStatusEnabled)
                .WithMessage("SubStatus: Substatus must be enabled to be used as a sortField.");

            // SubType1 is gated by UseIssueSubTypes, which carries IsSubTypes1Enabled; SubType2 to
            // SubType4 each have their own numbered flag.
            RuleFor(t => t)
                .MustAsync(async (m, cancellationToken) => m.Sort.Field != AdvancedIssueSortOptions.SubType1 || (await GetFeatureState(parametersRepository)).UseIssueSubTypes)
                .WithMessage("SubType1: Subtype1 must be enabled to be used as a sortField.");

            RuleFor(t => t)
                .MustAsync(async (m, cancellationToken) => m.Sort.Field != AdvancedIssueSortOptions.SubType2 || (await GetFeatureState(parametersRepository)).UseIssueSubType2)
                .WithMessage("SubType2: Subtype2 must be enabled to be used as a sortField.");

            RuleFor(t => t)
                .MustAsync(async (m, cancellationToken) => m.Sort.Field != AdvancedIssueSortOptions.SubType3 || (await GetFeatureState(parametersRepository)).UseIssueSubType3)
                .WithMessage("SubType3: Subtype3 must be enabled to be used as a sortField.");

            RuleFor(t => t)
                .MustAsync(async (m, cancellationToken) => m.Sort.Field != AdvancedIssueSortOptions.SubType4 || (await GetFeatureState(parametersRepository)).UseIssueSubType4)
                .WithMessage("SubType4: Subtype4 must be enabled to be used as a sortField.");

            RuleFor(t => t)
                .MustAsync(async (m, cancellationToken) => m.Sort.Field != AdvancedIssueSortOptions.Location || (await GetFeatureState(parametersRepository)).UseLocations)
                .WithMessage("Location: Locations must be enabled to be used as a sortField.");

            RuleFor(t => t)
                .MustAsync(async (m, cancellationToken) => m.Sort.Field != AdvancedIssueSortOptions.NextActionByDate || (await GetFeatureState(parametersRepository)).UseNextActionBy)
                .WithMessage("NextActionByDate: Next Action By Date must be enabled to be used as a sortField.");

            // IsGlobalIssue, IsChildIssue and ParentIssue share IsGlobalIssuesEnabled, so that one
            // setting governs all three sort fields.
            RuleFor(t => t)
                .MustAsync(async (m, cancellationToken) => m.Sort.Field != AdvancedIssueSortOptions.IsGlobalIssue || (await GetFeatureState(parametersRepository)).IsGlobalIssuesEnabled)
                .WithMessage("IsGlobalIssue: Global Issues must be enabled to be used as a sortField.");

            RuleFor(t => t)
                .MustAsync(async (m, cancellationToken) => m.Sort.Field != AdvancedIssueSortOptions.IsChildIssue || (await GetFeatureState(parametersRepository)).IsGlobalIssuesEnabled)
                .WithMessage("IsChildIssue: Global Issues must be enabled to use IsChildIssue as a sortField.");

            RuleFor(t => t)
                .MustAsync(async (m, cancellationToken) => m.Sort.Field != AdvancedIssueSortOptions.ParentIssue || (await GetFeatureState(parametersRepository)).IsGlobalIssuesEnabled)
                .WithMessage("ParentIssue: Global Issues must be enabled to use ParentIssue as a sortField.");

            RuleFor(t => t)
                .MustAsync(async (m, cancellationToken) => m.Sort.Field != AdvancedIssueSortOptions.RequiredByDate || (await GetFeatureState(parametersRepository)).IsRequiredByDateEnabled)
                .WithMessage("RequiredByDate: Required By Date must be enabled to be used as a sortField.");

            RuleFor(t => t)
                .MustAsync(async (m, cancellationToken) => m.Sort.Field != AdvancedIssueSortOptions.TargetDate || (await GetFeatureState(parametersRepository)).IsTargetDateEnabled)
                .WithMessage("TargetDate: Target Date must be enabled to be used as a sortField.");

            // One rule covers all five custom record fields and emits a single shared message
            // whichever of the five was chosen.
            RuleFor(t => t)
                .MustAsync(async (m, cancellationToken) =>
                {
                    // Unlike the rules above, this awaits the flags before looking at the sort
                    // field. On a fresh instance it therefore triggers the repository load for any
                    // sort value, not only a custom record field.
                    var featureState = await GetFeatureState(parametersRepository);
                    // The when clause applies to the whole or-pattern: CustomRecordField3 with the
                    // table disabled yields false, and with it enabled falls through to true.
                    // Every other sort field also reaches the discard arm and passes.
                    return m.Sort.Field switch
                    {
                        AdvancedIssueSortOptions.CustomRecordField1 or AdvancedIssueSortOptions.CustomRecordField2 or AdvancedIssueSortOptions.CustomRecordField3 or AdvancedIssueSortOptions.CustomRecordField4 or AdvancedIssueSortOptions.CustomRecordField5 when featureState.IsCustomRecordTableEnabled == false => false,
                        _ => true
                    };
                })
                .WithMessage("CustomRecordField{1-5}: Custom Record Table must be enabled to be used as a sortField.");
        });
    }
}
