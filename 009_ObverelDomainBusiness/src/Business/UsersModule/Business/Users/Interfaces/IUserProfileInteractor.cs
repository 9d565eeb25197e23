/*
 * Declares profile lookup by string user ID or by int user number, each taking the initiating
 * user.
 */
using Obverel.Domain.Models;
using Obverel.Domain.Models.User;

namespace Obverel.Domain.Business.Users.Interfaces;

public interface IUserProfileInteractor
{
    Task<ServiceLayerResponse<UserProfile>> GetProfile(string userId, IUserIds initiatingUser);
    Task<ServiceLayerResponse<UserProfile>> GetProfile(int userNumber, IUserIds initiatingUser);
}
