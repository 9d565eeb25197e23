/*
 * Scheduled import sortable columns, numbered implicitly 0 to 10 in declaration order; ScheduleID
 * is the default.
 */
namespace Obverel.Domain.Models.IdentityManagement
{
    public enum ActiveDirectoryScheduledImportSortOptions
    {
        ScheduleID,
        ADParametersID,
        ADGroupOU,
        ADFreq,
        ADDay,
        ADTime,
        ADLastImportDate,
        ADTimeToRun,
        ADNewFlag,
        ADInactive,
        ModifiedBy,
    }
}
