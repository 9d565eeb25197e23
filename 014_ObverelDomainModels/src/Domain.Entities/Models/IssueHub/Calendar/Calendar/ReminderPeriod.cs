/*
 * Reminder period units numbered zero to four, with None as the zero default.
 */
namespace Obverel.Domain.Models.Calendar
{
    public enum ReminderPeriod
    {
        None = 0,
        Days = 1,
        Weeks = 2,
        Months = 3,       
        Years = 4
    }
}
