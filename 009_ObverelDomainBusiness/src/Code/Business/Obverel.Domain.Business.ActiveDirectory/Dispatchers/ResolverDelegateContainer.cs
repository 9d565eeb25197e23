/*
 * Wraps one resolver delegate, either a synchronous function or a Task-returning one, each taking
 * an IResolverDependencyContainer and producing an IActiveDirectoryResolutionContainer. Instances
 * come only from the two static factories, which fill one delegate slot and leave the other null.
 * Callers test IsAsynchronousResolverDelegateDefined to pick which property to invoke.
 */
using Obverel.Domain.Business.ActiveDirectory.Interfaces;
using Obverel.Domain.Business.ActiveDirectory.Resolvers;
using System;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.ActiveDirectory.Dispatchers
{
    internal class ResolverDelegateContainer
    {
        private readonly Func<IResolverDependencyContainer, IActiveDirectoryResolutionContainer> _resolverDelegateSync;
        private readonly Func<IResolverDependencyContainer, Task<IActiveDirectoryResolutionContainer>> _resolverDelegateAsync;

        public Func<IResolverDependencyContainer, IActiveDirectoryResolutionContainer> ResolverDelegateSync => _resolverDelegateSync;

        public Func<IResolverDependencyContainer, Task<IActiveDirectoryResolutionContainer>> ResolverDelegateAsync => _resolverDelegateAsync;

        /// <summary>
        /// True only when built by FromAsynchronousResolver with a non-null delegate; a container
        /// from FromSynchronousResolver reports false because its async slot is null.
        /// </summary>
        public bool IsAsynchronousResolverDelegateDefined => _resolverDelegateAsync != null;

        /// <summary>
        /// Private, so the null pairing of the two slots is decided only by the factories below.
        /// </summary>
        private ResolverDelegateContainer
        (
            Func<IResolverDependencyContainer, IActiveDirectoryResolutionContainer> resolverDelegateSync,
            Func<IResolverDependencyContainer, Task<IActiveDirectoryResolutionContainer>> resolverDelegateAsync
        )
        {
            _resolverDelegateSync = resolverDelegateSync;
            _resolverDelegateAsync = resolverDelegateAsync;
        }

        public static ResolverDelegateContainer FromSynchronousResolver
        (
            Func<IResolverDependencyContainer, IActiveDirectoryResolutionContainer> resolverDelegateSync
        )
        {
            return new ResolverDelegateContainer
            (
                resolverDelegateSync,
                null
            );
        }

        public static ResolverDelegateContainer FromAsynchronousResolver
        (
            Func<IResolverDependencyContainer, Task<IActiveDirectoryResolutionContainer>> resolverDelegateAsync
        )
        {
            return new ResolverDelegateContainer
            (
                null,
                resolverDelegateAsync
            );
        }

    }
}
