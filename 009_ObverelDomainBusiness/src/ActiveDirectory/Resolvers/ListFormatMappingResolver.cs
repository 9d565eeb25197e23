/*
 * Fills in a list format for each Active Directory user whose format is null or empty. Resolve
 * wraps the work in a trace step and returns a new container from the original, the resolved user
 * set and a null error set. The mapping chosen by ResolveOneThatMatchesUser supplies the format.
 * "Standard" is used when no mapping matches or the mapped value is null or empty.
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
    internal static class ListFormatMappingResolver
    {
        #region Fields

        private const string _defaultListFormat = "Standard";

        #endregion //end of fields

        #region Private Methods

        /// <summary>
        /// Select is deferred, so users are resolved only when the returned sequence is enumerated.
        /// </summary>
        private static IEnumerable<ResolvableActiveDirectoryUser> ResolveUserSet(
            IActiveDirectoryResolutionContainer container
        )
        {
            return
                container.ResolvableUserSet.Select(
                    ru => ResolveSingleUser(ru, container.ActiveDirectoryMappingContainer.ListFormatActiveDirectoryMappingSet)
                );
        }

        private static ResolvableActiveDirectoryUser ResolveSingleUser(
            ResolvableActiveDirectoryUser user,
            IEnumerable<ListFormatActiveDirectoryMapping> mappings
        )
        {
            // A non-empty format is kept, even whitespace such as " ", because only null and empty
            // count as missing.
            if (!string.IsNullOrEmpty(user.ListFormat) && user.ListFormat.Length > 0)
            {
                return user;
            }

            // With no matching mapping, the default is applied directly without consulting
            // GetListFormatOrDefault.
            var _listFormatMapping = mappings.ResolveOneThatMatchesUser(user);

            return user.CloneWithResolvedListFormat(
                listFormat: _listFormatMapping is not null
                    ? GetListFormatOrDefault(_listFormatMapping.ListFormat)
                    : _defaultListFormat
            );
        }

        private static string GetListFormatOrDefault(
            string? mappedListFormat
        )
        {
            // A mapped "Compact" is returned as is, while null or "" yield "Standard";
            // whitespace-only text also passes through unchanged.
            return !string.IsNullOrEmpty(mappedListFormat)
                ? mappedListFormat
                : _defaultListFormat;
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
