/*
 * Checks an advanced issue search filter with FluentValidation by capping the length of each
 * string value a caller may put into its text filters. Each rule selects one StringFilter from the
 * AdvancedIssueFilter and passes only when every entry in its Values is at or under a fixed
 * character count. Rules for free-text and custom fields always run, while rules for the named
 * lookup filters run only when that Name filter is present. All rules are registered in the
 * constructor, alongside any the AdvancedFilterValidator base adds.
 */
using System.Linq;
using FluentValidation;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Issue;

namespace Obverel.Domain.Business.Issues.Search.Validators;

public class AdvancedIssueFilterValidator : AdvancedFilterValidator<AdvancedIssueFilter>
{
	/// <summary>
	/// FluentValidation evaluates these rules in registration order on Validate, and each failing
	/// rule adds its own error, so one filter can report several over-long fields at once.
	/// </summary>
	public AdvancedIssueFilterValidator()
	{
		// Enumerable.All returns true for an empty sequence, so a filter with no values passes;
		// with values ["ABC-1", a 256-character string] the second entry breaks the 255 limit and
		// the whole rule fails.
		RuleFor(subject => subject.Number).Must((StringFilter subject) => subject.Values.All((string value) => value.Length <= 255));
		// SearchedValue gets a 50-character cap, far tighter than the 4000 allowed for Description
		// and Solution below.
		RuleFor(AutoAssignType => AutoAssignType.SearchedValue).Must((StringFilter AutoAssignType) => AutoAssignType.Values.All((string value) => value.Length <= 50));
		RuleFor(description => description.Description).Must((StringFilter description) => description.Values.All((string value) => value.Length <= 4000));
		RuleFor(solution => solution.Solution).Must((StringFilter solution) => solution.Values.All((string value) => value.Length <= 4000));
		// The five text custom fields share one 500-character limit, so editing one rule alone
		// makes their limits diverge.
		RuleFor(customRecordField => customRecordField.TextCustomField1).Must((StringFilter customRecordField) => customRecordField.Values.All((string value) => value.Length <= 500));
		RuleFor(customRecordField => customRecordField.TextCustomField2).Must((StringFilter customRecordField) => customRecordField.Values.All((string value) => value.Length <= 500));
		RuleFor(customRecordField => customRecordField.TextCustomField3).Must((StringFilter customRecordField) => customRecordField.Values.All((string value) => value.Length <= 500));
		RuleFor(customRecordField => customRecordField.TextCustomField4).Must((StringFilter customRecordField) => customRecordField.Values.All((string value) => value.Length <= 500));
		RuleFor(customRecordField => customRecordField.TextCustomField5).Must((StringFilter customRecordField) => customRecordField.Values.All((string value) => value.Length <= 500));
		// The When guard skips the rule entirely when the Name filter is null, so Must never reads
		// Values from an absent filter; a present filter holding a 51-character name fails.
		RuleFor((AdvancedIssueFilter t) => t.EnteredByUser.Name).Must((StringFilter f) => f.Values.All((string name) => name.Length <= 50)).When((AdvancedIssueFilter t) => t.EnteredByUser.Name != null);
		RuleFor((AdvancedIssueFilter t) => t.SubmittedByUser.Name).Must((StringFilter f) => f.Values.All((string name) => name.Length <= 50)).When((AdvancedIssueFilter t) => t.SubmittedByUser.Name != null);
		RuleFor((AdvancedIssueFilter t) => t.ClosedBy.Name).Must((StringFilter f) => f.Values.All((string name) => name.Length <= 50)).When((AdvancedIssueFilter t) => t.ClosedBy.Name != null);
		RuleFor((AdvancedIssueFilter t) => t.ReopenedBy.Name).Must((StringFilter f) => f.Values.All((string name) => name.Length <= 50)).When((AdvancedIssueFilter t) => t.ReopenedBy.Name != null);
		RuleFor((AdvancedIssueFilter t) => t.LastActivityBy.Name).Must((StringFilter f) => f.Values.All((string name) => name.Length <= 50)).When((AdvancedIssueFilter t) => t.LastActivityBy.Name != null);
		RuleFor((AdvancedIssueFilter t) => t.Location.Name).Must((StringFilter f) => f.Values.All((string name) => name.Length <= 50)).When((AdvancedIssueFilter t) => t.Location.Name != null);
		RuleFor((AdvancedIssueFilter t) => t.AssignedToUser.Name).Must((StringFilter f) => f.Values.All((string name) => name.Length <= 50)).When((AdvancedIssueFilter t) => t.AssignedToUser.Name != null);
		RuleFor((AdvancedIssueFilter t) => t.NextActionUser.Name).Must((StringFilter f) => f.Values.All((string name) => name.Length <= 50)).When((AdvancedIssueFilter t) => t.NextActionUser.Name != null);
		RuleFor((AdvancedIssueFilter t) => t.Cause.Name).Must((StringFilter f) => f.Values.All((string name) => name.Length <= 50)).When((AdvancedIssueFilter t) => t.Cause.Name != null);
		RuleFor((AdvancedIssueFilter t) => t.Class.Name).Must((StringFilter f) => f.Values.All((string name) => name.Length <= 50)).When((AdvancedIssueFilter t) => t.Class.Name != null);
		RuleFor((AdvancedIssueFilter t) => t.ConfigItem.Name).Must((StringFilter f) => f.Values.All((string name) => name.Length <= 50)).When((AdvancedIssueFilter t) => t.ConfigItem.Name != null);
		RuleFor((AdvancedIssueFilter t) => t.IssueType.Name).Must((StringFilter f) => f.Values.All((string name) => name.Length <= 50)).When((AdvancedIssueFilter t) => t.IssueType.Name != null);
		RuleFor((AdvancedIssueFilter t) => t.IssueForm.Name).Must((StringFilter f) => f.Values.All((string name) => name.Length <= 50)).When((AdvancedIssueFilter t) => t.IssueForm.Name != null);
		// Organization, like ResponsibleDepartment at the end, allows 100 characters per name
		// instead of the 50 used by the other lookup filters.
		RuleFor((AdvancedIssueFilter t) => t.Organization.Name).Must((StringFilter f) => f.Values.All((string name) => name.Length <= 100)).When((AdvancedIssueFilter t) => t.Organization.Name != null);
		RuleFor((AdvancedIssueFilter t) => t.Priority.Name).Must((StringFilter f) => f.Values.All((string name) => name.Length <= 50)).When((AdvancedIssueFilter t) => t.Priority.Name != null);
		RuleFor((AdvancedIssueFilter t) => t.IssueTemplate.Name).Must((StringFilter f) => f.Values.All((string name) => name.Length <= 50)).When((AdvancedIssueFilter t) => t.IssueTemplate.Name != null);
		RuleFor((AdvancedIssueFilter t) => t.Project.Name).Must((StringFilter f) => f.Values.All((string name) => name.Length <= 50)).When((AdvancedIssueFilter t) => t.Project.Name != null);
		RuleFor((AdvancedIssueFilter t) => t.ResponsibleDepartment.Name).Must((StringFilter f) => f.Values.All((string name) => name.Length <= 100)).When((AdvancedIssueFilter t) => t.ResponsibleDepartment.Name != null);
	}
}
