/*
 * Resolves each Active Directory user's organization from the organization mapping set in the
 * resolution container, as one traced step. Resolve runs the work inside the tracing interactor.
 * GenerateNewContainerWithResolvedUserOrganizationMappings pairs every user in ResolvableUserSet
 * with those mappings. CloneUserWithResolvedOrganizationOrError turns each lookup into either a
 * clone carrying the organization id or a clone carrying an error. The lookup tries the user's
 * distinguished name first and falls back to group membership, and the result is a new container
 * built from the original plus the new user sequence.
 */
using System.Collections.Generic;
using System.Linq;
using Obverel.Domain.Business.ActiveDirectory.Extensions;
using Obverel.Domain.Business.ActiveDirectory.Interfaces;
using Obverel.Domain.Business.ActiveDirectory.Models;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.Common.Interactors;
using Obverel.Domain.DataAccess.Repository.IdentityManagement;
using Obverel.Domain.Models.IdentityManagement;
using Obverel.Domain.Models.User.Errors;

namespace Obverel.Domain.Business.ActiveDirectory.Resolvers
{
    internal static class OrganizationMappingResolver
    {
        private static IActiveDirectoryResolutionContainer GenerateNewContainerWithResolvedUserOrganizationMappings(
            IActiveDirectoryResolutionContainer activeDirectoryResolutionContainer
        )
        {
            // Select is deferred, so CloneUserWithResolvedOrganizationOrError runs for a user only
            // when this sequence is enumerated, not when this line runs.
            IEnumerable<ResolvableActiveDirectoryUser> userSet =
                activeDirectoryResolutionContainer
                    .ResolvableUserSet
                    .Select(x => CloneUserWithResolvedOrganizationOrError(
                        x,
                        activeDirectoryResolutionContainer.ActiveDirectoryMappingContainer.OrganizationActiveDirectoryMappingSet)
                    );

            return new ActiveDirectoryResolutionContainer(
                activeDirectoryResolutionContainer,
                userSet
            );
        }

        private static ResolvableActiveDirectoryUser CloneUserWithResolvedOrganizationOrError(
            ResolvableActiveDirectoryUser resolvableActiveDirectoryUser,
            IEnumerable<OrganizationActiveDirectoryMapping> organizationMappings
        )
        {
            OrganizationActiveDirectoryMapping foundMapping =
                FindOrganizationMappingByDistingushedNameOrGroup(
                    resolvableActiveDirectoryUser,
                    organizationMappings
                );

            // A distinguished-name match wins over a group match; when neither matches,
            // foundMapping is null and the user gets the error below instead of an organization
            // id.
            if (foundMapping != null)
            {
                // The resolved value stores the mapping's TemplateGroup together with its
                // OrganizationId.
                return resolvableActiveDirectoryUser.CloneWithResolvedOrganizationId(
                    new MappedActiveDirectoryProperty<int?>(
                        foundMapping.TemplateGroup,
                        foundMapping.OrganizationId
                    )
                );
            }

            return resolvableActiveDirectoryUser.CloneWithErrors(
                ErrorContainerSet.FromSingleErrorContainer(
                    new ErrorContainer("No Organization mapping found.")
                )
            );
        }

        private static OrganizationActiveDirectoryMapping FindOrganizationMappingByDistingushedNameOrGroup(
            ResolvableActiveDirectoryUser resolvableActiveDirectoryUser,
            IEnumerable<OrganizationActiveDirectoryMapping> organizationMappings
        )
        {
            // The mappings are copied into one list so both lookups below walk the same items
            // instead of enumerating the source twice.
            List<OrganizationActiveDirectoryMapping> organizationMappingsList = organizationMappings.EmptyEnumerableIfNull().ToList();
            // ?? makes the group search run only when no mapping matched the distinguished name;
            // e.g. if one mapping matches the DN and another matches a group in MemberOf, the DN
            // mapping is returned.
            return organizationMappingsList
                       .FindByMatchOnUserDistinguishedName(resolvableActiveDirectoryUser.SearchResultContainer
                           .DistinguishedName)
                   ?? organizationMappingsList
                       .FindByMatchOnActiveDirectoryGroups(
                           resolvableActiveDirectoryUser.SearchResultContainer.MemberOf);
        }

        public static IActiveDirectoryResolutionContainer Resolve(
            IResolverDependencyContainer resolverDependencyContainer
        ) =>
            resolverDependencyContainer
                .TracingInteractor
                .ExecuteFuncWithBeforeAndAfterTraceSteps(
                    () =>
                        GenerateNewContainerWithResolvedUserOrganizationMappings(
                            resolverDependencyContainer.ActiveDirectoryResolutionContainer
                        ), Domain.Common.Globals.Globals.TraceEventID.ActiveDirectory
                );
    }
}
