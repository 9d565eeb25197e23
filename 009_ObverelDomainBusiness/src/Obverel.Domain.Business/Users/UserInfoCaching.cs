/*
 * Returns a user by string id from a shared cache, loading it from the user repository when the
 * cache has no entry.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models.User;

namespace Obverel.Domain.Business.Users;

public class UserInfoCaching : IUserInfoCaching
{
    private readonly IUserRepository _userRepository;
    private readonly ICacheInteractor _cacheInteractor;

    public UserInfoCaching(IUserRepository userRepository, ICacheInteractor cacheInteractor)
    {
        _userRepository = userRepository;
        _cacheInteractor = cacheInteractor;
    }

    public async Task<User> GetById(string userId)
    {
        // The prefix keeps this lookup's entries apart from other cached values keyed by the same
        // id; for example, id "abc" becomes "GetById_abc".
        var key = $"GetById_{userId}";

        return await _cacheInteractor.GetOrSet(key,
            async () => await _userRepository.GetById(userId));
    }
}
