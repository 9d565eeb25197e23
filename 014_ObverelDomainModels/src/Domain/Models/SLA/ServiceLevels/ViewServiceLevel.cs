/*
 * Extends the update shape with creation and change audit fields for reading back a service level.
 */
using System;

namespace Obverel.Domain.Models.SLA.ServiceLevels;

public class ViewServiceLevel : UpdateServiceLevel
{
    public string ModifiedBy { get; set; }
    public Nullable<int> ModifiedByUserIid { get; set; }
    public Nullable<DateTime> ModifiedDate { get; set; }
    public string CreatedBy { get; set; }
    public Nullable<int> CreatedByUserIid { get; set; }
    public Nullable<DateTime> CreatedDate { get; set; }
}
