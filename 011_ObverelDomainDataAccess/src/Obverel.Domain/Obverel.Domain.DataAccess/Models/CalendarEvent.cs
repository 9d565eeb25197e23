/*
 * Holds a calendar event's numeric Id and its Title string.
 */
namespace Obverel.Domain.DataAccess.Models;

public class CalendarEvent
{
    public int Id { get; set; }

    public string Title { get; set; }
}
