/*
 * Field paths for patching issue values, numbered implicitly from 0.
 */
using System;
using System.Collections.Generic;

namespace Obverel.Domain.Models.Issue.Update
{
    public enum PatchIssueUdFieldPaths
    {
        Text,
        LargeText,
        List,
        Date,
        Decimal,
        Number,
        YesNo,
        Hyperlink,
        AssociatedIssue,
        MultiSelect,

        // Names the other parts use for this enum.
        IndexedDates,
        /// <summary>
        /// From IndexedDates on these are distinct values, not aliases: IndexedDates is 10, this
        /// one 11, and UdfMultiSelectList 17.
        /// </summary>
        IndexedNumbers,
        IndexedYesNos,
        TextField,
        UdfAssociatedIssues,
        UdfFieldValueCurrency,
        UdfFieldValueEmail,
        UdfMultiSelectList,
    }
}
