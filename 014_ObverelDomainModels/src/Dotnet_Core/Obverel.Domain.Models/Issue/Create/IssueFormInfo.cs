/*
 * Lists which standard fields (by name) and which user-defined fields (by ID) are required or
 * allowed, plus per-field details in UdfFieldInfo. All five sequences start as empty lists, never
 * null.
 */
using System.Collections.Generic;

namespace Obverel.Domain.Models.Issue.Create 
{
	public class IssueFormInfo
	{
		public IEnumerable<string> RequiredStandardFields { get; set; } = new List<string>();
		public IEnumerable<string> AllowedStandardFields { get; set; } = new List<string>();
		public IEnumerable<int> RequiredUdfIds { get; set; } = new List<int>();
		public IEnumerable<int> AllowedUdfIds { get; set; } = new List<int>();
		public IEnumerable<UdfFieldInfo> UdfFields { get; set; } = new List<UdfFieldInfo>();
	}

	public class UdfFieldInfo
	{
		public int UdfId { get; set; }
		public string Name { get; set; }
		public bool Required { get; set; }
		public string FieldType { get; set; }
	}
}
