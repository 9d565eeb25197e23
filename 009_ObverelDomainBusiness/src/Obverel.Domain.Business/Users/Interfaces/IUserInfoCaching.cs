/*
 * Contract for fetching a user model by string id, asynchronously.
 */
using System.Threading.Tasks;
using Obverel.Domain.Models.User;

namespace Obverel.Domain.Business.Users.Interfaces;

public interface IUserInfoCaching
{
    Task<User> GetById(string userId);
}
