/*
 * Sort setting for one issue hub tab on a column or UDF, per IsUdf, with SortDirection held as
 * free text.
 */
using System;

namespace Obverel.Domain.DataAccess.Models.IssueHub
{
    public class IssueHubSort
    {
        public Guid IssueHubTabId { get; set; }
        public string ColumnName { get; set; }
        public int UdfOrColumnId { get; set; }
        public bool IsUdf { get; set; }
        public string SortDirection { get; set; }
        public int UdfKeyId { get; set; }
    }
}
