/*
 * Holds one field-level audit entry and a large-field value record. It also supplies a comparer
 * that matches audit entries on issue number, type, old value, new value and modifier.
 */
using System.Collections.Generic;

namespace Obverel.Domain.Models.Issue.History.IssueAuditHistory 
{
	public class GenericIssueAudit
    {
        public int IssueNbr { get; set; }
        public string ModifiedBy { get; set; }
        public string OldValue { get; set; }
        public string NewValue { get; set; }
        public string Type { get; set; }
        public AuditField AuditField { get; set; }
    }

    public class LargeFieldIssueAudit
    {
        public int AuditID { get; set; }
        public string FieldValue { get; set; }
        public bool IsNewValue { get; set; }
    }

    public class GenericIssueAuditEqualityComparer : IEqualityComparer<GenericIssueAudit>
    {
        public bool Equals(GenericIssueAudit x, GenericIssueAudit y)
        {
            // The same reference, including both being null, counts as equal; exactly one null
            // counts as unequal.
            if (ReferenceEquals(x, y)) return true;
            if (x == null || y == null) return false;
            // AuditField is not compared, so entries that differ only there count as equal.
            return x.IssueNbr == y.IssueNbr
                && x.Type == y.Type
                && x.OldValue == y.OldValue
                && x.NewValue == y.NewValue
                && x.ModifiedBy == y.ModifiedBy;
        }

        public int GetHashCode(GenericIssueAudit obj)
        {
            // Combines the same five members by multiplying by 397 and XOR-ing, with null strings
            // counting as 0. A null obj throws here, unlike in Equals.
            return ((((obj.IssueNbr * 397) 
                ^ (obj.Type?.GetHashCode() ?? 0)) * 397
                ^ (obj.OldValue?.GetHashCode() ?? 0)) * 397
                ^ (obj.NewValue?.GetHashCode() ?? 0)) * 397
                ^ (obj.ModifiedBy?.GetHashCode() ?? 0);
        }
    }
}
