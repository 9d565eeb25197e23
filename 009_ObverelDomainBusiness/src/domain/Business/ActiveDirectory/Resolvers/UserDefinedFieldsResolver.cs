/*
 * Fills the three user-defined fields of each user with values read from that user's Active
 * Directory search result, as a traced step. Resolve checks its argument for null, then builds a
 * new container from the current one and the sequence from ResolveUserDefinedFieldValues. For each
 * user, the mappings for fields 1, 2 and 3 are looked up by UserDefinedFieldId. Each mapping's
 * PropertyName is parsed into an AccessedActiveDirectoryProperties.Text value, and that property
 * is read from the search result. A missing or unparseable mapping leaves the field as an empty
 * string.
 */
using System.Collections.Generic;
using System.Linq;
using Obverel.Domain.Business.ActiveDirectory.Extensions;
using Obverel.Domain.Business.ActiveDirectory.Interfaces;
using Obverel.Domain.Business.ActiveDirectory.Models;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.Common.Interactors;
using Obverel.Domain.Common.Utilities;
using Obverel.Domain.Models.IdentityManagement;

namespace Obverel.Domain.Business.ActiveDirectory.Resolvers
{
    internal static class UserDefinedFieldsResolver
    {
        private static IEnumerable<ResolvableActiveDirectoryUser> ResolveUserDefinedFieldValues(
            this IActiveDirectoryResolutionContainer container
        ) =>
            container.ResolvableUserSet
                .Select(u =>
                    ResolveUserDefinedFieldValuesForUser(u, container.ActiveDirectoryMappingContainer.UserFieldsMappingSet.ToReadOnlyCollection())
                );

        private static ResolvableActiveDirectoryUser ResolveUserDefinedFieldValuesForUser(
            ResolvableActiveDirectoryUser resolvableActiveDirectoryUser,
            IReadOnlyCollection<ViewActiveDirectoryUserMapping> userMappingSet
        )
        {
            var udf1 = MapUserDefinedField(resolvableActiveDirectoryUser, userMappingSet.ForUserDefinedField(1));
            var udf2 = MapUserDefinedField(resolvableActiveDirectoryUser, userMappingSet.ForUserDefinedField(2));
            var udf3 = MapUserDefinedField(resolvableActiveDirectoryUser, userMappingSet.ForUserDefinedField(3));

            return resolvableActiveDirectoryUser.CloneWithResolvedUserDefinedFields(udf1, udf2, udf3);
        }

        private static string MapUserDefinedField(
            ResolvableActiveDirectoryUser resolvableActiveDirectoryUser,
            ViewActiveDirectoryUserMapping userMapping
        )
        {
            // The parse ignores case, so "manager" and "Manager" both match; Enum.TryParse also
            // accepts numeric strings, even ones with no named member.
            if (userMapping != null
                && System.Enum.TryParse(userMapping.PropertyName,
                    true,
                    out AccessedActiveDirectoryProperties.Text adEnumMatchingPropertyNameFromDatabase)
            )
            {
                return MapUserDefinedField(resolvableActiveDirectoryUser,
                    adEnumMatchingPropertyNameFromDatabase);
            }

            return string.Empty;
        }

        /// <summary>
        /// Manager is read from its own SearchResultContainer property; every other value goes
        /// through the Properties indexer keyed by the enum value.
        /// </summary>
        private static string MapUserDefinedField(
            ResolvableActiveDirectoryUser resolvableActiveDirectoryUser,
            AccessedActiveDirectoryProperties.Text property
        ) =>
            property switch
            {
                AccessedActiveDirectoryProperties.Text.Manager =>
                    resolvableActiveDirectoryUser.SearchResultContainer.Manager,

                _ => resolvableActiveDirectoryUser.SearchResultContainer.Properties[property]
            };

        /// <summary>
        /// SingleOrDefault returns null when no mapping has the id and throws
        /// InvalidOperationException when two or more do, so at most one mapping per field id is
        /// allowed.
        /// </summary>
        private static ViewActiveDirectoryUserMapping ForUserDefinedField(
            this IEnumerable<ViewActiveDirectoryUserMapping> mapping,
            int udfId
        ) =>
            mapping.SingleOrDefault(m => m.UserDefinedFieldId == udfId);

        public static IActiveDirectoryResolutionContainer Resolve(
            IResolverDependencyContainer resolverDependencyContainer
        )
        {
            // The null check runs before the tracing interactor is touched, so a null argument
            // fails through Throw rather than at the property access.
            Throw.IfIsNull(resolverDependencyContainer, $"{nameof(IResolverDependencyContainer)} is null");
            return resolverDependencyContainer
                .TracingInteractor
                .ExecuteFuncWithBeforeAndAfterTraceSteps(
                    () => new ActiveDirectoryResolutionContainer(
                        resolverDependencyContainer.ActiveDirectoryResolutionContainer,
                        ResolveUserDefinedFieldValues(resolverDependencyContainer.ActiveDirectoryResolutionContainer)
                    ), Domain.Common.Globals.Globals.TraceEventID.ActiveDirectory
                );
        }
    }
}
