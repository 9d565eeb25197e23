/*
 * Column settings for an issue hub grid, where IsUDF tells whether UdfOrColumnId names a UDF or a
 * column. The update type carries only that reference and the order, with Order as a double where
 * the stored setting uses a float.
 */
using System;

namespace Obverel.Domain.DataAccess.Models.IssueHub
{
    public class IssueHubIssueColumns
    {
        public Guid Id { get; set; }
        public int UdfOrColumnId { get; set; }
        public bool IsUDF { get; set; }
        public float Order { get; set; }
        public bool IsSelected { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime ModifiedDate { get; set; }
    }

    public class SelectedIssueHubIssueColumnUpdate
    {
        public double Order { get; set; }
        public int UdfOrColumnId { get; set; }
        public bool IsUdf { get; set; }
    }
}
