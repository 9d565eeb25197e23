/*
 * Wraps another ILdapServer so that every call is traced: each method first records its arguments,
 * then runs the same call on the wrapped server inside TraceWithResult under the method's name,
 * and returns that result unchanged. The base class receives the trace event ID and the wrapped
 * server's runtime type name when constructed.
 */
using System.Collections.Generic;
using Obverel.Domain.Business.ActiveDirectory.Interactors.Interfaces;
using Obverel.Domain.Business.ActiveDirectory.Models;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Interactors;

namespace Obverel.Domain.Business.ActiveDirectory.Interactors
{
    internal class TracingLdapServer : TracingHelpers, ILdapServer
    {
        private readonly ILdapServer _ldapServer;

        /// <summary>
        /// The wrapped server's type name goes to the base class, so a null server fails here with
        /// a NullReferenceException before any field is set.
        /// </summary>
        public TracingLdapServer(ILdapServer ldapServer, ITracingInteractor tracingInteractor)
            : base(tracingInteractor, Globals.TraceEventID.Business_LdapSearchInteractor, ldapServer.GetType().Name)
        {
            _ldapServer = ldapServer;
        }

        public string? SearchForSingleEntityProperty(string filter,
                                                     AccessedActiveDirectoryProperties.Text propertyToRetrieve)
        {
            // Arguments are traced outside the lambda, so they are recorded before the wrapped
            // call runs, even if that call then throws.
            TraceArguments(filter, propertyToRetrieve);
            return TraceWithResult(() => _ldapServer.SearchForSingleEntityProperty(filter, propertyToRetrieve),
                "SearchForSingleEntityProperty");
        }

        public string? SearchForSingleEntityProperty(string filter,
                                                     AccessedActiveDirectoryProperties.Computed
                                                         propertyToRetrieve)
        {
            TraceArguments(filter, propertyToRetrieve);
            // Both overloads trace under the same name, so only the traced argument tells them
            // apart.
            return TraceWithResult(() => _ldapServer.SearchForSingleEntityProperty(filter, propertyToRetrieve),
                "SearchForSingleEntityProperty");
        }

        public IReadOnlyCollection<SearchResultContainer> SearchForMultipleEntities(string filter,
                                                                                    string? alternateServerPath = null,
                                                                                    params string[] propertiesToLoad)
        {
            TraceArguments(filter, alternateServerPath, propertiesToLoad);
            return TraceWithResult(
                () => _ldapServer.SearchForMultipleEntities(filter, alternateServerPath, propertiesToLoad),
                "SearchForMultipleEntities");
        }

        public IReadOnlyCollection<ActiveDirectoryNode> SearchForMultipleNodes(string filter)
        {
            TraceArguments(filter);
            return TraceWithResult(() => _ldapServer.SearchForMultipleNodes(filter), "SearchForMultipleNodes");
        }

        public UserPasswordStatus VerifyUserPassword(string userId, string password)
        {
            // Only the user ID is traced; the password goes straight to the wrapped server and is
            // never given to the tracing calls.
            TraceArguments(userId);
            return TraceWithResult(() => _ldapServer.VerifyUserPassword(userId, password), "VerifyUserPassword");
        }

        public ConnectionValidationResult ValidateConnection(int connectionId)
        {
            TraceArguments(connectionId);
            return TraceWithResult(() => _ldapServer.ValidateConnection(connectionId), "ValidateConnection");
        }
    }
}
