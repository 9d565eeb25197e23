/*
 * Validates an advanced issue filter in two groups of rules, all registered in the constructor.
 * The first group limits the character length of every name value in several name filters and
 * hands the nested UDF and asset filters to injected validators. The second group rejects filters
 * on causes, classes, config items and projects when the application has that feature turned off.
 * The feature flags are fetched once through the parameters repository and kept on the validator
 * instance, so later rules read the stored copy instead of calling the repository again.
 */
using System.Linq;
using System.Threading.Tasks;
using FluentValidation;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Filters.FieldFilters.ReferencedSetFilters;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.Issue.Visibility;

namespace Obverel.Domain.Business.Issues.Search.Validators;

public partial class AdvancedIssueFilterValidator
    : AdvancedFilterValidator<AdvancedIssueFilter>
{
    /// <summary>
    /// Rules are added in the order written here, and the feature rules sit after the local fetch
    /// helper so they can call it.
    /// </summary>
    public AdvancedIssueFilterValidator(
        IValidator<IssueUdfFilter> issueUdfFilterValidator,
        IValidator<ReferencedAssetCollectionFilter> referencedAssetCollectionFilterValidator,
        ICachedParametersRepository parametersRepository)
    {
        // Unlike the rules below, this one has no When guard, so the predicate itself lets a null
        // name filter pass. An empty Values collection also passes, because All is true on an
        // empty sequence.
        RuleFor(t => t.Project.Name)
            .Must(f => f == null || f.Values.All(name => name.Length <= 50))
            .WithMessage("Project.Name: One or more values exceeds the maximum character length of 50.");

        // The guard means the Must below runs only when Name is set, so f.Values can be read
        // without a null check. A 100-character value passes and a 101-character value fails.
        When(t => t.ResponsibleDepartment.Name != null, () =>
        {
            RuleFor(t => t.ResponsibleDepartment.Name)
                .Must(f => f.Values.All(name => name.Length <= 100))
                .WithMessage("ResponsibleDepartment.Name: One or more values exceeds the maximum character length of 100.");
        });

        When(t => t.Severity.Name != null, () =>
        {
            RuleFor(t => t.Severity.Name)
                .Must(f => f.Values.All(name => name.Length <= 50))
                .WithMessage("Severity.Name: One or more values exceeds the maximum character length of 50.");
        });

        When(t => t.ServiceLevel.Name != null, () =>
        {
            RuleFor(t => t.ServiceLevel.Name)
                .Must(f => f.Values.All(name => name.Length <= 100))
                .WithMessage("ServiceLevel.Name: One or more values exceeds the maximum character length of 100.");
        });

        When(t => t.SubStatus.Name != null, () =>
        {
            RuleFor(t => t.SubStatus.Name)
                .Must(f => f.Values.All(name => name.Length <= 50))
                .WithMessage("SubStatus.Name: One or more values exceeds the maximum character length of 50.");
        });

        When(t => t.SubType1.Name != null, () =>
        {
            RuleFor(t => t.SubType1.Name)
                .Must(f => f.Values.All(name => name.Length <= 50))
                .WithMessage("SubType1.Name: One or more values exceeds the maximum character length of 50.");
        });

        When(t => t.SubType2.Name != null, () =>
        {
            RuleFor(t => t.SubType2.Name)
                .Must(f => f.Values.All(name => name.Length <= 50))
                .WithMessage("SubType2.Name: One or more values exceeds the maximum character length of 50.");
        });

        When(t => t.SubType3.Name != null, () =>
        {
            RuleFor(t => t.SubType3.Name)
                .Must(f => f.Values.All(name => name.Length <= 50))
                .WithMessage("SubType3.Name: One or more values exceeds the maximum character length of 50.");
        });

        When(t => t.SubType4.Name != null, () =>
        {
            RuleFor(t => t.SubType4.Name)
                .Must(f => f.Values.All(name => name.Length <= 50))
                .WithMessage("SubType4.Name: One or more values exceeds the maximum character length of 50.");
        });

        // Parent issue names get the widest limit here: a 255-character value passes and a
        // 256-character value fails.
        When(t => t.ParentIssue.Name != null, () =>
        {
            RuleFor(t => t.ParentIssue.Name)
                .Must(f => f.Values.All(name => name.Length <= 255))
                .WithMessage("ParentIssue.Name: One or more values exceeds the maximum character length of 255.");
        });

        // Validation of the nested UDF filter is handed to the injected validator, and its
        // failures are reported under the Udfs property path.
        RuleFor(t => t.Udfs)
            .SetValidator(issueUdfFilterValidator);

        RuleFor(t => t.Assets)
            .SetValidator(referencedAssetCollectionFilterValidator);

        // The helper is a static local function, so it captures nothing and gets the validator and
        // the repository as arguments. It fills the validator's _featureState on the first call
        // and returns that same object on every later call.
        static async Task<FeatureState> GetFeatureState(
            AdvancedIssueFilterValidator validator,
            ICachedParametersRepository parametersRepository)
        {
            // Once the field is set, the repository is not queried again for the life of this
            // validator instance.
            if (validator._featureState is not null)
            {
                return validator._featureState;
            }

            var featureState = await parametersRepository
                .GetApplicationFeatureState();

            // The repository flags are copied onto a FeatureState and stored on the validator.
            // This constructor reads only the causes, classes, config items and projects flags.
            validator._featureState = new FeatureState
            {
                AllowEmailDistNote = featureState.AllowSubscribersToAddNotesToIssues,
                UseIssueSubTypes = featureState.IsSubTypes1Enabled,
                UseIssueSubType2 = featureState.IsSubTypes2Enabled,
                UseIssueSubType3 = featureState.IsSubTypes3Enabled,
                UseIssueSubType4 = featureState.IsSubTypes4Enabled,
                UseLocations = featureState.IsLocationsEnabled,
                UseNextActionBy = featureState.IsNextActionEnabled,
                UseProjects = featureState.IsProjectsEnabled,
                UseSla = featureState.IsSlaEnabled,
                UseTasks = featureState.IsTasksEnabled,
                IsDepartmentBasedOnSubmitter = featureState.IsDepartmentBasedOnSubmitter,
                IsDepartmentsEnabled = featureState.IsDepartmentsEnabled,
                IsGlobalIssuesEnabled = featureState.IsGlobalIssuesEnabled,
                IsCausesEnabled = featureState.IsCausesEnabled,
                IsConfigItemsEnabled = featureState.IsConfigItemsEnabled,
                IsClassesEnabled = featureState.IsClassesEnabled,
                IsRequiredByDateEnabled = featureState.IsRequiredByDateEnabled,
                IsResponsibleDepartmentEnabled = featureState.IsResponsibleDepartmentEnabled,
                IsSubStatusEnabled = featureState.IsSubStatusEnabled,
                IsTargetDateEnabled = featureState.IsTargetDateEnabled,
                SystemTimezoneName = featureState.SystemTimeZoneName,
                IsCustomRecordTableEnabled = featureState.IsCustomRecordTableEnabled
            };

            return validator._featureState;
        }

        // The predicate ignores both the property value and the cancellation token, so the result
        // depends only on the cached causes flag.
        RuleFor(t => t.Cause)
            .MustAsync(async (_, _) => (await GetFeatureState(this, parametersRepository)).IsCausesEnabled)
            .WithMessage("Cause: Causes must be enabled to be used in a filter.");

        RuleFor(t => t.Class)
            .MustAsync(async (_, _) => (await GetFeatureState(this, parametersRepository)).IsClassesEnabled)
            .WithMessage("Class: Classes must be enabled to be used in a filter.");

        RuleFor(t => t.ConfigItem)
            .MustAsync(async (_, _) => (await GetFeatureState(this, parametersRepository)).IsConfigItemsEnabled)
            .WithMessage("ConfigItem: Config Items must be enabled to be used in a filter.");

        // This rule checks the same Project property as the length rule at the top. Both rules
        // report their own failure when they fail.
        RuleFor(t => t.Project)
            .MustAsync(async (_, _) => (await GetFeatureState(this, parametersRepository)).UseProjects)
            .WithMessage("Project: Projects must be enabled to be used in a filter.");
    }
}
