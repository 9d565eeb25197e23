/*
 * Builds a traced step that rebuilds an Active Directory resolution container with user ids filled
 * in. It also holds the catalogue of directory attribute names that other code reads. Resolve
 * hands the rebuild to the tracing interactor under a verbose trace event. The rebuild passes the
 * container's user set and the CloneWithResolvedUserId extension to the injected user id resolver,
 * then wraps the users it returns in a new container. AccessedActiveDirectoryProperties lists
 * attribute names in two enums and exposes them through lazily built sequences.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Obverel.Domain.Business.ActiveDirectory.Extensions;
using Obverel.Domain.Business.ActiveDirectory.Interfaces;
using Obverel.Domain.Business.ActiveDirectory.Models;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Interactors;
using Obverel.Domain.Common.Resolvers.Interfaces;

namespace Obverel.Domain.Business.ActiveDirectory.Resolvers
{
	public class WrappedUserIdResolver : IWrappedUserIdResolver {
		private readonly ITracingInteractor _tracingInteractor;

		private readonly IUserIdResolver _userIdResolver;

		public WrappedUserIdResolver(ITracingInteractor tracingInteractor, IUserIdResolver userIdResolver){
			_tracingInteractor = tracingInteractor;
			_userIdResolver = userIdResolver;
		}

		private IActiveDirectoryResolutionContainer GenerateActiveDirectoryResolutionContainerWithResolvedUserIds(IResolverDependencyContainer resolverDependencyContainer) {
			// The copying constructor keeps the input's mapping container, feature flags and
			// errors, and adds no errors because none are passed. Only the user set changes: it
			// becomes whatever sequence the resolver returns.
			return new ActiveDirectoryResolutionContainer(resolverDependencyContainer.ActiveDirectoryResolutionContainer, _userIdResolver.Resolve(resolverDependencyContainer.ActiveDirectoryResolutionContainer.ResolvableUserSet, ResolvableActiveDirectoryUserExtensions.CloneWithResolvedUserId));
		}
		
		public IActiveDirectoryResolutionContainer Resolve(IResolverDependencyContainer resolverDependencyContainer) {
			// The lambda puts the rebuild inside the tracing call instead of running it before the
			// call, and its result is passed straight back to the caller.
			return _tracingInteractor.ExecuteFuncWithBeforeAndAfterTraceSteps(
				() => GenerateActiveDirectoryResolutionContainerWithResolvedUserIds(resolverDependencyContainer),
				Globals.TraceEventID.ActiveDirectoryInteractor_Resolve_UserIdResolution,
				false,
				TraceEventType.Verbose);
		}
	} 
}

namespace Obverel.Domain.Business.ActiveDirectory.Models
{
	public static class AccessedActiveDirectoryProperties {
		public enum Computed
		{
			MemberOf,
			PrimaryGroupId,
			ObjectSid,
			PrimaryGroupToken,
			UserAccountControl,
			PwdLastSet
		} 
		public enum Text
		{
			C,
			Company,
			Department,
			Description,
			Displayname,
			DistinguishedName,
			Division,
			EmployeeId,
			EmployeeNumber,
			EmployeeType,
			ExtensionAttribute1,
			ExtensionAttribute10,
			ExtensionAttribute11,
			ExtensionAttribute12,
			ExtensionAttribute13,
			ExtensionAttribute14,
			ExtensionAttribute15,
			ExtensionAttribute2,
			ExtensionAttribute3,
			ExtensionAttribute4,
			ExtensionAttribute5,
			ExtensionAttribute6,
			ExtensionAttribute7,
			ExtensionAttribute8,
			ExtensionAttribute9,
			FacsimileTelephoneNumber,
			GivenName,
			HomePhone,
			HomePostalAddress,
			ImportedFrom,
			Info,
			Initials,
			IpPhone,
			L,
			Language,
			Mail,
			Manager,
			MiddleName,
			Mobile,
			Name,
			Pager,
			PersonalPager,
			PersonalTitle,
			PhysicalDeliveryOfficeName,
			PostalCode,
			PostOfficeBox,
			PreferredLanguage,
			PrimaryInternationalIsdnNumber,
			PrimaryTelexNumber,			
			SamAccountName,
			Sn,
			St,
			Street,
			StreetAddress,
			TargetAddress,
			TelephoneNumber,
			Title,
			UserPrincipalName,
			WwwHomePage
		} 
		/// <summary>
		/// Lazy builds each sequence once, on first read. The cached value is a deferred LINQ query
		/// over the name or value arrays, so each enumeration walks those arrays again. AllFields
		/// yields 65 names: the six Computed names first, then the 59 Text names, in declaration
		/// order and with the declared casing, for example "MemberOf" and "SamAccountName".
		/// </summary>
		private static readonly Lazy<IEnumerable<string>> _allFields = new(() => Enum.GetNames(typeof(Computed)).Concat(Enum.GetNames(typeof(Text))));
		private static readonly Lazy<IEnumerable<Text>> _textFields = new(() => Enum.GetValues(typeof(Text)).Cast<Text>());

		public static IEnumerable<string> AllFields => _allFields.Value;

		public static IEnumerable<Text> TextFields => _textFields.Value;
		
	}
}
