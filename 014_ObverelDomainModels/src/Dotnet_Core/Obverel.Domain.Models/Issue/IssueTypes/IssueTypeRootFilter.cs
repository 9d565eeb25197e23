/*
 * Binds the issue type filter to its sort options through AdvancedRootFilter.
 */
using System;
using Obverel.Domain.Models.Filters;
using Iid = System.Int32;

namespace Obverel.Domain.Models.IssueTypes 
{
    public class IssueTypeRootFilter : AdvancedRootFilter<IssueTypeFilter, IssueTypeSortOptions>
	{
    }
}
