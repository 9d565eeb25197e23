/*
 * Records an invalid login for a user id, with an optional flag that defaults to false.
 */
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository.Interfaces
{
    public interface IInvalidLoginAttemptRepository : IUserLog
    {
        Task RecordInvalidAttemptAsync(string userId, bool isRequeueSystemAccess = false);
    }

}
