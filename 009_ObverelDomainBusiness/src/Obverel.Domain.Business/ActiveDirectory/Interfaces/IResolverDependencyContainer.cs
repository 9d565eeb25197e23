/*
 * Carries the tracing interactor and the current resolution container between resolvers. It can be
 * cloned as it is, or cloned with a substitute resolution container.
 */
using Obverel.Domain.Common.Interactors;

namespace Obverel.Domain.Business.ActiveDirectory.Interfaces
{
    public interface IResolverDependencyContainer
    {
        ITracingInteractor TracingInteractor { get; }
        IActiveDirectoryResolutionContainer ActiveDirectoryResolutionContainer { get; }
        IResolverDependencyContainer Clone();
        IResolverDependencyContainer
            CloneUsingSubstituteActiveDirectoryResolutionContainer(IActiveDirectoryResolutionContainer
                                                                       activeDirectoryResolutionContainerToClone);
    }
}
