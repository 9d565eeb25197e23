/*
 * Turns a resolver dependency container into an Active Directory resolution container,
 * synchronously.
 */
namespace Obverel.Domain.Business.ActiveDirectory.Interfaces
{
    public interface IWrappedUserIdResolver
    {
        IActiveDirectoryResolutionContainer Resolve(IResolverDependencyContainer resolverDependencyContainer);
    }
}
