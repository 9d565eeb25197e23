/*
 * Resolves department mappings asynchronously, from a resolver container into a resolution
 * container.
 */
using System.Threading.Tasks;

namespace Obverel.Domain.Business.ActiveDirectory.Interfaces
{
    public interface IDepartmentMappingResolver
    {
        Task<IActiveDirectoryResolutionContainer> ResolveAsync(IResolverDependencyContainer resolverDependencyContainer);
    }
}
