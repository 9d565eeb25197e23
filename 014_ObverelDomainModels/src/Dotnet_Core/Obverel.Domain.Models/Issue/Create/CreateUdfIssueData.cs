/*
 * Groups user-defined field values for a new issue by field kind, one sequence per kind, plus a
 * reference to the requesting user. Every sequence starts as an empty list, so a kind with no
 * values is empty rather than null. RequestingUser has no initializer and is null until set.
 */
using System;
using System.Collections.Generic;
using Obverel.Domain.Models.Issue.UserDefined.IssueData;

namespace Obverel.Domain.Models.Issue.Create 
{
    public class CreateUdfIssueData
	{
		public ReferencedEntityStringId RequestingUser { get; set; }

		/// <summary>
		/// The sequences are typed as IEnumerable, so a caller may assign any sequence, including a
		/// lazy one, in place of the default list.
		/// </summary>
		public IEnumerable<CreateTextUdfIssueData> Text { get; set; } = new List<CreateTextUdfIssueData>();
		public IEnumerable<CreateLargeTextUdfIssueData> LargeText { get; set; } = new List<CreateLargeTextUdfIssueData>();
		public IEnumerable<CreateListUdfIssueData> List { get; set; } = new List<CreateListUdfIssueData>();
		public IEnumerable<CreateDateUdfIssueData> Date { get; set; } = new List<CreateDateUdfIssueData>();
		public IEnumerable<CreateDecimalUdfIssueData> Decimal { get; set; } = new List<CreateDecimalUdfIssueData>();
		public IEnumerable<CreateNumberUdfIssueData> Number { get; set; } = new List<CreateNumberUdfIssueData>();
		public IEnumerable<CreateYesNoUdfIssueData> YesNo { get; set; } = new List<CreateYesNoUdfIssueData>();
		public IEnumerable<CreateHyperlinkUdfIssueData> Hyperlink { get; set; } = new List<CreateHyperlinkUdfIssueData>();
		public IEnumerable<CreateAssociatedIssueUdfData> AssociatedIssue { get; set; } = new List<CreateAssociatedIssueUdfData>();
		public IEnumerable<CreateMultiSelectUdfIssueData> MultiSelectList { get; set; } = new List<CreateMultiSelectUdfIssueData>();
	}
}
