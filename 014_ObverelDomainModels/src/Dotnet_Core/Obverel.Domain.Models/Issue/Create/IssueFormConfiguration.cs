/*
 * Pairs an issue type's ID and name with its form info; the name and FormInfo are both initialized
 * non-null.
 */
namespace Obverel.Domain.Models.Issue.Create 
{
	public class IssueFormConfiguration
	{
		public int IssueTypeIid { get; set; }
		public string IssueTypeName { get; set; } = string.Empty;
		public IssueFormInfo FormInfo { get; set; } = new IssueFormInfo();
	}
}
