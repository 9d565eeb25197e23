/*
 * Builds user id holders from the string id, the integer id or both, handing each one the same
 * logger and user repository that the factory received.
 */
using Obverel.Domain.Business.Users.Factories.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Users.Factories;

/// <summary>
/// Makes <see cref="UserIds"/> that look up whichever of a user's two ids is not given.
/// </summary>
public class UserIdsFactory : IUserIdsFactory
{
    /// <summary>
    /// Typed for UserIds, not for the factory, because it is only passed on to the UserIds made
    /// here.
    /// </summary>
    private readonly ILogger<UserIds> _logger;
    private readonly IUserRepository _userRepository;

    public UserIdsFactory(ILogger<UserIds> logger, IUserRepository userRepository)
    {
        _logger = logger;
        _userRepository = userRepository;
    }

    public IUserIds Create(string id) => new UserIds(_logger, _userRepository, id);

    public IUserIds Create(int iid) => new UserIds(_logger, _userRepository, iid);

    public IUserIds Create(string id, int iid) => new UserIds(_logger, _userRepository, id, iid);
}
