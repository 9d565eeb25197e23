/*
 * Checks an advanced issue filter against the system's issue settings: each filter property that
 * is set (non-null) is allowed only when the feature it depends on is switched on in the
 * definition returned by the injected provider. The constructor registers eighteen independent
 * async rules, and each one fetches the definition itself before testing its own flag. A null
 * property always passes, so filters that leave unused features empty are valid whatever the
 * settings. Because every rule uses MustAsync, the validator is meant to be run through
 * FluentValidation's ValidateAsync.
 */
using FluentValidation;
using Obverel.Domain.Business.Issues.Search.Providers;
using Obverel.Domain.Common;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Issue;


namespace Obverel.Domain.Business.Issues.Search.Validators;

/// <summary>
/// Adds the issue-specific feature checks; rules on the shared filter shape come from the
/// AdvancedFilterValidator base.
/// </summary>
public class AdvancedIssueFilterValidator : AdvancedFilterValidator<AdvancedIssueFilter>
{
    /// <summary>
    /// The provider is only called when a rule runs, not here, so the rules see the settings as
    /// they are at validation time. Since each rule makes its own call, one validation asks the
    /// provider for the definition up to eighteen times.
    /// </summary>
    public AdvancedIssueFilterValidator(IAdvancedIssueFilterDefinitionProvider advancedIssueFilterDefinition)
    {
        // Null means the filter does not use this field. Any non-null value needs
        // IsResponsibleDepartmentEnabled, otherwise validation fails with the message below.
        RuleFor(t => t.ResponsibleDepartment).MustAsync(async (filter, cancellationToken) =>
        {
            var definition = await advancedIssueFilterDefinition.GetAdvancedIssueFilterDefinitionAsync();
            
            return filter == null || definition.IsResponsibleDepartmentEnabled;
        }).WithMessage("ResponsibleDepartment: Responsible Departments must be enabled to be used in a filter.");
        
        // Severity is tied to the SLA switch rather than a flag of its own. For example, a filter
        // with Severity set while UseSla is false fails here.
        RuleFor(t => t.Severity).MustAsync(async (filter, cancellationToken) =>
        {
            var definition = await advancedIssueFilterDefinition.GetAdvancedIssueFilterDefinitionAsync();
            
            return filter == null || definition.UseSla;
        }).WithMessage("Severity: Service Level Agreements must be enabled to use Severity in a filter.");
        
        // ServiceLevel depends on the same UseSla flag as Severity, so turning SLAs off rejects
        // both fields at once, each with its own error.
        RuleFor(t => t.ServiceLevel).MustAsync(async (filter, cancellationToken) =>
        {
            var definition = await advancedIssueFilterDefinition.GetAdvancedIssueFilterDefinitionAsync();
            
            return filter == null || definition.UseSla;
        }).WithMessage("ServiceLevel: Service Level Agreements must be enabled to be used in a filter.");
        
        // Each message begins with the property name, so a caller can tell which field failed when
        // several rules fail together.
        RuleFor(t => t.SubStatus).MustAsync(async (filter, cancellationToken) =>
        {
            var definition = await advancedIssueFilterDefinition.GetAdvancedIssueFilterDefinitionAsync();
            
            return filter == null || definition.IsSubStatusEnabled;
        }).WithMessage("SubStatus: Substatus must be enabled to be used in a filter.");
        
        // The four subtype rules each check a separate flag: SubType1 uses UseIssueSubTypes, while
        // SubType2 to SubType4 use their own numbered flags.
        RuleFor(t => t.SubType1).MustAsync(async (filter, cancellationToken) =>
        {
            var definition = await advancedIssueFilterDefinition.GetAdvancedIssueFilterDefinitionAsync();
            
            return filter == null || definition.UseIssueSubTypes;
        }).WithMessage("SubType1: Subtype1 must be enabled to be used in a filter.");
        
        RuleFor(t => t.SubType2).MustAsync(async (filter, cancellationToken) =>
        {
            var definition = await advancedIssueFilterDefinition.GetAdvancedIssueFilterDefinitionAsync();
            
            return filter == null || definition.UseIssueSubType2;
        }).WithMessage("SubType2: Subtype2 must be enabled to be used in a filter.");
        
        RuleFor(t => t.SubType3).MustAsync(async (filter, cancellationToken) =>
        {
            var definition = await advancedIssueFilterDefinition.GetAdvancedIssueFilterDefinitionAsync();
            
            return filter == null || definition.UseIssueSubType3;
        }).WithMessage("SubType3: Subtype3 must be enabled to be used in a filter.");
        
        RuleFor(t => t.SubType4).MustAsync(async (filter, cancellationToken) =>
        {
            var definition = await advancedIssueFilterDefinition.GetAdvancedIssueFilterDefinitionAsync();
            
            return filter == null || definition.UseIssueSubType4;
        }).WithMessage("SubType4: Subtype4 must be enabled to be used in a filter.");
        
        // A Location filter is allowed only when UseLocations is on.
        RuleFor(t => t.Location).MustAsync(async (filter, cancellationToken) =>
        {
            var definition = await advancedIssueFilterDefinition.GetAdvancedIssueFilterDefinitionAsync();
            
            return filter == null || definition.UseLocations;
        }).WithMessage("Location: Locations must be enabled to be used in a filter.");
        
        // The three date rules (NextActionByDate, RequiredByDate, TargetDate) follow the same
        // pattern: an unset date passes, and a set date needs its own enabling flag.
        RuleFor(t => t.NextActionByDate).MustAsync(async (date, cancellationToken) =>
        {
            var definition = await advancedIssueFilterDefinition.GetAdvancedIssueFilterDefinitionAsync();
            
            return date == null || definition.UseNextActionBy;
        }).WithMessage("NextActionByDate: Next Action By Date must be enabled to be used in a filter.");
        
        // Any non-null value needs IsGlobalIssuesEnabled; only null skips the check.
        RuleFor(t => t.IsGlobalIssue).MustAsync(async (isGlobalIssue, cancellationToken) =>
        {
            var definition = await advancedIssueFilterDefinition.GetAdvancedIssueFilterDefinitionAsync();
            
            return isGlobalIssue == null || definition.IsGlobalIssuesEnabled;
        }).WithMessage("IsGlobalIssue: Global Issues must be enabled to be used in a filter.");
        
        // RequiredByDate is gated by IsRequiredByDateEnabled.
        RuleFor(t => t.RequiredByDate).MustAsync(async (date, cancellationToken) =>
        {
            var definition = await advancedIssueFilterDefinition.GetAdvancedIssueFilterDefinitionAsync();
            
            return date == null || definition.IsRequiredByDateEnabled;
        }).WithMessage("RequiredByDate: Required By Date must be enabled to be used in a filter.");
        
        // TargetDate is gated by IsTargetDateEnabled.
        RuleFor(t => t.TargetDate).MustAsync(async (date, cancellationToken) =>
        {
            var definition = await advancedIssueFilterDefinition.GetAdvancedIssueFilterDefinitionAsync();
            
            return date == null || definition.IsTargetDateEnabled;
        }).WithMessage("TargetDate: Target Date must be enabled to be used in a filter.");

        // The five custom record fields share the single flag IsCustomRecordTableEnabled. When it
        // is off, each field that is set adds its own error, so a filter using three of them gets
        // three errors.
        RuleFor(t => t.CustomRecordField1).MustAsync(async (field, cancellationToken) =>
        {
            var definition = await advancedIssueFilterDefinition.GetAdvancedIssueFilterDefinitionAsync();
            
            return field == null || definition.IsCustomRecordTableEnabled;
        }).WithMessage("CustomRecordField1: Custom Record Table must be enabled to be used in a filter.");

        RuleFor(t => t.CustomRecordField2).MustAsync(async (field, cancellationToken) =>
        {
            var definition = await advancedIssueFilterDefinition.GetAdvancedIssueFilterDefinitionAsync();
            
            return field == null || definition.IsCustomRecordTableEnabled;
        }).WithMessage("CustomRecordField2: Custom Record Table must be enabled to be used in a filter.");

        RuleFor(t => t.CustomRecordField3).MustAsync(async (field, cancellationToken) =>
        {
            var definition = await advancedIssueFilterDefinition.GetAdvancedIssueFilterDefinitionAsync();
            
            return field == null || definition.IsCustomRecordTableEnabled;
        }).WithMessage("CustomRecordField3: Custom Record Table must be enabled to be used in a filter.");

        RuleFor(t => t.CustomRecordField4).MustAsync(async (field, cancellationToken) =>
        {
            var definition = await advancedIssueFilterDefinition.GetAdvancedIssueFilterDefinitionAsync();
            
            return field == null || definition.IsCustomRecordTableEnabled;
        }).WithMessage("CustomRecordField4: Custom Record Table must be enabled to be used in a filter.");

        // This is the last rule. A filter that leaves every gated field null passes all of these
        // checks whatever the definition says.
        RuleFor(t => t.CustomRecordField5).MustAsync(async (field, cancellationToken) =>
        {
            var definition = await advancedIssueFilterDefinition.GetAdvancedIssueFilterDefinitionAsync();
            
            return field == null || definition.IsCustomRecordTableEnabled;
        }).WithMessage("CustomRecordField5: Custom Record Table must be enabled to be used in a filter.");
    }
}
