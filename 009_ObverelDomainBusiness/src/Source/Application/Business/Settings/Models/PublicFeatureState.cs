/*
 * Carries the labels and feature switches that GetPublic returns, filled from the label interactor
 * and the cached application feature state. Unlike the string dictionary built by Get, the values
 * keep their own types. It also holds the knowledge base, attachment and incoming email settings,
 * and it has no team-license flag.
 */
namespace Obverel.Domain.Business.Settings.Models
{
	public class PublicFeatureState
	{
		public string LabelIssue { get; set; }
		public string LabelIssuePlural { get; set; }
		public string LabelSubject { get; set; }
		public string LabelIssueType { get; set; }
		public string LabelIssueTypePlural { get; set; }
		public string LabelOrganization { get; set; }
		public string LabelOrganizationPlural { get; set; }
		public string LabelKnowledgeBase { get; set; }
		public string DateFormat { get; set; }
		public bool IsGoogleAnalyticsEnabled { get; set; }
		public string ChatWidgetId { get; set; }
		public string GoogleAnalyticsTrackingId { get; set; }
		public bool IsChatEnabled { get; set; }
		public bool IsCsrfEnabled { get; set; }
		public bool IsDeleteAllowedForPermittedUsers { get; set; }
		public bool IsQuickNotesEnabled { get; set; }
		public bool IsKnowledgeBaseEnabled { get; set; }
		public bool IsAttachmentsEnabled { get; set; }
		public int AttachmentsMaxSize { get; set; }
		public bool IsIncomingEmailEnabled { get; set; }
	}
}
