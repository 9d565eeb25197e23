/*
 * Holds a user's two identifiers, a string Id and an integer Iid, and fills in whichever one was
 * not supplied by asking the user repository the first time it is read. Each property returns the
 * value passed to the constructor when there is one; otherwise it evaluates a Lazy that blocks on
 * an async repository lookup. Lookup failures are logged and rethrown. A user the repository does
 * not return yields an empty string or 0.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Threading.Tasks;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Users;

public class UserIds : IUserIds
{
    private readonly IUserRepository _userRepository;
    private readonly ILogger<UserIds> _logger;
    /// <summary>
    /// Each Lazy runs its factory at most once per instance. In the default thread-safe mode, an
    /// exception from the factory is cached and thrown again on later reads.
    /// </summary>
    private readonly Lazy<int> _lazyIid;
    private readonly Lazy<string> _lazyId;

    /// <summary>
    /// These are nullable so that a value that was not supplied differs from a real 0 or empty id.
    /// When one is set, the matching Lazy is never evaluated.
    /// </summary>
    private readonly int? _iid;
    private readonly string? _id;

    public string Id => _id ?? _lazyId.Value;
    public int Iid => _iid ?? _lazyIid.Value;

    public UserIds(ILogger<UserIds> logger, IUserRepository userRepository)
    {
        _logger = logger;
        _userRepository = userRepository;
        // Each factory looks up the missing identifier from the other one. With this constructor
        // alone neither is set, so a read of Id queries Iid 0 and a read of Iid passes a null id.
        _lazyIid = new(GetIidByIdSync);
        _lazyId = new(GetIdByIidSync);
    }

    public UserIds(ILogger<UserIds> logger, IUserRepository repository, string id) : this(logger, repository)
    {
        _id = id;
    }

    public UserIds(ILogger<UserIds> logger, IUserRepository repository, int iid) : this(logger, repository)
    {
        _iid = iid;
    }

    public UserIds(ILogger<UserIds> logger, IUserRepository repository, string id, int iid) : this(logger, repository)
    {
        _id = id;
        _iid = iid;
    }

    private string GetIdByIid()
    {
        try
        {
            // GetValueOrDefault turns an absent Iid into 0 instead of throwing.
            var userIdTask = _userRepository.GetUserIdByIid(_iid.GetValueOrDefault());
            var userId = userIdTask.GetAwaiter().GetResult();
            return userId ?? string.Empty;
        }
        catch (Exception ex)
        {
            LogAdapter.Error(_logger, ex);
            throw;
        }
    }

    private string GetIdByIidSync()
    {
        // The async lookup runs on the thread pool before the caller blocks, so its continuation
        // does not need the blocked thread. Failures surface through Result wrapped in an
        // AggregateException.
        return Task.Run(async () => await GetIdByIidAsync()).Result;
    }

    private async Task<string> GetIdByIidAsync()
    {
        try
        {
            var userId = await _userRepository.GetUserIdByIid(_iid.GetValueOrDefault());
            return userId ?? string.Empty;
        }
        catch (Exception ex)
        {
            LogAdapter.Error(_logger, ex);
            throw;
        }
    }

    /// <summary>
    ///     Retrieves the unique identifier (Iid) associated with the user ID.
    /// </summary>
    /// <returns>The Iid of the user associated with the user ID.</returns>
    private int GetIidById()
    {
        try
        {
            var iid = _userRepository.GetUserIidById(_id!).GetAwaiter().GetResult();
            return iid ?? 0;
        }
        catch (Exception ex)
        {
            LogAdapter.Error(_logger, ex);
            throw;
        }
    }

    private int GetIidByIdSync()
    {
        return Task.Run(async () => await GetIidByIdAsync()).Result;
    }

    private async Task<int> GetIidByIdAsync()
    {
        try
        {
            var iid = await _userRepository.GetUserIidById(_id!);
            return iid ?? 0;
        }
        catch (Exception ex)
        {
            LogAdapter.Error(_logger, ex);
            throw;
        }
    }
}
