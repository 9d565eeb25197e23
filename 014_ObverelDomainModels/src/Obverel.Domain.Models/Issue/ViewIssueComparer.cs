/*
 * Works out which patchable parts of an issue differ between two ViewIssue snapshots, yielding one
 * PatchIssueFieldPaths value for each difference in a fixed order: basic fields, users, reference
 * entities, custom record fields, one entry covering all user-defined fields, then assets.
 * Reference entities are judged only by Iid. Asset sets and multi-value field sets are compared as
 * sorted id sequences, so their order does not matter. Each typed collection of user-defined
 * fields is matched entry by entry on UdfIid, using an equality rule for that type.
 */
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.Issue.Update;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obverel.Domain.Models.Issue
{
    public static class ViewIssueComparer
    {
        /// <summary>
        /// Because this is an iterator, the comparisons run only as the caller enumerates, so
        /// stopping early skips the rest, and snapshots altered before enumeration are compared in
        /// their altered state.
        /// </summary>
        public static IEnumerable<PatchIssueFieldPaths> GetModifiedFields(ViewIssue oldIssue, ViewIssue newIssue)
        {
            // If either snapshot is null the sequence is empty, which is the same result two
            // identical issues give.
            if (oldIssue == null || newIssue == null)
                yield break;

            // ---------------- BASIC FIELDS ----------------

            if (oldIssue.Subject != newIssue.Subject)
                yield return PatchIssueFieldPaths.Subject;

            if (oldIssue.Description != newIssue.Description)
                yield return PatchIssueFieldPaths.Description;

            if (oldIssue.TargetDate != newIssue.TargetDate)
                yield return PatchIssueFieldPaths.TargetDate;

            if (oldIssue.RequiredByDate != newIssue.RequiredByDate)
                yield return PatchIssueFieldPaths.RequiredByDate;

            if (oldIssue.ShouldSuppressEmailNotifications != newIssue.ShouldSuppressEmailNotifications)
                yield return PatchIssueFieldPaths.ShouldSuppressEmailNotifications;

            // ---------------- USERS ----------------

            if (HasReferencedEntityChanged(
                oldIssue.AssignedToUser,
                newIssue.AssignedToUser))
                yield return PatchIssueFieldPaths.AssignedToUser;

            // Like every reference check here, this compares Iid only: old and new users that both
            // have Iid 12 but differ in other fields yield nothing, while null against a user
            // yields the path.
            if (HasReferencedEntityChanged(
                oldIssue.SubmittedByUser,
                newIssue.SubmittedByUser))
                yield return PatchIssueFieldPaths.SubmittedByUser;

            if (HasReferencedEntityChanged(
                oldIssue.NextActionUser,
                newIssue.NextActionUser))
                yield return PatchIssueFieldPaths.NextActionUser;

            // ---------------- REFERENCE ENTITIES ----------------

            if (HasReferencedEntityChanged(oldIssue.Cause, newIssue.Cause))
                yield return PatchIssueFieldPaths.Cause;

            if (HasReferencedEntityChanged(oldIssue.Class, newIssue.Class))
                yield return PatchIssueFieldPaths.Class;

            if (HasReferencedEntityChanged(oldIssue.ConfigItem, newIssue.ConfigItem))
                yield return PatchIssueFieldPaths.ConfigItem;

            if (HasReferencedEntityChanged(oldIssue.IssueType, newIssue.IssueType))
                yield return PatchIssueFieldPaths.IssueType;

            if (HasReferencedEntityChanged(oldIssue.Location, newIssue.Location))
                yield return PatchIssueFieldPaths.Location;

            if (HasReferencedEntityChanged(oldIssue.Organization, newIssue.Organization))
                yield return PatchIssueFieldPaths.Organization;

            if (HasReferencedEntityChanged(oldIssue.Priority, newIssue.Priority))
                yield return PatchIssueFieldPaths.Priority;

            if (HasReferencedEntityChanged(oldIssue.Project, newIssue.Project))
                yield return PatchIssueFieldPaths.Project;

            if (HasReferencedEntityChanged(oldIssue.ResponsibleDepartment, newIssue.ResponsibleDepartment))
                yield return PatchIssueFieldPaths.ResponsibleDepartment;

            if (HasReferencedEntityChanged(oldIssue.Severity, newIssue.Severity))
                yield return PatchIssueFieldPaths.Severity;

            if (HasReferencedEntityChanged(oldIssue.SubStatus, newIssue.SubStatus))
                yield return PatchIssueFieldPaths.Substatus;

            if (HasReferencedEntityChanged(oldIssue.SubType1, newIssue.SubType1))
                yield return PatchIssueFieldPaths.SubType1;

            if (HasReferencedEntityChanged(oldIssue.SubType2, newIssue.SubType2))
                yield return PatchIssueFieldPaths.SubType2;

            if (HasReferencedEntityChanged(oldIssue.SubType3, newIssue.SubType3))
                yield return PatchIssueFieldPaths.SubType3;

            if (HasReferencedEntityChanged(oldIssue.SubType4, newIssue.SubType4))
                yield return PatchIssueFieldPaths.SubType4;

            // ---------------- CUSTOM RECORD FIELDS ----------------

            if (oldIssue.CustomRecordField1 != newIssue.CustomRecordField1)
                yield return PatchIssueFieldPaths.CustomRecordField1;

            if (oldIssue.CustomRecordField2 != newIssue.CustomRecordField2)
                yield return PatchIssueFieldPaths.CustomRecordField2;

            if (oldIssue.CustomRecordField3 != newIssue.CustomRecordField3)
                yield return PatchIssueFieldPaths.CustomRecordField3;

            if (oldIssue.CustomRecordField4 != newIssue.CustomRecordField4)
                yield return PatchIssueFieldPaths.CustomRecordField4;

            if (oldIssue.CustomRecordField5 != newIssue.CustomRecordField5)
                yield return PatchIssueFieldPaths.CustomRecordField5;

            // ---------------- UDF FIELDS (Intent-level detection) ----------------

            // Check if any UDF fields were modified (any UDF type)
            if (HasUdfsChanged(oldIssue.Udfs, newIssue.Udfs))
                yield return PatchIssueFieldPaths.UserDefined;

            // ---------------- ASSETS ----------------

            if (HasAssetsChanged(oldIssue.Assets, newIssue.Assets))
                yield return PatchIssueFieldPaths.Asset;
        }

        // ================= HELPERS =================

        private static bool HasReferencedEntityChanged<TId, TIid>(
            ReferencedEntity<TId, TIid> oldEntity,
            ReferencedEntity<TId, TIid> newEntity)
            where TId : IComparable
            where TIid : struct
        {
            // Two nulls mean unchanged and one null means changed; otherwise only the Iid values
            // are compared, through the default equality comparer for TIid?, and every other field
            // of the entities is ignored.
            if (oldEntity == null && newEntity == null)
                return false;

            if (oldEntity == null || newEntity == null)
                return true;

            return !EqualityComparer<TIid?>.Default.Equals(
                oldEntity.Iid,
                newEntity.Iid);
        }

        private static bool HasAssetsChanged(
            IEnumerable<ReferencedEntityIntId> oldAssets,
            IEnumerable<ReferencedEntityIntId> newAssets)
        {
            // A null asset collection is treated as empty, so null against an empty list counts as
            // unchanged.
            var oldIds = (oldAssets ?? Enumerable.Empty<ReferencedEntityIntId>())
                .Select(x => x.Iid)
                .OrderBy(x => x);

            var newIds = (newAssets ?? Enumerable.Empty<ReferencedEntityIntId>())
                .Select(x => x.Iid)
                .OrderBy(x => x);

            // Sorting first makes the check ignore order but not duplicates: [3, 1] equals [1, 3],
            // while [1, 1] differs from [1].
            return !oldIds.SequenceEqual(newIds);
        }

        // Returns true if any UDF field values changed between oldUdfs and newUdfs
        private static bool HasUdfsChanged(IssueUdfs oldUdfs, IssueUdfs newUdfs)
        {
            // It stops at the first typed collection that differs, so the order of the checks
            // below changes how much work is done, not the result.
            if (oldUdfs == null && newUdfs == null)
                return false;
            if (oldUdfs == null || newUdfs == null)
                return true;

            if (HasUdfCollectionChanged(
                oldUdfs.Text,
                newUdfs.Text,
                (o, n) => o.Value == n.Value))
                return true;

            if (HasUdfCollectionChanged(
                oldUdfs.LargeText,
                newUdfs.LargeText,
                (o, n) => o.Value == n.Value))
                return true;

            // List values are compared by the Iid of the chosen item; with ?., a missing item on
            // both sides counts as equal, and a missing item against a chosen one counts as a
            // change.
            if (HasUdfCollectionChanged(
                oldUdfs.List,
                newUdfs.List,
                (o, n) => o.Value?.Iid == n.Value?.Iid))
                return true;
                        
            // Equal when both values are empty or both hold equal values; one empty and one set is
            // a change.
            if (HasUdfCollectionChanged(
                oldUdfs.Date,
                newUdfs.Date,
                (o, n) => o.Value.HasValue != n.Value.HasValue ? false : !o.Value.HasValue || o.Value.Value == n.Value.Value))
                return true;            
            
            if (HasUdfCollectionChanged(
                oldUdfs.Decimal,
                newUdfs.Decimal,
                (o, n) => o.Value == n.Value))
                return true;

            if (HasUdfCollectionChanged(
                oldUdfs.Number,
                newUdfs.Number,
                (o, n) => o.Value == n.Value))
                return true;

            if (HasUdfCollectionChanged(
                oldUdfs.YesNo,
                newUdfs.YesNo,
                (o, n) => o.Value == n.Value))
                return true;

            if (HasUdfCollectionChanged(
                oldUdfs.Hyperlink,
                newUdfs.Hyperlink,
                (o, n) => o.Value == n.Value))
                return true;

            // Associated issues are compared as sorted Iid sequences with null Values treated as
            // empty, so [7, 2] against [2, 7] is unchanged, but dropping either id is a change.
            if (
                HasUdfCollectionChanged(
                    oldUdfs.AssociatedIssue,
                    newUdfs.AssociatedIssue,
                (o, n) => (o.Values?
                                    .Select(x => x.Iid)
                                    .OrderBy(x => x) ?? Enumerable.Empty<int?>())
                                    .SequenceEqual(n.Values?
                                                        .Select(x => x.Iid)
                                                        .OrderBy(x => x) ?? Enumerable.Empty<int?>()
                    )
                )
            )
                    return true;

            // Multi-select lists follow the same rule, and duplicates are kept, so a selection of
            // [4] replaced by [4, 4] counts as changed.
            if (HasUdfCollectionChanged(
           oldUdfs.MultiSelectList,
           newUdfs.MultiSelectList,
           (o, n) => (o.Values?
                               .Select(x => x.Iid)
                               .OrderBy(x => x) ?? Enumerable.Empty<int?>())
                               .SequenceEqual(n.Values?
                                                   .Select(x => x.Iid)
                                                   .OrderBy(x => x) ?? Enumerable.Empty<int?>()
           )))
                return true;

            // Reached only when every typed collection matched.
            return false;
        }

        // Generic comparator for UDF collections
        private static bool HasUdfCollectionChanged<T>(
            IEnumerable<T> oldCol,
            IEnumerable<T> newCol,
            Func<T, T, bool> comparer) where T : Udf
        {
            // Null collections become empty lists, so null and empty compare equal; materialising
            // also keeps the lookups below from enumerating the source again.
            var oldList = oldCol?.ToList() ?? new List<T>();
            var newList = newCol?.ToList() ?? new List<T>();

            // A difference in count catches added or removed fields before any matching.
            if (oldList.Count != newList.Count)
                return true;

            foreach (var oldItem in oldList)
            {
                // Pairs entries by UdfIid, not by position: old {10=a, 11=b} against new {11=b,
                // 10=a} gives false, while old {10=a, 11=b} against new {10=a, 12=b} finds no
                // match for 11 and gives true.
                var match = newList.FirstOrDefault(x => x.UdfIid == oldItem.UdfIid);
                if (match == null || !comparer(oldItem, match))
                    return true;
            }

            return false;
        }
    }
}
