/*
 * Declares an asynchronous lookup of the TimeZoneManager for a user given by string id.
 */
using System.Threading.Tasks;
using Obverel.Domain.Business.IssueHub;

namespace Obverel.Domain.Business.TimeZones.Interfaces
{
    public interface ITimeZoneInteractor
    {
        Task<TimeZoneManager> GetTimeZoneManagerForUser(string userId);
    }
}
