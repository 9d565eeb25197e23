/*
 * The terms of one service level: response and resolution times, a start and end time, start and
 * end day numbers, an off-dates flag and audit fields.
 */
using System;

namespace Obverel.Domain.Models.SLA.ServiceLevelAgreements;

public class ServiceLevelTerms
{
    public int Id { get; set; }
    public int ServiceLevelIid { get; set; }
    public int ResponseTime { get; set; }
    public int ResolutionTime { get; set; }
    public DateTime StartTime { get; set; }
    public DateTime EndTime { get; set; }
    /// <summary>
    /// StartDay and EndDay are plain integers; their meaning is set by the code that reads them.
    /// </summary>
    public int StartDay { get; set; }
    public int EndDay { get; set; }
    public bool UseOffDates { get; set; }
    public string Comment { get; set; }
    public string CreatedBy { get; set; }
    /// <summary>
    /// Audit ids and dates are nullable, so terms can be read back without creator or modifier
    /// details.
    /// </summary>
    public Nullable<int> CreatedByUserIid { get; set; }
    public Nullable<DateTime> CreatedDate { get; set; }
    public string ModifiedBy { get; set; }
    public Nullable<int> ModifiedByUserIid { get; set; }
    public Nullable<DateTime> ModifiedDate { get; set; }
}
