/*
 * Runs LDAP searches against one configured directory server using the service account's
 * credentials. Every search goes through TryPerformActionAgainstDirectorySearcher, which opens a
 * fresh DirectoryEntry, hands it to a callback, and retries once with an escaped path if the
 * server throws a COMException. Multi-entity results are converted to containers, and the primary
 * group DN and manager display name are resolved through two per-instance, case-insensitive
 * caches. Password and connection checks first read account-control flags with the service
 * account, then test a real bind through ILdapConnectionInteractor.
 */
using System.DirectoryServices;
using System.Globalization;
using System.Runtime.InteropServices;
using Obverel.Domain.Business.ActiveDirectory.Extensions;
using Obverel.Domain.Business.ActiveDirectory.Factories;
using Obverel.Domain.Business.ActiveDirectory.Interactors.Interfaces;
using Obverel.Domain.Business.ActiveDirectory.Interfaces;
using Obverel.Domain.Business.ActiveDirectory.Models;
using Obverel.Domain.Business.ActiveDirectory.Utilities;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Interactors;
using static Obverel.Domain.Common.Globals.Globals;

namespace Obverel.Domain.Business.ActiveDirectory.Interactors
{
	public class LdapServer : ILdapServer
	{
		/// <summary>
		/// Setting a page size makes DirectorySearcher use a paged search, so result sets larger
		/// than one page still come back in full.
		/// </summary>
		private const int _pageSizeForLdapQuery = 2000;
		private const string _primaryGroupSearchFilter = "(&(objectClass=group)(objectSid={0}))";
		private const string _userDnSearchFilter = "(&(objectclass=user)(objectcategory=person)(distinguishedName={0}))";
		private const string _userIdSearchFilterTemplate = "(&(objectclass=user)(objectcategory=person)(|(sAMAccountName={0})(userPrincipalName={0})(userPrincipalName={0}@*)))";
		private const string _prefixForGroupDistinguishedName = "CN";
		private const string _prefixForSlashPrefixedGroupDistinguishedName = $"/{_prefixForGroupDistinguishedName}";
		private const string _prefixForOrganizationUnitDistinguishedName = "OU";
		private const string _prefixForSlashPrefixedOrganizationUnitDistinguishedName = $"/{_prefixForOrganizationUnitDistinguishedName}";

		public enum LdapPathType
		{
			Unknown,
			Group,
			OrganizationalUnit
		}

		/// <summary>
		/// Maps primary group SID to group DN, filled on first use and kept for the life of this
		/// instance.
		/// </summary>
		private readonly IDictionary<string, string> _primaryGroupDnCache;
		/// <summary>
		/// Maps manager DN to display name. A null name is stored as well, so a manager that was
		/// not found is not looked up again.
		/// </summary>
		private readonly IDictionary<string, string> _managerDisplayNameCache;
		private readonly Uri _defaultDirectoryServer;
		private readonly string _activeDirectoryUserDn;
		/// <summary>
		/// The plain user ID is the one used for binding. _activeDirectoryUserDn is only used to
		/// look up the service account's own status in ValidateConnection.
		/// </summary>
		private readonly string _activeDirectoryUserId;
		private readonly string _activeDirectoryUserPassword;
		private readonly LdapSecurity _activeDirectorySecuritySettings;
		private readonly ITracingInteractor _tracingInteractor;
		private readonly ILdapConnectionInteractor _ldapConnectionService;
        private readonly string _domain;

        public LdapServer(Uri directoryServer, string username, string userDn, string domain, string password,
			LdapSecurity ldapSecuritySettings, ITracingInteractor tracingInteractor, ILdapConnectionInteractor ldapConnectionService)
		{
			_defaultDirectoryServer = directoryServer;
			_activeDirectoryUserDn = userDn;
			_activeDirectoryUserId = username;
			_activeDirectoryUserPassword = password;
			_activeDirectorySecuritySettings = ldapSecuritySettings;
			_tracingInteractor = tracingInteractor;
			_ldapConnectionService = ldapConnectionService;
			_primaryGroupDnCache = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
			_managerDisplayNameCache = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
            _domain = domain;
		}

		/// <summary>
		/// A null or empty key returns null without touching the cache. Otherwise the generator
		/// runs at most once per key, and an exception from it propagates with nothing stored.
		/// </summary>
		private string? GetOrGenerateCachedValue(IDictionary<string, string> cache, string cacheKey,
			Func<string, string> cacheValueGenerator)
		{
			if (string.IsNullOrEmpty(cacheKey))
				return null;
			SetCacheIfNotAlreadyExists(cache, cacheKey, cacheValueGenerator);
			return cache[cacheKey];
		}

		private void SetCacheIfNotAlreadyExists(IDictionary<string, string> cache, string cacheKey,
			Func<string, string> cacheValueGenerator)
		{
			if (cache.ContainsKey(cacheKey)) return;
			cache.Add(cacheKey, cacheValueGenerator.Invoke(cacheKey));
		}

		private SearchResult PerformSingleSearch(DirectorySearcher searcher)
		{
			return searcher.FindOne();
		}

		/// <summary>
		/// Takes ownership of the DirectoryEntry and disposes it after the callback, so each
		/// attempt, including a retry, needs a newly built connection.
		/// </summary>
		private static TResult PerformActionAgainstDirectorySearcher<TResult>(string filter, string[] propertiesToLoad,
			Func<DirectorySearcher, TResult> action, DirectoryEntry server)
		{
			using (server)
			{
				using DirectorySearcher queryServer = new DirectorySearcher(server, filter, propertiesToLoad);
				return action.Invoke(queryServer);
			}
		}

		private DirectoryEntry GenerateDirectoryConnection(string directoryServerPath)
		{
			return new DirectoryEntry(directoryServerPath, _activeDirectoryUserId, _activeDirectoryUserPassword,
				(AuthenticationTypes)_activeDirectorySecuritySettings);
		}

		private DirectoryEntry GetActiveDirectoryServerConnection(string? alternateServerPath)
		{
			return GenerateDirectoryConnection(BuildServerPath(alternateServerPath));
		}

        private DirectoryEntry GetEscapedActiveDirectoryServerConnection(string? alternateServerPath)
        {
            return GenerateDirectoryConnection(BuildEscapedServerPath(alternateServerPath));
        }


        private string BuildEscapedServerPath(string? pathQuery)
        {
            return  BuildServerPath(DistinguishedNameNormalizer.EscapeSpecialCharactersInDistinguishedName(pathQuery));
        }


		/// <summary>
		/// A null path gives the default server. Otherwise the path is resolved as a relative URI
		/// against the default server URI, and the result is upper-cased by GetServerFromUri.
		/// </summary>
		private string BuildServerPath(string? pathQuery)
		{
			return GetServerFromUri(pathQuery == null
				? _defaultDirectoryServer
				: new Uri(_defaultDirectoryServer, pathQuery));
		}
		

		private TResult TryPerformActionAgainstDirectorySearcher<TResult>(string filter, string[] propertiesToLoad,
			Func<DirectorySearcher, TResult> action, string? directoryServerPath = null)
		{
			try
			{
				return PerformActionAgainstDirectorySearcher(filter, propertiesToLoad, action,
					GetActiveDirectoryServerConnection(directoryServerPath));
			}
			catch (COMException ex)
			{
				// This usually means the server is sensitive to the commas in the search path, and we'll need to escape it.
				_tracingInteractor.WriteVerboseTraceEvent("Error occurred communicating with AD {0}",
					TraceEventID.InformationalMessage, ex);

				// The first connection was disposed inside PerformActionAgainstDirectorySearcher,
				// so a new one is built from the escaped path. A second COMException is not caught
				// here and reaches the caller.
				return PerformActionAgainstDirectorySearcher(filter, propertiesToLoad, action,
					GetEscapedActiveDirectoryServerConnection(directoryServerPath));
			}
		}

		private string? GetCachedPrimaryGroupDn(string primaryGroupSid)
		{
			return GetOrGenerateCachedValue(_primaryGroupDnCache, primaryGroupSid, this.GetPrimaryGroupDn);
		}

		private string GetPrimaryGroupDn(string primaryGroupSid)
		{
			string primaryGroupSearchFilter = string.Format(_primaryGroupSearchFilter, primaryGroupSid);
			SearchResult result = this.TryPerformActionAgainstDirectorySearcher(
				primaryGroupSearchFilter,
				new[] { AccessedActiveDirectoryProperties.Text.DistinguishedName.ToString() },
				PerformSingleSearch);

			return result.Properties.GetPropertyAsString(AccessedActiveDirectoryProperties.Text.DistinguishedName);
		}

		/// <summary>
		/// The results are converted inside the using block while the collection is still open.
		/// Each result's primary group and manager are resolved through the cached lookups.
		/// </summary>
		private IReadOnlyCollection<SearchResultContainer> BoxResultsForSearch(DirectorySearcher searcher)
		{
			searcher.PageSize = _pageSizeForLdapQuery;
			using (SearchResultCollection results = searcher.FindAll())
			{
				return results.Cast<SearchResult>().ToSearchResultContainerSet(
					this.GetCachedPrimaryGroupDn,
					this.GetCachedManagerDisplayName,
					this._domain);
			}
		}

		private IReadOnlyCollection<ActiveDirectoryNode> PreformSearchForActiveDirectoryNodes(
			DirectorySearcher searcher)
		{
			searcher.PageSize = _pageSizeForLdapQuery;
			using (SearchResultCollection results = searcher.FindAll())
			{
				// Each node pairs the entry's ADsPath with its distinguishedName property.
				return results.Cast<SearchResult>().Select(m => new ActiveDirectoryNode(m.Path,
					m.Properties.GetPropertyAsString(AccessedActiveDirectoryProperties.Text.DistinguishedName))).ToReadOnlyCollection();
			}
		}

		private string? GetManagerDisplayName(string managerDn)
		{
			if (string.IsNullOrEmpty(managerDn)) return null;
			var displayResults = TryGetManagerDisplayName(managerDn);
			return displayResults?.Properties.GetPropertyAsString(
				AccessedActiveDirectoryProperties.Text.Displayname);
		}

		/// <summary>
		/// If the escaped-path retry inside TryPerformActionAgainstDirectorySearcher still throws,
		/// the manager DN itself is escaped in the filter and the whole search is tried once more.
		/// A COMException from that last attempt propagates.
		/// </summary>
		private SearchResult? TryGetManagerDisplayName(string managerDn)
		{
			var searchFilter = string.Format(_userDnSearchFilter,
				managerDn);
			try
			{
				return TryPerformActionAgainstDirectorySearcher(searchFilter,
				   new[] { AccessedActiveDirectoryProperties.Text.Displayname.ToString() }, PerformSingleSearch);
			}
			catch (COMException ex)
			{
				// This usually means the server is sensitive to the commas in the search path, and we'll need to try again with the escaped path.
				_tracingInteractor.WriteVerboseTraceEvent("Error occurred communicating with AD {0}",
					TraceEventID.InformationalMessage, ex);
				
				searchFilter = string.Format(_userDnSearchFilter,
                DistinguishedNameNormalizer.EscapeSpecialCharactersInDistinguishedName(managerDn));
                return TryPerformActionAgainstDirectorySearcher(searchFilter,
                    new[] { AccessedActiveDirectoryProperties.Text.Displayname.ToString() }, PerformSingleSearch);
			}
			
		}

		private string? GetCachedManagerDisplayName(string managerDn)
		{
			return GetOrGenerateCachedValue(_managerDisplayNameCache, managerDn, this.GetManagerDisplayName);
		}

		/// <summary>
		/// Loads only pwdLastSet and userAccountControl for the first match. Any exception during
		/// the search becomes BadConnection, and no match becomes Invalid.
		/// </summary>
		private UserPasswordStatus VerifyAccountStatus(string searchFilter)
		{
			SearchResult? adUserLookupResults;
			try
			{
				adUserLookupResults = TryPerformActionAgainstDirectorySearcher(searchFilter,
					new[] { AccessedActiveDirectoryProperties.Computed.PwdLastSet.ToString(), AccessedActiveDirectoryProperties.Computed.UserAccountControl.ToString() }, PerformSingleSearch);
			}
			catch
			{
				return UserPasswordStatus.BadConnection;
			}

			if (adUserLookupResults == null) return UserPasswordStatus.Invalid;
			var accountControlFlags = adUserLookupResults.Properties.GetPropertyAsInt(AccessedActiveDirectoryProperties.Computed.UserAccountControl);
			var pwdLastSet = adUserLookupResults.Properties.GetPropertyAsInt(
				AccessedActiveDirectoryProperties.Computed.PwdLastSet);
			// A missing pwdLastSet counts as 1, so only an explicit 0 with flags present marks a
			// first login.
			var isFirstLogin = accountControlFlags is not null && (pwdLastSet ?? 1)  == 0;

			// The checks run in order: missing flags, then disabled, then locked out, then
			// expiring password on first login. The first one that applies decides the status.
			if (accountControlFlags == null) return UserPasswordStatus.Invalid;
			if (UserAccountControl.IsDisabled(accountControlFlags.Value)) return UserPasswordStatus.Disabled;
			if (UserAccountControl.IsAccountLockedOut(accountControlFlags.Value)) return UserPasswordStatus.LockedOut;
			if (isFirstLogin && UserAccountControl.DoesPasswordExpire(accountControlFlags.Value)) return UserPasswordStatus.PasswordExpired;

			return UserPasswordStatus.Valid;
		}

		/// <summary>
		/// Compares prefixes case-insensitively, with or without a leading slash. "cn=Staff" and
		/// "/CN=Staff" give Group, "OU=Sales" gives OrganizationalUnit, and anything else gives
		/// Unknown.
		/// </summary>
		public static LdapPathType DetermineLdapPathTypeFromLdapUriPathPart(string ldapUriPathPart)
		{
			if (ldapUriPathPart.DoesStartWithAtLeastOnePrefix(StringComparison.InvariantCultureIgnoreCase,
				_prefixForGroupDistinguishedName, _prefixForSlashPrefixedGroupDistinguishedName))
				return LdapPathType.Group;
			if (ldapUriPathPart.DoesStartWithAtLeastOnePrefix(StringComparison.InvariantCultureIgnoreCase,
				_prefixForOrganizationUnitDistinguishedName, _prefixForSlashPrefixedOrganizationUnitDistinguishedName))
				return LdapPathType.OrganizationalUnit;
			return LdapPathType.Unknown;
		}

		public static string GetServerFromUri(Uri serverPath)
		{
			return serverPath.ToString().ToUpper(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Returns null when the filter matches nothing, because FindOne then yields null.
		/// </summary>
		public string SearchForSingleEntityProperty(string filter, AccessedActiveDirectoryProperties.Text propertyToRetrieve)
		{
			SearchResult result =
				this.TryPerformActionAgainstDirectorySearcher(filter, new[] { propertyToRetrieve.ToString() },
					PerformSingleSearch);

			return result?.Properties.GetPropertyAsString(propertyToRetrieve);
		}

		 public string SearchForSingleEntityProperty(string filter, AccessedActiveDirectoryProperties.Computed propertyToRetrieve)
		{
			SearchResult result =
				this.TryPerformActionAgainstDirectorySearcher(filter, new[] { propertyToRetrieve.ToString() },
					PerformSingleSearch);

			return result?.Properties.GetPropertyAsString(propertyToRetrieve);
		}

		public IReadOnlyCollection<ActiveDirectoryNode> SearchForMultipleNodes(string filter)
		{
			return this.TryPerformActionAgainstDirectorySearcher(filter,
				new[] { AccessedActiveDirectoryProperties.Text.DistinguishedName.ToString() }, PreformSearchForActiveDirectoryNodes);
		}

		/// <summary>
		/// alternateServerPath, when given, becomes the search base under the default server, which
		/// limits results to that subtree.
		/// </summary>
		public IReadOnlyCollection<SearchResultContainer> SearchForMultipleEntities(string filter,
			string? alternateServerPath = null, params string[] propertiesToLoad)
		{
			return this.TryPerformActionAgainstDirectorySearcher(filter, propertiesToLoad, BoxResultsForSearch,
				alternateServerPath);
		}

		/// <summary>
		/// The escaped user ID is matched as sAMAccountName or userPrincipalName. The account
		/// status is checked with the service account first, so a disabled or locked account is
		/// reported as such without trying the user's password.
		/// </summary>
		public UserPasswordStatus VerifyUserPassword(string userId, string password)
		{
			string searchFilter = string.Format(_userIdSearchFilterTemplate,
				ActiveDirectoryUserSearchInteractor.EscapeLdapFilterValue(userId));

			UserPasswordStatus searchStatus = VerifyAccountStatus(searchFilter);
			if (searchStatus != UserPasswordStatus.Valid) return searchStatus;
			// An empty password is rejected before any bind is attempted with the user's
			// credentials.
			if (string.IsNullOrEmpty(password)) return UserPasswordStatus.Invalid;

			if (!_ldapConnectionService.CanConnect(GetServerFromUri(_defaultDirectoryServer), userId, password, _activeDirectorySecuritySettings))
			{
				return UserPasswordStatus.Invalid;
			}

		   return UserPasswordStatus.Valid;
		}

		/// <summary>
		/// Both checks always run. The account status comes from a lookup of the service account's
		/// DN, and the bind test uses the service credentials, so the result can show a valid
		/// account alongside a failed connection. The DN is unescaped only for display.
		/// </summary>
		public ConnectionValidationResult ValidateConnection(int connectionId)
		{
			var searchFilter = string.Format(_userDnSearchFilter,
				_activeDirectoryUserDn);

			UserPasswordStatus userAccountStatus = VerifyAccountStatus(searchFilter);

			string displayableDN = DistinguishedNameDenormalizer.UnescapeSpecialCharactersInDistinguishedName(_activeDirectoryUserDn);
			bool canConnect = _ldapConnectionService.CanConnect(GetServerFromUri(_defaultDirectoryServer), _activeDirectoryUserId, _activeDirectoryUserPassword, _activeDirectorySecuritySettings);
			return new ConnectionValidationResult(connectionId, displayableDN, userAccountStatus, canConnect);
		}
	}
}
