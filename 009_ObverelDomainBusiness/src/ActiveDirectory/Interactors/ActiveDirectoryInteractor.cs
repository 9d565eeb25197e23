/*
 * Exposes Active Directory operations for a connection id. Most user-specification requests go
 * straight to the dispatcher. Password checks and connection validation first get an LDAP server
 * from the factory through its no-failover method. OU and group listings run a fixed LDAP filter,
 * narrow the hits using the connection's mapping container, and unescape the distinguished names.
 * Login lookup searches for the sAMAccountName and turns it into an application user id through
 * the user id resolver. The only shared state is the injected collaborators, which are set once in
 * the constructor.
 */
using Obverel.Domain.Business.ActiveDirectory.Interactors.Interfaces;
using Obverel.Domain.Business.ActiveDirectory.Interfaces;
using Obverel.Domain.Business.ActiveDirectory.Models;
using Obverel.Domain.Business.ActiveDirectory.Resolvers;
using Obverel.Domain.Business.ActiveDirectory.Utilities;
using Obverel.Domain.Common.Resolvers.Interfaces;
using Obverel.Domain.Models.User;
using Obverel.Domain.Models.User.Interfaces;

using System.Threading.Tasks;
using Obverel.Domain.Business.ActiveDirectory.Factories.Interfaces;
using System;
using System.Collections.Generic;

using System.Linq;

namespace Obverel.Domain.Business.ActiveDirectory.Interactors
{
	public class ActiveDirectoryInteractor : IActiveDirectoryInteractor
	{
		#region Constant Fields
		//Need to use the case-insensitive, fully qualified definitions, as opposed to Category=Group or Category=Organizational-Unit!!! 
		private const string _groupSearchQuery = "(&(objectCategory=Group))";
		private const string _ouSearchQuery = "(&(objectClass=organizationalUnit))";
		#endregion

		#region Fields
		private readonly IActiveDirectoryUserSearchInteractorFactory _activeDirectoryUserSearchInteractorFactory;
		private readonly IActiveDirectoryApplicationMappingInteractor _activeDirectoryApplicationMappingInteractor;
		private readonly IUserSpecificationSetGeneratorDispatcher _userSpecificationSetGeneratorDispatcher;
		private readonly ILdapServerFactory _ldapServerFactory;
		private readonly IUserIdResolver _userIdResolver;
		#endregion
		#region Constructor
		public ActiveDirectoryInteractor(IActiveDirectoryApplicationMappingInteractor activeDirectoryApplicationMappingInteractor,
			IActiveDirectoryUserSearchInteractorFactory activeDirectoryUserSearchInteractorFactory,
			ILdapServerFactory ldapServerFactory,
			IUserIdResolver userIdResolver,
			IUserSpecificationSetGeneratorDispatcher userSpecificationSetGeneratorDispatcher)
		{
			_activeDirectoryApplicationMappingInteractor = activeDirectoryApplicationMappingInteractor;
			_activeDirectoryUserSearchInteractorFactory = activeDirectoryUserSearchInteractorFactory;
			_ldapServerFactory = ldapServerFactory;
			_userIdResolver = userIdResolver;
			_userSpecificationSetGeneratorDispatcher = userSpecificationSetGeneratorDispatcher;
		}
		#endregion

		#region Private Methods
		
		/// <summary>
		/// Gets the server and the mapping container for the same connection id, then passes the
		/// raw search hits and the container to the resolver. Select is lazy, so the names are
		/// unescaped only when the caller enumerates the result, not when the task completes.
		/// </summary>
		private async Task<IEnumerable<string>> GenerateNodeListForServerAndQuery(int activeDirectoryConnectionId, string query)
		{
			var ldapServer = await _ldapServerFactory.FromServerIdAsync(activeDirectoryConnectionId);
			var mappingContainer = await _activeDirectoryApplicationMappingInteractor.GenerateActiveDirectoryMappingContainerForActiveDirectoryConnectionIdAsync(activeDirectoryConnectionId);
			var groupList = MappedGroupOrOuResolver.Resolve(ldapServer.SearchForMultipleNodes(query), mappingContainer);
			return groupList.Select(DistinguishedNameDenormalizer.UnescapeSpecialCharactersInDistinguishedName);
		}
		#endregion

		#region Public Methods
		public Task<UserSpecificationSetAndMappedPropertySets> GenerateUserSpecificationSetForDistinguishedNameAsync(
			int activeDirectoryConnectionId, string distinguishedName)
		{
			return
				_userSpecificationSetGeneratorDispatcher.GenerateUserSpecificationSetForDistinguishedNameAsync(
					activeDirectoryConnectionId, distinguishedName);
		}

		public Task<UserSpecificationSet> GenerateUserSpecificationSetForUserIdAsync(int activeDirectoryConnectionId, string userId)
		{
			return _userSpecificationSetGeneratorDispatcher.GenerateUserSpecificationSetForUserIdAsync(activeDirectoryConnectionId, userId);
		}
		/// <summary>
		/// The connection id is accepted but not forwarded, so the dispatcher receives only the
		/// email address.
		/// </summary>
		public Task<UserSpecificationSet> GenerateUserSpecificationSetForFirstMatchOnEmailAddressAsync(
			int activeDirectoryConnectionId, string email)
		{
			return _userSpecificationSetGeneratorDispatcher.GenerateUserSpecificationSetForFirstMatchOnEmailAddressAsync(email);
		}

		/// <summary>
		/// This overload identifies the directory by a domain string instead of a stored connection
		/// id.
		/// </summary>
		public Task<UserSpecificationSet> GenerateUserSpecificationSetForUserIdAsync(string userDomain, string userId)
		{
			return _userSpecificationSetGeneratorDispatcher.GenerateUserSpecificationSetForUserIdAsync(userDomain, userId);
		}

		public Task<IActiveDirectoryResolutionContainer> GenerateResolvableUserSetForUserIdAsync(int activeDirectoryConnectionId, string userId)
		{
			return _userSpecificationSetGeneratorDispatcher.GenerateResolvableUserSetForUserIdAsync(activeDirectoryConnectionId, userId);
		}

		public async Task<UserPasswordStatus> VerifyUserPasswordAsync(int activeDirectoryConnectionId, string userId, string password)
		{
			// The false passed here is the same argument that ValidateConnectionAsync fills from
			// includeInactive.
			var ldapServer = await _ldapServerFactory.FromServerIdWithNoFailoverAsync(activeDirectoryConnectionId, false);
			return ldapServer.VerifyUserPassword(userId, password);
		}

		public async Task<ConnectionValidationResult> ValidateConnectionAsync(int activeDirectoryConnectionId, bool includeInactive = false)
		{
			// includeInactive is forwarded unchanged as the factory's second argument; by default
			// it is false.
			var ldapServer = await _ldapServerFactory.FromServerIdWithNoFailoverAsync(activeDirectoryConnectionId,includeInactive);
			return ldapServer.ValidateConnection(activeDirectoryConnectionId);
		}
		
		public Task<UserSpecificationSet> GenerateUserSpecificationSetForUserLoginAsync(int activeDirectoryConnectionId,
			string loginName)
		{
			return
				_userSpecificationSetGeneratorDispatcher.GenerateUserSpecificationSetForUserLoginAsync(
					activeDirectoryConnectionId, loginName);
		}

		/// <summary>
		/// Uses the objectClass=organizationalUnit filter; the group listing below differs only in
		/// its filter constant.
		/// </summary>
		public Task<IEnumerable<string>> GenerateOuListForServer(int activeDirectoryConnectionId)
		{
			return GenerateNodeListForServerAndQuery(activeDirectoryConnectionId, _ouSearchQuery);
		}

		public Task<IEnumerable<string>> GenerateGroupListForServer(int activeDirectoryConnectionId)
		{
			return GenerateNodeListForServerAndQuery(activeDirectoryConnectionId, _groupSearchQuery);
		}
		

		/// <summary>
		/// Returns null when the search or the resolution throws, including when First finds no
		/// result. The factory call sits outside the try, so failures while building the search
		/// interactor still propagate to the caller.
		/// </summary>
		public async Task<string> SearchForUserSamAccountByLoginAsync(int activeDirectoryConnectionId, string userLogin)
		{
			var userSearchInteractor = await _activeDirectoryUserSearchInteractorFactory.FromServerIdAsync(activeDirectoryConnectionId);
			try
			{
				// The sAMAccountName returned by the search becomes the input id that the resolver
				// works from.
				var resolvableUser = new UserIdResolvableUser {ResolvableUserId = userSearchInteractor.SearchForUserSamAccountByLogin(userLogin)};
				// The resolver receives a one-element array and a callback that builds a fresh
				// user carrying only the resolved id. First therefore reads the single expected
				// result.
				var resolvedUser = _userIdResolver.Resolve(new [] {resolvableUser}, (u, uid) => new UserIdResolvableUser
				{
					UserId = uid
				}).First();
				return resolvedUser.UserId;
			}
			catch (Exception)
			{
				return null;
			}
		}
		#endregion

		#region Private Classes
		/// <summary>
		/// A minimal carrier for the resolver: ResolvableUserId is the input, and UserId is set on
		/// the copy the callback creates.
		/// </summary>
		private class UserIdResolvableUser : IUserIdResolvableUser
		{
			public string ResolvableUserId { get; set; }
			public string UserId { get; set; }
		}
		#endregion
	}
}
