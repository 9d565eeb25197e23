/*
 * Holds two independent sets of per-field flags, one named WhenLinked and one named OnChange. Both
 * start as fresh instances with every flag false, so neither set is null by default.
 */
using static Obverel.Domain.Models.Issue.GlobalIssues.GlobalIssueSettings;

namespace Obverel.Domain.Models.Issue.GlobalIssues 
{
	public class GlobalIssueSettings
	{
		public GlobalIssueFieldSettings WhenLinked { get; set; } = new GlobalIssueFieldSettings();

		public GlobalIssueFieldSettings OnChange { get; set; } = new GlobalIssueFieldSettings();



		public class GlobalIssueFieldSettings
		{
			public bool IssueType { get; set; }
			public bool Priority { get; set; }
			public bool Substatus { get; set; }
			public bool AssignedTo { get; set; }
			public bool NextAction { get; set; }
			public bool AddNote { get; set; }
			public bool Close { get; set; }
        }
	}
}
