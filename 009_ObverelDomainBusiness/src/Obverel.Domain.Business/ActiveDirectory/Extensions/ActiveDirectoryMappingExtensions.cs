/*
 * Decides which Active Directory mappings apply to a user by matching each mapping's
 * TemplateGroup, ignoring case, against the user's distinguished name and the distinguished names
 * of the groups the user belongs to. DoesMatchUser combines a direct name check with
 * DoesMatchAnyActiveDirectoryGroups, and the resolver methods apply that test across a sequence of
 * mappings. Wherever one mapping is picked, the sequence is walked in reverse, so the last
 * matching mapping in the input wins.
 */
using System.Collections.Generic;
using System.Linq;
using Obverel.Domain.Business.ActiveDirectory.Models;
using Obverel.Domain.DataAccess.Repository.IdentityManagement;
using Obverel.Domain.DataAccess.Repository.IdentityManagement.Interfaces;
using Obverel.Domain.Models.IdentityManagement;
using Obverel.Domain.Common.ExtensionMethods;

namespace Obverel.Domain.Business.ActiveDirectory.Extensions
{
    public static class ActiveDirectoryMappingExtensions
    {
        /// <summary>
        /// Wrapping the group name as "={0}," makes it match a whole RDN value: "Sales" becomes
        /// "=Sales,", which is found in "CN=Sales,OU=Groups" but not in "CN=SalesAdmins,OU=Groups".
        /// </summary>
        private const string _activeDirectoryGroupMatchPattern = "={0},";

        public static bool DoesMatchUser(
            this ActiveDirectoryMapping activeDirectoryMapping,
            ResolvableActiveDirectoryUser resolvableActiveDirectoryUser)
        {
            // Null TemplateGroup and DistinguishedName are turned into empty strings before the
            // substring test, so the test never receives null.
            var mappedActiveDirectoryGroup = activeDirectoryMapping.TemplateGroup ?? string.Empty;
            var userDistinguishedName = resolvableActiveDirectoryUser.SearchResultContainer.DistinguishedName ?? string.Empty;
            var activeDirectoryGroupDistinguishedNames = resolvableActiveDirectoryUser.SearchResultContainer.MemberOf;

            // The user's own distinguished name is checked against the bare TemplateGroup, without
            // the "=...," wrapping; only the group names use the stricter pattern.
            return
                userDistinguishedName.ContainsRegardlessOfCasing(mappedActiveDirectoryGroup)
                ||
                activeDirectoryMapping.DoesMatchAnyActiveDirectoryGroups(activeDirectoryGroupDistinguishedNames);
        }

        public static bool DoesMatchAnyActiveDirectoryGroups(
            this ActiveDirectoryMapping activeDirectoryMapping,
            IEnumerable<string> groupDistinguishedNameSet)
        {
            var matchText = string.Format(_activeDirectoryGroupMatchPattern, activeDirectoryMapping.TemplateGroup ?? string.Empty);

            return
                groupDistinguishedNameSet.Any(dn => dn.ContainsRegardlessOfCasing(matchText));
        }

        public static OrganizationActiveDirectoryMapping FindByMatchOnUserDistinguishedName(
            this IEnumerable<OrganizationActiveDirectoryMapping> organizationActiveDirectoryMappings,
            string userDistinguishedName)
        {
            // Reverse followed by FirstOrDefault returns the last mapping in input order whose
            // TemplateGroup occurs in the user's distinguished name, or null when none does.
            return
                organizationActiveDirectoryMappings
                    .Reverse()
                    .FirstOrDefault(activeDirectoryMapping =>
                        userDistinguishedName.ContainsRegardlessOfCasing(activeDirectoryMapping.TemplateGroup));
        }

        public static OrganizationActiveDirectoryMapping FindByMatchOnActiveDirectoryGroups(
            this IEnumerable<OrganizationActiveDirectoryMapping> organizationActiveDirectoryMappings,
            IEnumerable<string> activeDirectoryGroups)
        {
            // As above, the last mapping that matches any group wins.
            return
                organizationActiveDirectoryMappings
                    .Reverse()
                    .FirstOrDefault(activeDirectoryMapping =>
                        activeDirectoryMapping.DoesMatchAnyActiveDirectoryGroups(activeDirectoryGroups));
        }

        public static IReadOnlyCollection<T> ResolveAllThatMatchUser<T>(this IEnumerable<T> activeDirectoryMappings, ResolvableActiveDirectoryUser resolvableActiveDirectoryUser)
            where T : ActiveDirectoryMapping, IUsableWithCommonMappingResolvers
        {
            // Copying into a List evaluates the filter once and keeps the input order, so callers
            // get a fixed snapshot.
            return
                new List<T>(
                    activeDirectoryMappings
                    .Where(activeDirectoryMapping =>
                        activeDirectoryMapping
                            .DoesMatchUser(resolvableActiveDirectoryUser)))
                .AsReadOnly();
        }

        public static T ResolveOneThatMatchesUser<T>(this IEnumerable<T> activeDirectoryMappings, ResolvableActiveDirectoryUser resolvableActiveDirectoryUser)
            where T : ActiveDirectoryMapping, IUsableWithCommonMappingResolvers
        {
            // Returns the last matching mapping, or default (null for these reference types) when
            // nothing matches.
            return
                activeDirectoryMappings
                    .Reverse()
                    .FirstOrDefault(activeDirectoryMapping =>
                        activeDirectoryMapping
                            .DoesMatchUser(resolvableActiveDirectoryUser));
        }

        public static OrganizationActiveDirectoryMapping ResolveOneThatMatchesUser(
            this IEnumerable<OrganizationActiveDirectoryMapping> organizationActiveDirectoryMappings,
            ResolvableActiveDirectoryUser resolvableActiveDirectoryUser)
        {
            // Materializing lets both lookups below enumerate the same items without evaluating
            // the source twice.
            var materializedOrganizationActiveDirectoryMappings = organizationActiveDirectoryMappings.ToList();

            // A mapping that matches the distinguished name takes precedence over every group
            // match, even one that appears later in the list. Group membership is consulted only
            // when no mapping matches the name.
            return
                materializedOrganizationActiveDirectoryMappings.FindByMatchOnUserDistinguishedName(
                        resolvableActiveDirectoryUser.SearchResultContainer.DistinguishedName)
                    ??
                materializedOrganizationActiveDirectoryMappings.FindByMatchOnActiveDirectoryGroups(
                    resolvableActiveDirectoryUser.SearchResultContainer.MemberOf);
        }
    }
}
