/*
 * Adds a filtered, paged search of login attempts to the members inherited from IUserLog.
 */
using Obverel.Domain.Models;
using Obverel.Domain.Models.UserLog.LoginLogoutHistory;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository.Interfaces
{
    public interface IUserLogLoginRepository : IUserLog
    {
        Task<Paged<LoginAttempt>> Search(LoginLogFilter filter);
    }

}
