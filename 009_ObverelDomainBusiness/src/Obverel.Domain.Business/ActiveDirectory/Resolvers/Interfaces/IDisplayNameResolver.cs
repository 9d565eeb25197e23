/*
 * Resolves display names asynchronously, from a resolver container into a resolution container.
 */
using Obverel.Domain.Business.ActiveDirectory.Interfaces;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.ActiveDirectory.Resolvers.Interfaces
{
    public interface IDisplayNameResolver
    {
        Task<IActiveDirectoryResolutionContainer> ResolveAsync(IResolverDependencyContainer resolverDependencyContainer);
    }
}
