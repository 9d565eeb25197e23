/*
 * A stored region as read back, with its code, name and creation and change audit fields.
 */
using System;

namespace Obverel.Domain.Models.Region;

public class ViewRegion
{
    public int Iid { get; set; }
    public string Code { get; set; }
    public string Name { get; set; }
    public string CreatedBy { get; set; }
    public DateTime CreatedDate { get; set; }
    /// <summary>
    /// Nullable user numbers allow an audit entry with only a text id and no number.
    /// </summary>
    public Nullable<int> CreatedByUserNumber { get; set; }
    public string ModifiedBy { get; set; }
    public Nullable<int> ModifiedByUserNumber { get; set; }
    public Nullable<DateTime> ModifiedDate { get; set; }
}
