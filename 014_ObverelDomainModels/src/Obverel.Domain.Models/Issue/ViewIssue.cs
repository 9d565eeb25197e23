/*
 * Models a read view of an issue. ViewIssueBase holds the scalar fields and dates. ViewIssue adds
 * related entities as referenced ids, plus user-defined field values grouped in IssueUdfs.
 * IssueUdfs keeps one sequence per field kind; each element derives from Udf, which holds the
 * shared id, name and privacy data, and adds its own typed value. None of these classes contains
 * behaviour.
 */
using Obverel.Domain.Models.Filters;

namespace Obverel.Domain.Models.Issue
{
	/// <summary>
	/// Abstract, so it is only instantiated through a subclass such as ViewIssue.
	/// </summary>
	public abstract class ViewIssueBase
	{
		public int Iid { get; set; }
		public int IssueNumber { get; set; }
		public bool IsOpen { get; set; }
		public string? Subject { get; set; }
		public string? Solution { get; set; }
		public string? CustomRecordField1 { get; set; }
		public string? CustomRecordField2 { get; set; }
		public string? CustomRecordField3 { get; set; }
		public string? CustomRecordField4 { get; set; }
		public string? CustomRecordField5 { get; set; }
		public double? LaborHours { get; set; }
		public string? AutoAssignType { get; set; } = null;
		public bool ShouldSuppressEmailNotifications { get; set; }
		public bool IsGlobalIssue { get; set; }
		public bool IsChildIssue { get; set; }
		/// <summary>
		/// Every date here is nullable, so an event that has not happened, such as ClosedDate on an
		/// open issue, can be null rather than DateTime.MinValue.
		/// </summary>
		public DateTime? SubmittedDate { get; set; }
		public DateTime? EnteredDate { get; set; }
		public DateTime? ClosedDate { get; set; }
		public DateTime? AssignedDate { get; set; }
		public DateTime? ReopenedDate { get; set; }
		public DateTime? TargetDate { get; set; }
		public DateTime? RequiredByDate { get; set; }
		public DateTime? NextActionDate { get; set; }
		public DateTime? LastActivityDate { get; set; }
		public DateTime? EscalateDate { get; set; }
		public DateTime? FirstResponseTime { get; set; }
		public bool IsFirstCallResolution { get; set; }
		public SubmissionMethod? SubmissionMethod { get; set; }
	}

	public class ViewIssue : ViewIssueBase
	{
		public string? Description { get; set; }
		/// <summary>
		/// User references use string ids, while the lookup entities further down use int ids.
		/// </summary>
		public ReferencedEntityStringId? AssignedToUser { get; set; }
		public ReferencedEntityStringId? EnteredByUser { get; set; }
		public ReferencedEntityStringId? SubmittedByUser { get; set; }
		public ReferencedEntityStringId? NextActionUser { get; set; }
		public ReferencedEntityStringId? ClosedByUser { get; set; }
		public ReferencedEntityStringId? ReopenedByUser { get; set; }
		public ReferencedEntityStringId? LastActivityByUser { get; set; }
		public ReferencedEntityStringId? Location { get; set; }
		public ReferencedEntityIntId? Cause { get; set; }
		public ReferencedEntityIntId? Class { get; set; }
		public ReferencedEntityIntId? ConfigItem { get; set; }
		public ReferencedEntityIntId? IssueType { get; set; }
		public ReferencedEntityIntId? IssueForm { get; set; }
		public ReferencedEntityIntId? Organization { get; set; }
		public ReferencedEntityIntId? Priority { get; set; }
		public ReferencedEntityIntId? Project { get; set; }
		public ReferencedEntityIntId? IssueTemplate { get; set; }
		public ReferencedEntityIntId? ResponsibleDepartment { get; set; }
		public ReferencedEntityIntId? Severity { get; set; }
		public ReferencedEntityIntId? ServiceLevel { get; set; }
		public ReferencedEntityIntId? SubStatus { get; set; }
		public ReferencedEntityIntId? SubType1 { get; set; }
		public ReferencedEntityIntId? SubType2 { get; set; }
		public ReferencedEntityIntId? SubType3 { get; set; }
		public ReferencedEntityIntId? SubType4 { get; set; }
		public ReferencedEntityIntId? ParentIssue { get; set; }
		/// <summary>
		/// The Udfs object itself is nullable, even though the collections inside it start out
		/// empty.
		/// </summary>
		public IssueUdfs? Udfs { get; set; }
		public IEnumerable<ReferencedEntityIntId>? Assets { get; set; }
		public TimeSpan? AdjustedTimeOpen { get; set; }
		public TimeSpan? TotalTimeOpen { get; set; }
	}

	/// <summary>
	/// Each collection starts as an empty List, so a fresh instance can be enumerated without null
	/// checks. A caller can still assign null, though the type says otherwise.
	/// </summary>
	public class IssueUdfs
	{
		public IEnumerable<TextUdf> Text { get; set; } = new List<TextUdf>();
		public IEnumerable<TextUdf> LargeText { get; set; } = new List<TextUdf>();
		public IEnumerable<ListUdf> List { get; set; } = new List<ListUdf>();
		/// <summary>
		/// Value is a nullable T (see BasicUdf), so an unset field reads as null rather than as 0,
		/// false or DateTime.MinValue.
		/// </summary>
		public IEnumerable<BasicUdf<DateTime>> Date { get; set; } = new List<BasicUdf<DateTime>>();
		public IEnumerable<BasicUdf<double>> Decimal { get; set; } = new List<BasicUdf<double>>();
		public IEnumerable<BasicUdf<int>> Number { get; set; } = new List<BasicUdf<int>>();
		public IEnumerable<BasicUdf<bool>> YesNo { get; set; } = new List<BasicUdf<bool>>();
		public IEnumerable<HyperlinkUdf> Hyperlink { get; set; } = new List<HyperlinkUdf>();
		public IEnumerable<AssociatedIssueUdf> AssociatedIssue { get; set; } = new List<AssociatedIssueUdf>();
		/// <summary>
		/// This collection corresponds to the MultiSelect property of IssueUdfFilter, under a
		/// different name.
		/// </summary>
		public IEnumerable<MultiSelectUdf> MultiSelectList { get; set; } = new List<MultiSelectUdf>();
	}

	/// <summary>
	/// The struct constraint makes T? mean Nullable&lt;T&gt;, so Value can be null for value types.
	/// </summary>
	public class BasicUdf<T> : Udf where T : struct
	{
		public T? Value { get; set; }
	}

	public class TextUdf : Udf
	{
		public string? Value { get; set; }
	}

	/// <summary>
	/// Holds one chosen list entry as a referenced int id. MultiSelectUdf and AssociatedIssueUdf
	/// hold several.
	/// </summary>
	public class ListUdf : Udf
	{
		public ReferencedEntityIntId? Value { get; set; }
	}

	public class MultiSelectUdf : Udf
	{
		public IEnumerable<ReferencedEntityIntId>? Values { get; set; }
	}

	public class HyperlinkUdf : Udf
	{
		public string? Value { get; set; }
	}

	public class AssociatedIssueUdf : Udf
	{
		public IEnumerable<ReferencedEntityIntId>? Values { get; set; }
	}

	/// <summary>
	/// Shared by every field kind. Subclasses add only a Value or Values property.
	/// </summary>
	public class Udf
	{
		public int UdfId { get; set; }
		public int UdfIid { get; set; }
		/// <summary>
		/// Each field value carries its own private flag.
		/// </summary>
		public bool IsPrivate { get; set; }
		public string? Name { get; set; }
	}
}
