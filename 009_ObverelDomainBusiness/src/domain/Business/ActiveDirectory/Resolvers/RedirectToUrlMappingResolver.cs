/*
 * Fills in each user's redirect URL from the redirect mappings as a traced step, falling back to a
 * fixed default page. Resolve wraps the work in the tracing interactor and builds a new container
 * from the old one and the sequence from ResolveUserSet. ResolveUserSet sends each user, with the
 * container's redirect mapping set, to ResolveSingleUser. A user that already has a redirect URL
 * is passed through unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using Obverel.Domain.Business.ActiveDirectory.Extensions;
using Obverel.Domain.Business.ActiveDirectory.Interfaces;
using Obverel.Domain.Business.ActiveDirectory.Models;
using Obverel.Domain.Common.Interactors;
using Obverel.Domain.DataAccess.Repository.IdentityManagement;

namespace Obverel.Domain.Business.ActiveDirectory.Resolvers
{
    internal static class RedirectToUrlMappingResolver
    {
        /// <summary>
        /// Used both when no mapping matches the user and when the matching mapping has a null or
        /// empty URL.
        /// </summary>
        private const string _defaultRedirectUrl = "CSIssue_Submit.asp";

        private static IEnumerable<ResolvableActiveDirectoryUser> ResolveUserSet(
            IActiveDirectoryResolutionContainer container
        ) =>
            container.ResolvableUserSet
                .Select(ru =>
                    ResolveSingleUser(ru, container.ActiveDirectoryMappingContainer.RedirectToUrlActiveDirectoryMappingSet)
                );

        private static ResolvableActiveDirectoryUser ResolveSingleUser(
            ResolvableActiveDirectoryUser user,
            IEnumerable<RedirectToUrlActiveDirectoryMapping> mappings
        )
        {
            // A user with a non-empty RedirectToUrl keeps it; mappings are consulted only for
            // users whose URL is null or empty.
            if (!string.IsNullOrEmpty(user.RedirectToUrl) && user.RedirectToUrl.Length > 0)
            {
                return user;
            }

            var foundMapping = mappings
                .ResolveOneThatMatchesUser(user);

            // No error is recorded here: a user with no matching mapping still gets
            // _defaultRedirectUrl, and a found mapping whose RedirectToUrl is "" also yields the
            // default.
            return user
                .CloneWithResolvedRedirectToUrl(
                    foundMapping != null
                        ? GetRedirectToUrlOrDefault(foundMapping.RedirectToUrl)
                        : _defaultRedirectUrl
                );
        }

        private static string GetRedirectToUrlOrDefault(string mappedRedirecToUrl)
        {
            if (!string.IsNullOrEmpty(mappedRedirecToUrl))
            {
                return mappedRedirecToUrl;
            }

            return _defaultRedirectUrl;
        }

        public static IActiveDirectoryResolutionContainer Resolve(
            IResolverDependencyContainer resolverDependencyContainer
        ) =>
            resolverDependencyContainer
                .TracingInteractor
                .ExecuteFuncWithBeforeAndAfterTraceSteps(
                    () => new ActiveDirectoryResolutionContainer(
                        resolverDependencyContainer.ActiveDirectoryResolutionContainer,
                        ResolveUserSet(resolverDependencyContainer.ActiveDirectoryResolutionContainer)
                    ), Domain.Common.Globals.Globals.TraceEventID.ActiveDirectory
                );
    }
}
