/*
 * Selects the paths of directory nodes whose escaped distinguished name contains, ignoring casing,
 * at least one organization mapping's template group and at least one user-template mapping's
 * template group, with each template group escaped the same way before comparison. The test is a
 * substring check, so a template group can match anywhere in the name.
 */
using System.Collections.Generic;
using System.Linq;
using Obverel.Domain.Business.ActiveDirectory.Interfaces;
using Obverel.Domain.Business.ActiveDirectory.Models;
using Obverel.Domain.Business.ActiveDirectory.Utilities;
using Obverel.Domain.Common.ExtensionMethods;

namespace Obverel.Domain.Business.ActiveDirectory.Resolvers
{
    public static class MappedGroupOrOuResolver
    {
        private static bool DoesActiveDirectoryMappingContainerContainValidTemplates(string directoryEntryPath, IActiveDirectoryMappingContainer activeDirectoryMappingSet)
        {
            // Both Any calls must succeed; if either mapping set is empty, no node passes the
            // filter.
            return activeDirectoryMappingSet.OrganizationActiveDirectoryMappingSet.Any(organizationActiveDirectoryMapping => directoryEntryPath.ContainsRegardlessOfCasing(DistinguishedNameNormalizer.EscapeSpecialCharactersInDistinguishedNameIfNotAlreadyEscaped(organizationActiveDirectoryMapping.TemplateGroup))) &&
                activeDirectoryMappingSet.UserTemplateActiveDirectoryMappingSet.Any(userTemplateActiveDirectoryMapping => directoryEntryPath.ContainsRegardlessOfCasing(DistinguishedNameNormalizer.EscapeSpecialCharactersInDistinguishedNameIfNotAlreadyEscaped(userTemplateActiveDirectoryMapping.TemplateGroup)));
        }

        public static IEnumerable<string> Resolve(IEnumerable<ActiveDirectoryNode> directoryEntryNodes, IActiveDirectoryMappingContainer activeDirectoryMappingSet)
        {
            // The query is deferred, so the filtering runs each time the result is enumerated,
            // against the mapping container's contents at that moment.
            return directoryEntryNodes
                .Where(
                    node => DoesActiveDirectoryMappingContainerContainValidTemplates(
                        DistinguishedNameNormalizer.EscapeSpecialCharactersInDistinguishedNameIfNotAlreadyEscaped(node.DistinguishedName),
                        activeDirectoryMappingSet))
                .Select(n => n.Path);
        }
    }
}
