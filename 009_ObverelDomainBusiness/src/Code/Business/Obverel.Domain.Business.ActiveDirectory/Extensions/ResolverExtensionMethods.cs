/*
 * Runs a resolver delegate against a resolution container, in synchronous and asynchronous forms.
 * Each method wraps the extended container together with the tracing interactor in a new
 * ResolverDependencyContainer and hands that to the delegate. The delegate therefore reaches the
 * current container through the dependency container rather than receiving it directly, and its
 * return value becomes the method's result.
 */
using Obverel.Domain.Business.ActiveDirectory.Interfaces;
using Obverel.Domain.Business.ActiveDirectory.Resolvers;
using Obverel.Domain.Common.Interactors;
using System;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.ActiveDirectory.Extensions
{
    internal static class ResolverExtensionMethods
    {
        public static IActiveDirectoryResolutionContainer ApplyResolverToResolutionContainer
        (
            this IActiveDirectoryResolutionContainer initialActiveDirectoryResolutionContainer,
            Func<IResolverDependencyContainer, IActiveDirectoryResolutionContainer> resolverDelegate,
            IResolverDependencyContainer intialResolverDependencyContainer,
            ITracingInteractor tracingInteractor
        )
        {
            // A fresh dependency container is built on every call, so the delegate works from this
            // container and this tracing interactor.
            var resolverDependencyContainer = new ResolverDependencyContainer(initialActiveDirectoryResolutionContainer, tracingInteractor);
            return resolverDelegate(resolverDependencyContainer);
        }

        public static async Task<IActiveDirectoryResolutionContainer> ApplyResolverToResolutionContainerAsync
        (
            this IActiveDirectoryResolutionContainer initialActiveDirectoryResolutionContainer,
            Func<IResolverDependencyContainer, Task<IActiveDirectoryResolutionContainer>> resolverDelegateAsync,
            IResolverDependencyContainer intialResolverDependencyContainer,
            ITracingInteractor tracingInteractor
        )
        {
            // Same wrapping as the synchronous version; the delegate's task is awaited and its
            // result returned.
            var resolverDependencyContainer = new ResolverDependencyContainer(initialActiveDirectoryResolutionContainer, tracingInteractor);
            return await resolverDelegateAsync(resolverDependencyContainer);
        }

    }
}
