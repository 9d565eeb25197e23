/*
 * Contract for querying one LDAP directory. It covers single-property lookups typed by text or
 * computed attribute, multi-entity and node searches by filter, password checks and connection
 * validation. SearchForMultipleEntities takes an optional alternate server path and a params list
 * of properties to load, which callers may leave empty.
 */
using Obverel.Domain.Business.ActiveDirectory.Models;
using System.Collections.Generic;
using AccessedActiveDirectoryProperties = Obverel.Domain.Business.ActiveDirectory.Models.AccessedActiveDirectoryProperties;

namespace Obverel.Domain.Business.ActiveDirectory.Interactors.Interfaces
{
    public interface ILdapServer
    {
        string SearchForSingleEntityProperty(string filter, AccessedActiveDirectoryProperties.Text propertyToRetrieve);
        string SearchForSingleEntityProperty(string filter, AccessedActiveDirectoryProperties.Computed propertyToRetrieve);
        IReadOnlyCollection<SearchResultContainer> SearchForMultipleEntities(
                                string filter, string alternateServerPath = null, params string[] propertiesToLoad);
        IReadOnlyCollection<ActiveDirectoryNode> SearchForMultipleNodes(string filter);
        UserPasswordStatus VerifyUserPassword(string userId, string password);
        ConnectionValidationResult ValidateConnection(int connectionId);
    }
}
