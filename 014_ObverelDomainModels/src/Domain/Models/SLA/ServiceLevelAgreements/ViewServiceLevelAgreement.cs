/*
 * A stored service level agreement as read back, with audit fields and the terms of its service
 * level.
 */
using System;

namespace Obverel.Domain.Models.SLA.ServiceLevelAgreements;

public class ViewServiceLevelAgreement
{
    /// <summary>
    /// Read-only alias that always returns Id.
    /// </summary>
    public int Iid => Id;

    public int Id { get; set; }
    public int ServiceLevelIid { get; set; }
    public string ClientType { get; set; }
    public int ClientIid { get; set; }
    /// <summary>
    /// Named DefaultSeverityIid here, while the create and update inputs carry SeverityIid.
    /// </summary>
    public int DefaultSeverityIid { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public string CreatedBy { get; set; }
    public Nullable<int> CreatedByUserIid { get; set; }
    public Nullable<DateTime> CreatedDate { get; set; }
    public string ModifiedBy { get; set; }
    public Nullable<int> ModifiedByUserIid { get; set; }
    public Nullable<DateTime> ModifiedDate { get; set; }
    
    /// <summary>
    /// Nested terms object; it can be null when none are loaded.
    /// </summary>
    public ServiceLevelTerms Terms { get; set; }
}
