/*
 * Declares asynchronous creation of a single user login history record.
 */
using Obverel.Domain.Models.User;

namespace Obverel.Domain.DataAccess.Repository.UsersLoginHistories.Interfaces;

public interface IUsersLoginHistoryRepository
{
    Task Create(UsersLoginHistory usersLoginHistory);
}
