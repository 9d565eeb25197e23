/*
 * Attaches to each user every user template whose mapping matches that user, as a traced step.
 * Resolve builds a new container from the current one and the users returned by the ResolveUsers
 * extension. ResolveUsers passes each user, with the container's template mapping set, to
 * ResolveTemplateMapping. Matching mappings become MappedActiveDirectoryProperty<string> pairs of
 * TemplateGroup and UserTemplateId, and a user with no match gets a single error instead.
 */
using System.Collections.Generic;
using System.Linq;
using Obverel.Domain.Business.ActiveDirectory.Extensions;
using Obverel.Domain.Business.ActiveDirectory.Interfaces;
using Obverel.Domain.Business.ActiveDirectory.Models;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.Common.Interactors;
using Obverel.Domain.DataAccess.Repository.IdentityManagement;
using Obverel.Domain.Models.User.Errors;
using Obverel.Domain.Models.User.Errors.Interfaces;

namespace Obverel.Domain.Business.ActiveDirectory.Resolvers
{
    internal static class UserTemplateMappingResolver
    {
        private const string _noTemplateMappingsFoundError = "No Template mappings found for user";

        private static IEnumerable<ResolvableActiveDirectoryUser> ResolveUsers(
            this IActiveDirectoryResolutionContainer container
        ) =>
            container.ResolvableUserSet
                .Select(user => 
                    ResolveTemplateMapping(user, container.ActiveDirectoryMappingContainer.UserTemplateActiveDirectoryMappingSet)
                );

        private static ResolvableActiveDirectoryUser ResolveTemplateMapping(
            this ResolvableActiveDirectoryUser user,
            IEnumerable<UserTemplateActiveDirectoryMapping> mappings
        )
        {
            // Unlike the organization and time zone resolvers, this keeps all matching mappings
            // rather than one; e.g. mappings for two of the user's groups yield two template
            // entries.
            var templatesFoundForUser = ResolveTemplatesForUser(user, mappings);

            if (templatesFoundForUser.Any())
            {
                return user.CloneWithUserTemplateIdsForPermissionsAndObverelGroups(templatesFoundForUser);
            }
            
            // With no match, no template clone is made; CloneWithErrors receives a set holding
            // just _noTemplateMappingsFoundError.
            return user.CloneWithErrors(GetNoTemplatesError());
        }

        private static ErrorContainerSet GetNoTemplatesError() =>
            new ErrorContainerSet(
                new IErrorContainer[] {new ErrorContainer(_noTemplateMappingsFoundError)}
            );

        /// <summary>
        /// Returns a materialized collection, so the Any check and the clone in
        /// ResolveTemplateMapping read the same items instead of rerunning the match.
        /// </summary>
        private static
            IReadOnlyCollection<MappedActiveDirectoryProperty<string>> ResolveTemplatesForUser(
                ResolvableActiveDirectoryUser user,
                IEnumerable<UserTemplateActiveDirectoryMapping> mappings
            ) =>
            mappings
                .ResolveAllThatMatchUser(user)
                .Select(tm => new MappedActiveDirectoryProperty<string>(tm.TemplateGroup, tm.UserTemplateId))
                .ToReadOnlyCollection();

        public static IActiveDirectoryResolutionContainer Resolve(
            IResolverDependencyContainer resolverDependencyContainer
        ) =>
            resolverDependencyContainer
                .TracingInteractor
                .ExecuteFuncWithBeforeAndAfterTraceSteps(
                    () =>
                        new ActiveDirectoryResolutionContainer
                        (
                            resolverDependencyContainer.ActiveDirectoryResolutionContainer,
                            resolverDependencyContainer.ActiveDirectoryResolutionContainer.ResolveUsers()
                        ), Domain.Common.Globals.Globals.TraceEventID.ActiveDirectory
                );
    }
}
