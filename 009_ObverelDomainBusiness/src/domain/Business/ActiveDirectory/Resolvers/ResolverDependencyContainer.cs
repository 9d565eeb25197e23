/*
 * Bundles the resolution container and tracing interactor that each resolver's Resolve method
 * reads. Both are set once in the constructor and exposed read-only. The two clone methods build a
 * new holder around a freshly constructed ActiveDirectoryResolutionContainer while reusing the
 * same tracing interactor.
 */
using Obverel.Domain.Business.ActiveDirectory.Interfaces;
using Obverel.Domain.Business.ActiveDirectory.Models;
using Obverel.Domain.Common.Interactors;

namespace Obverel.Domain.Business.ActiveDirectory.Resolvers
{
    internal class ResolverDependencyContainer : IResolverDependencyContainer
    {
        private readonly ITracingInteractor _tracingInteractor;
        private readonly IActiveDirectoryResolutionContainer _activeDirectoryResolutionContainer;

        public ITracingInteractor TracingInteractor => _tracingInteractor;

        public IActiveDirectoryResolutionContainer ActiveDirectoryResolutionContainer =>
            _activeDirectoryResolutionContainer;

        public ResolverDependencyContainer(IActiveDirectoryResolutionContainer activeDirectoryResolutionContainer, ITracingInteractor tracingInteractor)
        {
            _activeDirectoryResolutionContainer = activeDirectoryResolutionContainer;
            _tracingInteractor = tracingInteractor;
        }

        /// <summary>
        /// Passes the current container's user set and ErrorContainerSet explicitly into the new
        /// container.
        /// </summary>
        public IResolverDependencyContainer Clone() =>
            new ResolverDependencyContainer(
                new ActiveDirectoryResolutionContainer(
                    ActiveDirectoryResolutionContainer, 
                    ActiveDirectoryResolutionContainer.ResolvableUserSet, 
                    ActiveDirectoryResolutionContainer.ErrorContainerSet
                    ), 
                TracingInteractor
            );

        /// <summary>
        /// Builds from the supplied container rather than the current one. It uses the two-argument
        /// constructor, so unlike Clone it passes no ErrorContainerSet, and the current container
        /// is not used.
        /// </summary>
        public IResolverDependencyContainer CloneUsingSubstituteActiveDirectoryResolutionContainer(
            IActiveDirectoryResolutionContainer activeDirectoryResolutionContainerToClone
        ) =>
            new ResolverDependencyContainer(
                new ActiveDirectoryResolutionContainer(activeDirectoryResolutionContainerToClone, activeDirectoryResolutionContainerToClone.ResolvableUserSet),
                TracingInteractor
            );
    }
}
