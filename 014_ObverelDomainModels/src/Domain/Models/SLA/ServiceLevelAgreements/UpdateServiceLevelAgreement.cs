/*
 * Input for changing an existing service level agreement, keyed by Id.
 */
using System;

namespace Obverel.Domain.Models.SLA.ServiceLevelAgreements;

public class UpdateServiceLevelAgreement
{
    /// <summary>
    /// Read-only alias that always returns Id; with Id = 7, Iid also reads 7.
    /// </summary>
    public int Iid => Id;

    public int Id { get; set; }
    public int ServiceLevelIid { get; set; }
    public string ClientType { get; set; }
    public int ClientIid { get; set; }
    public int SeverityIid { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
}
