/*
 * Packages one directory user's search result together with the decisions made about it, so that
 * the user can be checked against licensing and then imported or updated. SearchResultContainer
 * keeps the raw text attributes in a dictionary, plus values that are passed in separately, such
 * as group membership, SID, account control flags and street lines. ResolvableActiveDirectoryUser
 * wraps that container together with the resolved mappings, the activity flags, the error set and
 * per-user defaults. Its IsActive property combines several of these flags to decide whether the
 * user should end up active.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

using Obverel.Domain.Models.IdentityManagement;
using Obverel.Domain.Models.Licensing.Interfaces;
using Obverel.Domain.Models.User;
using Obverel.Domain.Models.User.Errors;
using Obverel.Domain.Models.User.Errors.Interfaces;
using Obverel.Domain.Models.User.Interfaces;

namespace Obverel.Domain.Business.ActiveDirectory.Models
{
	/// <summary>
	/// Most string properties here are read from Properties on each access rather than stored. An
	/// indexer read of a key that the dictionary lacks will throw, so whoever builds the container
	/// must supply every key these properties use, even if the value is null.
	/// </summary>
	public class SearchResultContainer
	{
		public SearchResultContainer(IReadOnlyDictionary<AccessedActiveDirectoryProperties.Text, string> adProperties, 
									IReadOnlyCollection<string> securityGroupMembership, 
									string manager, 
									string objectSid, 
									int? primaryGroupId,
									int? userAccountControl,
									string streetAddress1,
									string streetAddress2,
									string domain)
		{
			Manager = manager;
			Properties = adProperties;
			MemberOf = securityGroupMembership;
			ObjectSid = objectSid;
			PrimaryGroupId = primaryGroupId;
			UserAccountControl = userAccountControl;
			StreetAddress1 = streetAddress1;
			StreetAddress2 = streetAddress2;
			Domain = domain;
		}

		public IReadOnlyDictionary<AccessedActiveDirectoryProperties.Text, string> Properties { get; }

		public IReadOnlyCollection<string> MemberOf { get; }

		public string ObjectSid { get; }
		public int? PrimaryGroupId { get; }
		public string Manager { get; }

		public int? UserAccountControl { get; }

		public string Country => Properties[AccessedActiveDirectoryProperties.Text.C];
		public string PostalCode => Properties[AccessedActiveDirectoryProperties.Text.PostalCode];
		public string City => Properties[AccessedActiveDirectoryProperties.Text.L];
		public string State => Properties[AccessedActiveDirectoryProperties.Text.St];
		public string StreetAddress1 { get; }
		public string StreetAddress2 { get; }
		public string Domain { get; }
		public string PhoneNumber => Properties[AccessedActiveDirectoryProperties.Text.TelephoneNumber];
		public string Email => Properties[AccessedActiveDirectoryProperties.Text.Mail];
		public string DisplayName => Properties[AccessedActiveDirectoryProperties.Text.Displayname];
		/// <summary>
		/// The null fallback only covers a key that is present with a null value. For example, if
		/// Sn maps to null and SamAccountName is "jdoe", then Surname is "jdoe". GivenName follows
		/// the same rule.
		/// </summary>
		public string Surname => Properties[AccessedActiveDirectoryProperties.Text.Sn] ?? UserLoginId;
		public string GivenName => Properties[AccessedActiveDirectoryProperties.Text.GivenName] ?? UserLoginId;		
		public string Department => Properties[AccessedActiveDirectoryProperties.Text.Department];
		public string PhysicalDeliveryOfficeName => Properties[AccessedActiveDirectoryProperties.Text.PhysicalDeliveryOfficeName];
		public string DistinguishedName => Properties[AccessedActiveDirectoryProperties.Text.DistinguishedName];
		public string UserPrincipalName => Properties[AccessedActiveDirectoryProperties.Text.UserPrincipalName];
		public string Description => Properties[AccessedActiveDirectoryProperties.Text.Description];
		public string UserLoginId => Properties[AccessedActiveDirectoryProperties.Text.SamAccountName];
	}

	public class ResolvableActiveDirectoryUser : ILicenseValidatableUserModel, IUserIdResolvableUser
	{
		public SearchResultContainer SearchResultContainer { get; }
		public string UserId { get; }
		/// <summary>
		/// The user is resolved by the SamAccountName attribute, not by UserId, which stays null
		/// when the two-argument constructor is used.
		/// </summary>
		public string ResolvableUserId => SearchResultContainer.UserLoginId;
		public string DisplayName { get; }
		public bool IsExcludedFromImport { get; }
		public bool IsActiveInObverel { get; }
		public bool IsActiveInActiveDirectory { get; }
		public bool IsActive
		{
			get
			{
				// Being active in the directory is a hard precondition, so no other flag can make
				// an inactive directory account active.
				if (!IsActiveInActiveDirectory)
					return false;

				// A null CanReactivateInactiveUser counts as false here.
				if (CanReactivateInactiveUser.GetValueOrDefault() || IsActiveInObverel)
					return true;

				// Otherwise the user is active only when not mapped to an existing user, and a
				// null mapping flag counts as unmapped. For example: directory active, inactive
				// locally, reactivation null and mapped true gives false, while the same case with
				// mapped null gives true.
				return !IsMappedToExistingUser.GetValueOrDefault();
			}
		}
		public MappedActiveDirectoryProperty<int?> OrganizationMapping { get; }
		public MappedActiveDirectoryProperty<int?> DepartmentMapping { get; }
		public MappedActiveDirectoryProperty<string> LocationMapping { get; }
		public int? HomePageId { get; }
		public string RedirectToUrl { get; }
		public string ListFormat { get; }
		public int? TimeZoneId { get; }
		public bool? IsTimeZoneDltHonored { get; }
		/// <summary>
		/// This returns the display name instead of a separately stored value.
		/// </summary>
		public string UserDefinedProperties => DisplayName;
		public string UserDef1 { get; }
		public string UserDef2 { get; }
		public string UserDef3 { get; }
		public bool? IsMappedToExistingUser { get; }
		public UserType UserType { get; }
		/// <summary>
		/// Each instance draws its own 16 random bytes, which become 32 hex characters, once at
		/// construction. Reading Password repeatedly on one object therefore gives the same value,
		/// but two objects give different values.
		/// </summary>
		private readonly string _defaultPasswordSecret = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
		public string Password
		{
			get
			{
				// The X prefix and suffix make the result 34 characters long. Convert.ToHexString
				// already emits uppercase, so the uppercase call leaves the hex part unchanged.
				var defaultPassword = $"X{_defaultPasswordSecret}X";
				return defaultPassword.ToUpperInvariant();
			}
		}
		public bool IsAuthenticatedAgainstObverel { get; }
		/// <summary>
		/// Persistence depends only on the import exclusion flag, not on IsActive or on Errors.
		/// </summary>
		public bool ShouldBePersisted => !IsExcludedFromImport;
		public ErrorContainerSet Errors { get; }
		public IReadOnlyCollection<MappedActiveDirectoryProperty<string>> UserTemplateIdsForPermissionsAndObverelGroups { get; }
		public bool? CanReactivateInactiveUser { get; }

		/// <summary>
		/// Leaves every resolved field at its default. IsActiveInActiveDirectory is therefore
		/// false, which makes IsActive false, and UserId, DisplayName and the mappings are null.
		/// </summary>
		public ResolvableActiveDirectoryUser(
			SearchResultContainer searchResultContainer,
			UserType userType)
		{
			this.UserType = userType;
			SearchResultContainer = searchResultContainer;
			// An empty error set is created so that Errors is never null on this path.
			Errors = new ErrorContainerSet(new List<IErrorContainer>());
		}

		public ResolvableActiveDirectoryUser(
			SearchResultContainer searchResultContainer, 
			string userId, 
			string displayName, 
			bool isExcludedFromImport,
			bool? isActiveInObverel, 
			bool isActiveInActiveDirectory,
			MappedActiveDirectoryProperty<int?> organizationMapping,
			int? timeZoneId,
			bool? isTimeZoneDltHonored,
			MappedActiveDirectoryProperty<string> locationMapping,
			MappedActiveDirectoryProperty<int?> departmentMapping, 
			int? homePageId, 
			string redirectToUrl, 
			string listFormat, 
			string userDef1, 
			string userDef2, 
			string userDef3, 
			bool? isMappedToExistingUser,
			UserType userType,
			bool isAuthenticatedAgainstObverel,
			IReadOnlyCollection<MappedActiveDirectoryProperty<string>> userTemplateIdsForPermissionsAndObverelGroups,
			ErrorContainerSet errors,
			bool? canReactivateInactiveUser)
		{
			SearchResultContainer = searchResultContainer;
			UserId = userId;
			DisplayName = displayName;
			IsExcludedFromImport = isExcludedFromImport;
			// A null local activity state is stored as false, so from here on IsActiveInObverel
			// cannot distinguish "unknown" from "inactive".
			IsActiveInObverel = isActiveInObverel.GetValueOrDefault();
			IsActiveInActiveDirectory = isActiveInActiveDirectory;
			OrganizationMapping = organizationMapping;
			TimeZoneId = timeZoneId;
			IsTimeZoneDltHonored = isTimeZoneDltHonored;
			LocationMapping = locationMapping;
			DepartmentMapping = departmentMapping;
			HomePageId = homePageId;
			RedirectToUrl = redirectToUrl;
			ListFormat = listFormat;
			UserDef1 = userDef1;
			UserDef2 = userDef2;
			UserDef3 = userDef3;
			IsMappedToExistingUser = isMappedToExistingUser;
			UserType = userType;
			IsAuthenticatedAgainstObverel = isAuthenticatedAgainstObverel;
			UserTemplateIdsForPermissionsAndObverelGroups = userTemplateIdsForPermissionsAndObverelGroups;
			// Unlike the short constructor, this one stores the caller's set as given, including
			// null.
			Errors = errors;
			CanReactivateInactiveUser = canReactivateInactiveUser;
		}
	}

}
