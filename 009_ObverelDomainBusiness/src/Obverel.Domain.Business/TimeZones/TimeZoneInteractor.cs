/*
 * Resolves two time zone names, the given user's and the system-wide one, and wraps them in a
 * TimeZoneManager. Both names come from the time zone repository by numeric id. The user's id is
 * read from the user record and the system id from an application parameter, and the two lookups
 * run one after the other.
 */
using Obverel.Domain.Business.IssueHub;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.TimeZones.Interfaces;
using Obverel.Domain.DataAccess.Repository.DateAndTime.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.TimeZones
{
    public class TimeZoneInteractor : ITimeZoneInteractor
    {
        private readonly IApplicationParameterInteractor _applicationParameterInteractor;
        private readonly ITimeZoneRepository _timeZoneRepository;
        private readonly IUserRepository _userRepository;

        public TimeZoneInteractor(
            IApplicationParameterInteractor applicationParameterInteractor,
            ITimeZoneRepository timeZoneRepository,
            IUserRepository userRepository
        )
        {
            _applicationParameterInteractor = applicationParameterInteractor;
            _timeZoneRepository = timeZoneRepository;
            _userRepository = userRepository;
        }

        public async Task<TimeZoneManager> GetTimeZoneManagerForUser(string userId)
        {
            // The user's zone is fetched before the system zone, and the TimeZoneManager
            // constructor receives them in that order.
            var userTimeZone = await GetTimeZoneNameForUser(userId);
            var systemTimeZone = await GetTimezoneNameForSystemTimeZone();
            return new TimeZoneManager(userTimeZone, systemTimeZone);
        }

        private async Task<string> GetTimeZoneNameForUser(string currentLoggedInUser)
        {
            // The id must match an existing user: a null result would throw when TimeZone is read
            // on the next line.
            var user = await _userRepository.GetById(currentLoggedInUser);
            var userTimeZoneId = user.TimeZone;
            return await GetTimeZoneNameFromId(userTimeZoneId);
        }

        private Task<string> GetTimezoneNameForSystemTimeZone()
        {
            // Reads the "TimeZoneID" application parameter as an integer, passing 26 and false
            // along with the name.
            var timeZoneId = _applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsInt32("TimeZoneID", 26, false);
            return GetTimeZoneNameFromId(timeZoneId);
        }

        private async Task<string> GetTimeZoneNameFromId(int timezoneId)
        {
            var timeZone = await _timeZoneRepository.FindAsync(timezoneId);
            // Returns the name stored on the found record; a null record for an unknown id would
            // throw here.
            return timeZone.TimeZone;
        }
    }
}
