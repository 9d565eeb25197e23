/*
 * Declares an asynchronous lookup that returns a ContextUser for a string user ID.
 */
using Obverel.Domain.Models.Visibility;

namespace Obverel.Domain.Business.Visibility.Interfaces;

public interface IContextUserInteractor
{
    Task<ContextUser> GetContextUserInfo(string userId);
}
