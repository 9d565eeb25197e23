/*
 * Two Init overloads take a time zone, either as an id string or as a TimeZoneInfo.
 * GetElapsedHours measures from start to a nullable finish, given substatus pause rules.
 */
using System;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Issues.Interfaces
{
    public interface IWorkingHoursInteractor
    {
        Task Init(string timeZoneId);
        Task Init(TimeZoneInfo currentTimeZone);
        Obverel.Domain.Business.Issues.TimeOpen.IssueTimeOpen GetElapsedHours(DateTime start, DateTime? finish, System.Collections.Generic.IEnumerable<Obverel.Domain.Models.Substatuses.SubstatusPauseRule> pauseRules);
    }
}
