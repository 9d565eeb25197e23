/*
 * Fills in a home page id for each Active Directory user that lacks one. Resolve wraps the work in
 * a trace step and returns a new container built from the original, the resolved user set and a
 * null error set. A user keeps an id it already has. Otherwise the mapping chosen by
 * ResolveOneThatMatchesUser supplies it, falling back to the default of 1.
 */
using Obverel.Domain.Business.ActiveDirectory.Extensions;
using Obverel.Domain.Business.ActiveDirectory.Interfaces;
using Obverel.Domain.Business.ActiveDirectory.Models;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Interactors;
using Obverel.Domain.DataAccess.Repository.IdentityManagement;
using System.Diagnostics;

namespace Obverel.Domain.Business.ActiveDirectory.Resolvers
{
    internal static class HomePageMappingResolver
    {
        #region Fields

        /// <summary>
        /// Used when no mapping matches the user or the matched mapping's id is null or not
        /// positive.
        /// </summary>
        private const int _defaultHomePageId = 1;

        #endregion //end of fields

        #region Private Methods

        /// <summary>
        /// Select is deferred, so no user is resolved until the returned sequence is enumerated.
        /// </summary>
        private static IEnumerable<ResolvableActiveDirectoryUser> ResolveUserSet(
            IActiveDirectoryResolutionContainer container
        )
        {
            return
                container.ResolvableUserSet.Select(
                    ru => ResolveSingleUser(ru, container.ActiveDirectoryMappingContainer.HomePageActiveDirectoryMappingSet)
                );
        }

        private static ResolvableActiveDirectoryUser ResolveSingleUser(
            ResolvableActiveDirectoryUser user,
            IEnumerable<HomePageActiveDirectoryMapping> mappings
        )
        {
            // Any existing value is kept as is, including 0 or a negative id; only a missing value
            // goes through the mappings.
            if (user.HomePageId.HasValue)
            {
                return user;
            }

            var _homePageMapping = mappings.ResolveOneThatMatchesUser(user);

            return user.CloneWithResolvedHomePageId(
                homePageId: _homePageMapping is not null
                    ? GetHomePageOrDefault(_homePageMapping.HomePageId)
                    : _defaultHomePageId
            );
        }

        private static int GetHomePageOrDefault(
            int? mappedHomePage
        )
        {
            // A mapped 7 stays 7, while null, 0 or -3 become the default 1.
            return mappedHomePage is not null && mappedHomePage.Value > 0
               ? mappedHomePage.Value
               : _defaultHomePageId;
        }

        #endregion //end of private methods

        #region Public Methods

        public static IActiveDirectoryResolutionContainer Resolve(
            IResolverDependencyContainer resolverDependencyContainer
        )
        {
            return resolverDependencyContainer.TracingInteractor.ExecuteFuncWithBeforeAndAfterTraceSteps(
               () =>
               {
                   return new ActiveDirectoryResolutionContainer(
                       resolverDependencyContainer.ActiveDirectoryResolutionContainer,
                       ResolveUserSet(resolverDependencyContainer.ActiveDirectoryResolutionContainer),
                       null
                   );
               },
               Globals.TraceEventID.ActiveDirectory,
               false,
               TraceEventType.Verbose
            );
        }

        #endregion //end of public methods
    }
}
