/*
 * Inserts a logout record for a login, identified by its int id.
 */
using Obverel.Domain.Models;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository.Interfaces
{
    public interface IUserLogoutRepository
    {
        Task InsertUserLogout(int userLoginId);
    }

}
