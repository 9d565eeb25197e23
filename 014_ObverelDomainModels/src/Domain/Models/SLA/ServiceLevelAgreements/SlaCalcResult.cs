/*
 * Result of a service level calculation; every field is nullable, so a lookup that matches nothing
 * can come back with all fields empty.
 */
namespace Obverel.Domain.Models.SLA.ServiceLevelAgreements;

public class SlaCalcResult
{
    public int? AgreementIid { get; set; }
    public int? ServiceLevelIid { get; set; }
    public int? DefaultSeverityIid { get; set; }
    public int? ResponseTime { get; set; }
    public string ClientType { get; set; }
}
