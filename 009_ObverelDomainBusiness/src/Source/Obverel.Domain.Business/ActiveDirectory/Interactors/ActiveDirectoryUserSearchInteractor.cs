/*
 * Builds LDAP filter strings for user lookups and runs them through the injected ILdapServer. The
 * lookups cover distinguished name, login, account ID, email, container and group. Each search
 * method escapes caller-supplied values with EscapeLdapFilterValue before String.Format puts them
 * into one of the constant templates. Every multi-entity search loads
 * AccessedActiveDirectoryProperties.AllFields and turns the results into
 * ResolvableActiveDirectoryUser collections tagged with the UserType given at construction. Group
 * lookups need two round trips: one to read the group's primary group token, then one to find its
 * members.
 */
using System.DirectoryServices;
using System.Text;
using Obverel.Domain.Business.ActiveDirectory.Extensions;
using Obverel.Domain.Business.ActiveDirectory.Interactors.Interfaces;
using Obverel.Domain.Business.ActiveDirectory.Interfaces;
using Obverel.Domain.Business.ActiveDirectory.Models;
using Obverel.Domain.Models.User;
using Obverel.Domain.Common.ExtensionMethods;

namespace Obverel.Domain.Business.ActiveDirectory.Interactors
{
	public class ActiveDirectoryUserSearchInteractor : IActiveDirectoryUserImportInteractor
	{
		private readonly ILdapServer _ldapServer;
		/// <summary>
		/// Passed to every result conversion, so all users returned by one instance carry the same
		/// UserType.
		/// </summary>
		private readonly UserType _userType;

		private const string _userSearchFilter = "(&(objectclass=user)(objectcategory=person))";
		private const string _userDnSearchFilter = "(&(objectclass=user)(objectcategory=person)(distinguishedName={0}))";
		private const string _groupSearchFilter = "(&(objectCategory=group)({0}))";
		/// <summary>
		/// Users whose primary group is this group are not listed under memberOf in Active
		/// Directory, so the filter also matches primaryGroupID against the group's token.
		/// </summary>
		private const string _groupMembersSearchFilter = "(&(objectclass=user)(objectcategory=person)(|(memberOf={0})(primaryGroupID={1})))";
		private const string _userLoginNameSearchFilter = "(&(objectclass=user)(objectcategory=person)(|(sAMAccountName={0})(userPrincipalName={0})(userPrincipalName={0}@*)))";
		private const string _userIdSearchFilter = "(&(objectclass=user)(objectcategory=person)(sAMAccountName={0}))";
		private const string _emailSearchFilter = "(&(objectClass=User)(objectCategory=Person)(|(proxyaddresses=smtp:{0})(mail={0})))";

		public ActiveDirectoryUserSearchInteractor(ILdapServer ldapServer, UserType userType)
		{
			_ldapServer = ldapServer;
			_userType = userType;
		}

		private IEnumerable<SearchResultContainer> GetSearchResultContainerForFilter(string filter,
			string? searchPath = null)
		{
			return _ldapServer.SearchForMultipleEntities(filter, searchPath,
				AccessedActiveDirectoryProperties.AllFields.ToArray());
		}

		/// <summary>
		/// Plain String.Format, so values must already be escaped by the caller. A template with no
		/// placeholders, such as the user filter, comes back unchanged.
		/// </summary>
		private static string GenerateLdapSearchFilterExpression(string searchType, params object[] formatOptions)
		{
			return String.Format(searchType, formatOptions);
		}

		/// <summary>
		/// Replaces each filter-special character with a backslash and its two-digit hex code, so
		/// "a*(b)" becomes "a\2a\28b\29". Null or empty input is returned as is. LdapServer also
		/// calls this when it verifies passwords.
		/// </summary>
		internal static string EscapeLdapFilterValue(string value)
		{
			if (string.IsNullOrEmpty(value)) return value;

			var builder = new StringBuilder(value.Length);
			foreach (var character in value)
			{
				switch (character)
				{
					case '\\':
						builder.Append("\\5c");
						break;
					case '*':
						builder.Append("\\2a");
						break;
					case '(':
						builder.Append("\\28");
						break;
					case ')':
						builder.Append("\\29");
						break;
					case '\0':
						builder.Append("\\00");
						break;
					default:
						builder.Append(character);
						break;
				}
			}

			return builder.ToString();
		}

		/// <summary>
		/// Returns the sAMAccountName of the first match. If nothing matches, the server call
		/// returns null.
		/// </summary>
		public string SearchForUserSamAccountByLogin(string userLogin)
		{
			var searchFilter = String.Format(_userLoginNameSearchFilter, EscapeLdapFilterValue(userLogin));
			return _ldapServer.SearchForSingleEntityProperty(searchFilter, AccessedActiveDirectoryProperties.Text.SamAccountName);	
		}

		public IReadOnlyCollection<ResolvableActiveDirectoryUser>
			GetSearchResultContainerForUserDistinguishedName(string userDn)
		{
			var filterExpression = GenerateLdapSearchFilterExpression(_userDnSearchFilter, EscapeLdapFilterValue(userDn));
			return GetSearchResultContainerForFilter(filterExpression).ToResolvableActiveDirectoryUser(
				_userType);
		}

		public IReadOnlyCollection<ResolvableActiveDirectoryUser> GetSearchResultContainerForUserLoginName(string login)
		{
            string filterExpression = GenerateLdapSearchFilterExpression(_userLoginNameSearchFilter, EscapeLdapFilterValue(login));
            var rootedSearchEntries = GetSearchResultContainerForFilter(filterExpression)
                .ToResolvableActiveDirectoryUser(_userType);

            // IT-360: In some environments, users have a '.' in their username so search without the '.' if there are no results for the initial request
            if (!rootedSearchEntries.EmptyEnumerableIfNull().Any())
			{
                // The dots are stripped from the raw login before escaping, so "j.doe" is searched
                // again as "jdoe". If this search is also empty, that empty result is returned.
                string filterLoginName = login.Replace(".", "");
                filterExpression = GenerateLdapSearchFilterExpression(_userLoginNameSearchFilter, EscapeLdapFilterValue(filterLoginName));
                rootedSearchEntries = GetSearchResultContainerForFilter(filterExpression)
                    .ToResolvableActiveDirectoryUser(_userType);
            }

            return rootedSearchEntries;
		}

		public IReadOnlyCollection<ResolvableActiveDirectoryUser> GetSearchResultContainerForUserId(string userId)
		{
			var filterExpression = GenerateLdapSearchFilterExpression(_userIdSearchFilter, EscapeLdapFilterValue(userId));
			return GetSearchResultContainerForFilter(filterExpression).ToResolvableActiveDirectoryUser(
				_userType);
		}

		public IReadOnlyCollection<ResolvableActiveDirectoryUser> GetSearchResultContainerForEmail(string email)
		{
			var filterExpression = GenerateLdapSearchFilterExpression(_emailSearchFilter, EscapeLdapFilterValue(email));
			return GetSearchResultContainerForFilter(filterExpression).ToResolvableActiveDirectoryUser(
				_userType);
		}

		public IReadOnlyCollection<ResolvableActiveDirectoryUser> GetSearchResultContainerForDistinguishedName(
			string distinguishedNamePath)
		{
			// The distinguished name is used as the search base rather than placed in the filter,
			// so this returns every user object under that container.
			var filterExpression = GenerateLdapUserSearchFilterExpression();
			return GetSearchResultContainerForFilter(filterExpression, distinguishedNamePath).ToResolvableActiveDirectoryUser(
				_userType);
		}

		public static string GenerateLdapUserSearchFilterExpression()
		{
			return GenerateLdapSearchFilterExpression(_userSearchFilter);
		}

		public IReadOnlyCollection<ResolvableActiveDirectoryUser> GetSearchResultContainerForGroup(string groupDn)
		{
			// Takes the first RDN of the group DN, so "CN=Sales,OU=Groups,DC=corp" gives
			// "CN=Sales". That value is used to find the group and read its primaryGroupToken. If
			// no group matches, the token is null and String.Format leaves primaryGroupID empty.
			var index = groupDn.Split(',').FirstOrDefault() ?? String.Empty;
			var groupIdFilter = GenerateLdapGroupSearchFilterExpression(EscapeLdapFilterValue(index));
			var groupId = _ldapServer.SearchForSingleEntityProperty(groupIdFilter,
				AccessedActiveDirectoryProperties.Computed.PrimaryGroupToken);
			var userGroupMembershipFilter =
				GenerateLdapGroupMembersSearchFilterExpression(EscapeLdapFilterValue(groupDn).Replace("#", "\\#"), groupId);
			return GetSearchResultContainerForFilter(userGroupMembershipFilter).ToResolvableActiveDirectoryUser(
				_userType);
		}

		public static string GenerateLdapGroupMembersSearchFilterExpression(string groupDn, string group)
		{
			return GenerateLdapSearchFilterExpression(_groupMembersSearchFilter, groupDn, group);
		}

		public static string GenerateLdapGroupSearchFilterExpression(string groupName)
		{
			return GenerateLdapSearchFilterExpression(_groupSearchFilter, groupName);
		}
	}
}
