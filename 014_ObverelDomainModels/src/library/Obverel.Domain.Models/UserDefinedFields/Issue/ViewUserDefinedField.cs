/*
 * Read model for an issue user-defined field: the update fields plus audit users and dates.
 */
using System;

#nullable enable

namespace Obverel.Domain.Models.UserDefinedFields.Issue
{
    public class ViewUserDefinedField : UpdateUserDefinedField
    {
        /// <summary>
        /// True when any of the field's list items has a task group.
        /// </summary>
        public bool HasItemWithTaskGroup { get; set; }
        public ReferencedEntityStringId? CreatedByUser { get; set; }
        public DateTime? CreatedDate { get; set; }
        public ReferencedEntityStringId? ModifiedByUser { get; set; }
        public DateTime? ModifiedDate { get; set; }
    }
}
