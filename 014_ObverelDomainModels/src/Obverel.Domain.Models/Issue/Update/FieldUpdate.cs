/*
 * Holds one resolved change to an issue column: the operation, the target PatchIssueColumn, the
 * value, the category and an optional index. The five-argument constructor chains to the
 * four-argument one and then sets Index.
 */
using Obverel.Domain.Models.Patch;
using System;

namespace Obverel.Domain.Models.Issue.Update
{
    public class FieldUpdate
    {
        public FieldUpdate(PatchOperation operation, PatchIssueColumn column, object value, PatchCategory category, object index) : this(operation, column, value, category) { Index = index; }
        public FieldUpdate(PatchOperation operation, PatchIssueColumn column, object value, PatchCategory category) { Operation = operation; Column = column; Value = value; Category = category; }

        /// <summary>
        /// Operation and Index can still be changed after construction, whereas Column, Value and
        /// Category are get-only and fixed by the constructor.
        /// </summary>
        public PatchOperation Operation { get; set; }
        public PatchIssueColumn Column { get; }
        public object Value { get; }
        public PatchCategory Category { get; }
        public object Index { get; set; }
    }
}
