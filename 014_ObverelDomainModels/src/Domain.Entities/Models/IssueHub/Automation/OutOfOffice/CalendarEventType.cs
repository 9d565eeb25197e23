/*
 * Calendar event kinds; OutOfOffice is set to zero, so it is the enum's default value.
 */
namespace Obverel.Domain.Models.Automation.OutOfOffice
{
    public enum CalendarEventType
    {
        OutOfOffice = 0
    }
}
