/*
 * Time-zone lookups: paged search, the time-zone name by user id or time-zone id, and the
 * ViewTimeZone by either key through two FindAsync overloads.
 */
using Obverel.Domain.Models;
using Obverel.Domain.Models.DateAndTime;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository.DateAndTime.Interfaces
{
    public interface ITimeZoneRepository
    {
        Task<Paged<ViewTimeZone>> Search(TimeZoneFilter filter);
        Task<string> GetTimeZoneNameFromUserId(string userId);
        Task<string> GetTimeZoneNameFromTimeZoneId(int timezoneId);
        Task<ViewTimeZone> FindAsync(int timezoneId);
        Task<ViewTimeZone> FindAsync(string userId);
    }
}
