/*
 * Read model for a list item, with audit users and dates. The parent field, task group and users
 * are given as referenced entities.
 */
using System;

#nullable enable

namespace Obverel.Domain.Models.UserDefinedFields.Issue.ListItems;

public class ViewUdfListItem
{
    /// <summary>
    /// Read-only alias of Iid, so both names always give the same value.
    /// </summary>
    public int Id => Iid;
    public int Iid { get; set; }
    public ReferencedEntityIntId ParentUserDefinedField { get; set; } = null!;
    public string Name { get; set; } = null!;
    public double? DisplayOrder { get; set; }
    public int? ReferenceNumber { get; set; }
    public bool IsActive { get; set; }
    public ReferencedEntityIntId? TaskGroup { get; set; }
    public ReferencedEntityStringId? CreatedByUser { get; set; }
    public DateTime? CreatedDate { get; set; }
    public ReferencedEntityStringId? ModifiedByUser { get; set; }
    public DateTime? ModifiedDate { get; set; }
}
