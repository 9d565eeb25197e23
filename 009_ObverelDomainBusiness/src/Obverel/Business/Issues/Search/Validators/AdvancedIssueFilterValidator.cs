/*
 * Validates an advanced issue search filter by capping the length of every name value a caller may
 * search on across the issue's related fields. The constructor registers one conditional rule per
 * field with FluentValidation, and the rules run later, each time this validator checks a filter.
 * A field is checked only when its name filter is present, so a missing name filter adds no error.
 */
using System.Linq;
using FluentValidation;
using Obverel.Domain.Business.Issues.Validators;
using Obverel.Domain.Business.Resources;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Issue;

namespace Obverel.Domain.Business.Issues.Search.Validators;

public partial class AdvancedIssueFilterValidator : AdvancedFilterValidator<AdvancedIssueFilter>
{
    /// <summary>
    /// All rules are set up here, once per validator instance. The limit is 50 characters for every
    /// field except Organization, which allows 100.
    /// </summary>
    public AdvancedIssueFilterValidator()
    {
        // SubmittedByUser
        this.When(t =>  (t.SubmittedByUser.Name != null ), () =>
        {
            // Must tests the whole value list at once, so several overlong names in one field
            // still give a single error for that field. All returns true for an empty list, so a
            // name filter with no values passes. Example: values "abc" (3 characters) and a
            // 51-character name fail, while a name of exactly 50 passes because the comparison is
            // inclusive.
            this.RuleFor(t => t.SubmittedByUser.Name)
                .Must(f => f.Values.All(name => name.Length <= 50))
                .WithMessage($"SubmittedByUser.Name: One or more values exceeds the maximum character length of 50.");
        });
        // Each block below follows the same pattern and stands on its own, so a failure in one
        // field does not stop the other fields from being checked and reported.
        this.When(t =>  (t.ClosedBy.Name != null ), () =>
        {
            // Every rule targets a property called Name, so the message starts with the owning
            // field to show which name filter failed.
            this.RuleFor(t => t.ClosedBy.Name)
                .Must(f => f.Values.All(name => name.Length <= 50))
                .WithMessage($"ClosedBy.Name: One or more values exceeds the maximum character length of 50.");
        });
        this.When(t =>  (t.ReopenedBy.Name != null ), () =>
        {
            this.RuleFor(t => t.ReopenedBy.Name)
                .Must(f => f.Values.All(name => name.Length <= 50))
                .WithMessage($"ReopenedBy.Name: One or more values exceeds the maximum character length of 50.");
        });
        this.When(t =>  (t.LastActivityBy.Name != null ), () =>
        {
            this.RuleFor(t => t.LastActivityBy.Name)
                .Must(f => f.Values.All(name => name.Length <= 50))
                .WithMessage($"LastActivityBy.Name: One or more values exceeds the maximum character length of 50.");
        });
        this.When(t =>  (t.Location.Name != null ), () =>
        {
            this.RuleFor(t => t.Location.Name)
                .Must(f => f.Values.All(name => name.Length <= 50))
                .WithMessage($"Location.Name: One or more values exceeds the maximum character length of 50.");
        });
        this.When(t =>  (t.AssignedToUser.Name != null ), () =>
        {
            this.RuleFor(t => t.AssignedToUser.Name)
                .Must(f => f.Values.All(name => name.Length <= 50))
                .WithMessage($"AssignedToUser.Name: One or more values exceeds the maximum character length of 50.");
        });
        this.When(t =>  (t.NextActionUser.Name != null ), () =>
        {
            this.RuleFor(t => t.NextActionUser.Name)
                .Must(f => f.Values.All(name => name.Length <= 50))
                .WithMessage($"NextActionUser.Name: One or more values exceeds the maximum character length of 50.");
        });
        this.When(t =>  (t.Cause.Name != null ), () =>
        {
            this.RuleFor(t => t.Cause.Name)
                .Must(f => f.Values.All(name => name.Length <= 50))
                .WithMessage($"Cause.Name: One or more values exceeds the maximum character length of 50.");
        });
        this.When(t =>  (t.Class.Name != null ), () =>
        {
            this.RuleFor(t => t.Class.Name)
                .Must(f => f.Values.All(name => name.Length <= 50))
                .WithMessage($"Class.Name: One or more values exceeds the maximum character length of 50.");
        });
        this.When(t =>  (t.ConfigItem.Name != null ), () =>
        {
            this.RuleFor(t => t.ConfigItem.Name)
                .Must(f => f.Values.All(name => name.Length <= 50))
                .WithMessage($"ConfigItem.Name: One or more values exceeds the maximum character length of 50.");
        });
        this.When(t =>  (t.IssueType.Name != null ), () =>
        {
            this.RuleFor(t => t.IssueType.Name)
                .Must(f => f.Values.All(name => name.Length <= 50))
                .WithMessage($"IssueType.Name: One or more values exceeds the maximum character length of 50.");
        });
        this.When(t =>  (t.IssueForm.Name != null ), () =>
        {
            this.RuleFor(t => t.IssueForm.Name)
                .Must(f => f.Values.All(name => name.Length <= 50))
                .WithMessage($"IssueForm.Name: One or more values exceeds the maximum character length of 50.");
        });
        // The limit is written twice, once in the check and once in the message text, so change
        // both together.
        this.When(t =>  (t.Organization.Name != null ), () =>
        {
            this.RuleFor(t => t.Organization.Name)
                .Must(f => f.Values.All(name => name.Length <= 100))
                .WithMessage($"Organization.Name: One or more values exceeds the maximum character length of 100.");
        });
        this.When(t =>  (t.Priority.Name != null ), () =>
        {
            this.RuleFor(t => t.Priority.Name)
                .Must(f => f.Values.All(name => name.Length <= 50))
                .WithMessage($"Priority.Name: One or more values exceeds the maximum character length of 50.");
        });
        this.When(t =>  (t.IssueTemplate.Name != null ), () =>
        {
            this.RuleFor(t => t.IssueTemplate.Name)
                .Must(f => f.Values.All(name => name.Length <= 50))
                .WithMessage($"IssueTemplate.Name: One or more values exceeds the maximum character length of 50.");
        });
        // To cover a new field, copy a block like this one with its own When guard. Without the
        // guard, the rule would also run when that name filter is null.
        this.When(t =>  (t.Project.Name != null ), () =>
        {
            this.RuleFor(t => t.Project.Name)
                .Must(f => f.Values.All(name => name.Length <= 50))
                .WithMessage($"Project.Name: One or more values exceeds the maximum character length of 50.");
        });
    }
}
