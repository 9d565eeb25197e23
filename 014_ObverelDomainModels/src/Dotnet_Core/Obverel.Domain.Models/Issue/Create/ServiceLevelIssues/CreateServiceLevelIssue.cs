/*
 * Creation input: every member of UpdateServiceLevelIssue plus an optional agreement ID.
 */
namespace Obverel.Domain.Models.Issue.Create.ServiceLevelIssues 
{
	public class CreateServiceLevelIssue : UpdateServiceLevelIssue
	{
		public int? AgreementIid { get; set; }
	}
}
