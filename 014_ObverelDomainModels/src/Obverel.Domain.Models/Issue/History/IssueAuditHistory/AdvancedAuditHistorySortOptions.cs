/*
 * Audit history sortable columns numbered 0 to 7 in declaration order; Id is the default.
 */
using System;

namespace Obverel.Domain.Models.Issue.History.IssueAuditHistory
{
    public enum AdvancedAuditHistorySortOptions
    {
        Id,
        IssueIid,
        Type,
        OldValue,
        NewValue,
        ModifiedBy,
        ModifiedByUserIid,
        ModifiedDate
    }
}
