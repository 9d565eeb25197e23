/*
 * Contract returning users with resolved IDs, using the supplied delegate to produce a copy of
 * each user that carries its resolved ID string.
 */
using Obverel.Domain.Models.User.Interfaces;
using System;
using System.Collections.Generic;

namespace Obverel.Domain.Common.Resolvers.Interfaces
{
    public interface IUserIdResolver
    {
        IEnumerable<T> Resolve<T>(
            IEnumerable<T> resolvableUsers,
            Func<T,string,T> cloneWithResolvedUserIdAction
        )
        where T : IUserIdResolvableUser;
    }
}
