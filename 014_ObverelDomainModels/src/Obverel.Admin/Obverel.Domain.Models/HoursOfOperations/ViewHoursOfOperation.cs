/*
 * Working hours given as begin and end strings, plus the days of the week that are not worked.
 */
namespace Obverel.Domain.Models.HoursOfOperations;

public class ViewHoursOfOperation
{
    public string WorkdayBegins { get; set; }
    public string WorkdayEnds { get; set; }
    public IEnumerable<DayOfWeek> NonWorkingDays { get; set; }
}
