/*
 * Recurrence frequencies numbered zero to three; None, at zero, is the default.
 */
namespace Obverel.Domain.Models.Calendar
{
    public enum RecurringFrequency
    {
        None = 0,
        Daily = 1,
        Weekly = 2,
        Monthly = 3
    }
}
