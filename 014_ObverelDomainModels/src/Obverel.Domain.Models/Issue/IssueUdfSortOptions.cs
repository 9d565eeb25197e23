/*
 * Sortable field kinds numbered 0 to 7 in declaration order; Text is the default.
 */
using System;
using System.Collections.Generic;

namespace Obverel.Domain.Models.Issue
{
    public enum IssueUdfSortOptions
    {
        Text,
        LargeText,
        List,
        Date,
        Decimal,
        Number,
        YesNo,
        Hyperlink
    }
}
