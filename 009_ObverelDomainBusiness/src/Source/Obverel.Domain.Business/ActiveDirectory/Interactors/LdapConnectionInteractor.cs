/*
 * Tests whether a set of credentials can bind to an LDAP server by opening a DirectoryEntry and
 * forcing a connection. A COMException raised during the attempt is traced and reported as false
 * rather than thrown.
 */
using  System.DirectoryServices;
using Obverel.Domain.Business.ActiveDirectory.Interfaces;
using Obverel.Domain.Common.Interactors;
using static Obverel.Domain.Common.Globals.Globals;

namespace Obverel.Domain.Business.ActiveDirectory.Interactors
{
	public class LdapConnectionInteractor : ILdapConnectionInteractor
	{
		private readonly ITracingInteractor _tracingInteractor;

		public LdapConnectionInteractor(ITracingInteractor tracingInteractor)
		{
			_tracingInteractor = tracingInteractor;
		}

		private void ConnectToServerOrThrowException(DirectoryEntry connection)
		{
			// Reading NativeObject forces DirectoryEntry to bind, which throws a COMException when
			// the server or the credentials are rejected. The value itself is discarded.
			var connectionTest = connection.NativeObject;
		}

		public bool CanConnect(string server, string username, string password,
			Models.LdapSecurity security = Models.LdapSecurity.None)
		{
			try
			{
				// The LdapSecurity value is cast directly, so its numbers must match the
				// AuthenticationTypes flags.
				using var directoryConnection = new DirectoryEntry(server, username, password, (AuthenticationTypes)security);
				if (directoryConnection.Properties.Count <= 0) return false;

				ConnectToServerOrThrowException(directoryConnection);
				return true;
			}
			catch (System.Runtime.InteropServices.COMException ex)
			{
				_tracingInteractor.WriteVerboseTraceEvent("Error occurred when trying to connect to the AD server as user {0}: {1}",
					TraceEventID.InformationalMessage, username, ex);
				return false;
			}
		}
	}
}
