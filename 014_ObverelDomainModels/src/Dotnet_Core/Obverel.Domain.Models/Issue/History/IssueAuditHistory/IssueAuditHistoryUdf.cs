/*
 * One audited user-defined field value. Operation is nullable, so an entry may carry no patch
 * operation.
 */
using System;
using Obverel.Domain.Models.UserDefinedFields;

namespace Obverel.Domain.Models.Issue.History.IssueAuditHistory 
{
	public class IssueAuditHistoryUdf
	{
		public int UdfId { get; set; }
		public string UdfDisplayName { get; set; }
		public UdfType Type { get; set; }
		public string Value { get; set; }
		public PatchOperation? Operation { get; set; }
	}
}
