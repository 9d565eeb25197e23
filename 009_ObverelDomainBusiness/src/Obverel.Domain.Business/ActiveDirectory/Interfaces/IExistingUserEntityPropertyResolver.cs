/*
 * Resolves existing user entity properties asynchronously, from a resolver container into a
 * resolution container.
 */
using System.Threading.Tasks;

namespace Obverel.Domain.Business.ActiveDirectory.Interfaces
{
    public interface IExistingUserEntityPropertyResolver
    {
        Task<IActiveDirectoryResolutionContainer> ResolveAsync(IResolverDependencyContainer resolverDependencyContainer);
    }
}
