/*
 * Binds the assignment history filter to its sort options through AdvancedRootFilter and adds no
 * members of its own.
 */
using System;
using Obverel.Domain.Models.Filters;
using Iid = System.Int32;

namespace Obverel.Domain.Models.Issue.History.IssueAssignmentHistory 
{
    public class IssueAssignmentHistoryRootFilter : AdvancedRootFilter<IssueAssignmentHistoryFilter, IssueAssignmentHistorySortOptions>
	{
    }
}
