/*
 * Scheduled Active Directory import: schedule and parameter ids, group OU, frequency, day, time,
 * the optional ADLastImportDate and ADTimeToRun, the flags and the modifier.
 */
namespace Obverel.Domain.Models.IdentityManagement;

public class ViewActiveDirectoryScheduledImport
{
    public int ScheduleID { get; set; }
    public int ADParametersID { get; set; }
    public string ADGroupOU { get; set; }
    public string ADFreq { get; set; }
    public string ADDay { get; set; }
    public DateTime ADTime { get; set; }
    public DateTime? ADLastImportDate { get; set; }
    public DateTime? ADTimeToRun { get; set; }
    public bool? ADNewFlag { get; set; }
    public bool ADInactive { get; set; }
    public ReferencedEntityStringId ModifiedBy { get; set; }
}
