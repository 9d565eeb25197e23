/*
 * A severity level as read back, with name, description, display order and audit fields.
 */
using System;

namespace Obverel.Domain.Models.SLA.Severities;

public class ViewSeverity
{
    /// <summary>
    /// Read-only alias that always returns Id.
    /// </summary>
    public int Iid => Id;

    public int Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public Nullable<double> DisplayOrder { get; set; }
    public string CreatedBy { get; set; }
    public Nullable<int> CreatedByUserIid { get; set; }
    public Nullable<DateTime> CreatedDate { get; set; }
    public string ModifiedBy { get; set; }
    public Nullable<int> ModifiedByUserIid { get; set; }
    public Nullable<DateTime> ModifiedDate { get; set; }
}
