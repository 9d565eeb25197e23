/*
 * Builds the AutoMapper configuration that turns a resolved Active Directory user into a
 * UserSpecification. The map does not fill the object member by member: ConstructUsing hands each
 * source to MapToUserSpecification, which passes values straight to the UserSpecification
 * constructor. Wrapped organization, department, location and template values are unwrapped
 * through ResultFromMappedProperty. Whether the source is linked to an existing user decides the
 * user type and who is recorded as creator.
 */
using AutoMapper;
using Obverel.Domain.Business.ActiveDirectory.Models;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.Licensing;
using Obverel.Domain.Models.User;
using Obverel.Domain.Models.User.Errors;
using System.Linq;

namespace Obverel.Domain.Business.ActiveDirectory.MappingProfiles
{
	/// <summary>
	/// Provides configuration and setup for object mapping between <see cref="ResolvableActiveDirectoryUser"/> and <see cref="UserSpecification"/>.
	/// </summary>
	internal class ResolvableActiveDirectoryUserToUserSpecificationMappingProfile : Profile
	{
		/// <summary>
		/// Unwraps a mapped property, yielding default(TResult) when the mapping is absent: for the
		/// string and int? mappings used here that is null, so a user with no OrganizationMapping
		/// gets a null organization rather than an exception.
		/// </summary>
		private static TResult ResultFromMappedProperty<TResult>(MappedActiveDirectoryProperty<TResult> mapping) => mapping == null
			? default
			: mapping.ResolvedValue;

		/// <summary>
		/// Registers the only map in this profile, so the class has effect only once the profile is
		/// added to an AutoMapper configuration.
		/// </summary>
		public ResolvableActiveDirectoryUserToUserSpecificationMappingProfile()
		{
			// After ConstructUsing, AutoMapper still runs its name-matching pass over destination
			// members; ignoring these keeps the values the constructor set and stops configuration
			// validation from reporting members such as FirstName that have no same-named source
			// member.
			CreateMap<ResolvableActiveDirectoryUser , UserSpecification>()
				.ForMember(userSpecification => userSpecification.Errors, memberOptions => memberOptions.Ignore())
				.ForMember(userSpecification => userSpecification.AuthenticationTypeId, memberOptions => memberOptions.Ignore())
				.ForMember(userSpecification => userSpecification.TelephoneNumber, memberOptions => memberOptions.Ignore())
				.ForMember(userSpecification => userSpecification.FirstName, memberOptions => memberOptions.Ignore())
				.ForMember(userSpecification => userSpecification.LastName, memberOptions => memberOptions.Ignore())
				.ForMember(userSpecification => userSpecification.Address1, memberOptions => memberOptions.Ignore())
				.ForMember(userSpecification => userSpecification.Address2, memberOptions => memberOptions.Ignore())
				.ForMember(userSpecification => userSpecification.City, memberOptions => memberOptions.Ignore())
				.ForMember(userSpecification => userSpecification.State, memberOptions => memberOptions.Ignore())
				.ForMember(userSpecification => userSpecification.ZipCode, memberOptions => memberOptions.Ignore())
				.ForMember(userSpecification => userSpecification.Country, memberOptions => memberOptions.Ignore())
				.ForMember(userSpecification => userSpecification.EmailAddress, memberOptions => memberOptions.Ignore())
				.ForMember(userSpecification => userSpecification.UserDefinedTextTypeField1, memberOptions => memberOptions.Ignore())
				.ForMember(userSpecification => userSpecification.UserDefinedTextTypeField2, memberOptions => memberOptions.Ignore())
				.ForMember(userSpecification => userSpecification.UserDefinedTextTypeField3, memberOptions => memberOptions.Ignore())
				.ForMember(userSpecification => userSpecification.CreatedByUser, memberOptions => memberOptions.Ignore())
				.ForMember(userSpecification => userSpecification.CreatedDate, memberOptions => memberOptions.Ignore())
				.ForMember(userSpecification => userSpecification.CanLogin, memberOptions => memberOptions.Ignore())
				.ForMember(userSpecification => userSpecification.ModifiedByUser, memberOptions => memberOptions.Ignore())
				.ForMember(userSpecification => userSpecification.ModifiedDate, memberOptions => memberOptions.Ignore())
				.ForMember(userSpecification => userSpecification.DoesTimeZoneHonorDaylightSavingTime, memberOptions => memberOptions.Ignore())
				.ForMember(userSpecification => userSpecification.UserTemplateIdsForPermissionsAndGroups, memberOptions => memberOptions.Ignore())
				.ConstructUsing(resolvableActiveDirectoryUser => MapToUserSpecification(resolvableActiveDirectoryUser));
		}

		/// <summary>
		/// Builds the specification positionally, so argument order must track the
		/// UserSpecification constructor exactly; inserting or reordering a parameter there
		/// silently shifts values here.
		/// </summary>
		private static UserSpecification MapToUserSpecification(ResolvableActiveDirectoryUser resolvableActiveDirectoryUser)
		{
			// A null link state counts as false, so a user whose status is unknown is treated as
			// new.
			var isExistingUser = resolvableActiveDirectoryUser.IsMappedToExistingUser ?? default;

			// For existing users the stored UserType is kept and the creator is left default; new
			// users take the licence's type for imported users and record the import process as
			// creator. The import process is always the modifier, both dates stay default, the
			// authentication type is Ad, and the final flag is the inverse of
			// IsExcludedFromImport. A null template list stays null, otherwise each entry is
			// unwrapped, so a missing mapping inside the list becomes a null element.
			return new UserSpecification(
				resolvableActiveDirectoryUser.UserId,
				isExistingUser,
				resolvableActiveDirectoryUser.IsActive,
				isExistingUser ? resolvableActiveDirectoryUser.UserType : ApplicationLicenseManager.CurrentApplicationLicense.UserTypeForNewImportedUsers,
				resolvableActiveDirectoryUser.SearchResultContainer.GivenName,
				resolvableActiveDirectoryUser.SearchResultContainer.Surname,
				resolvableActiveDirectoryUser.DisplayName,
				resolvableActiveDirectoryUser.SearchResultContainer.Email,
				resolvableActiveDirectoryUser.SearchResultContainer.PhoneNumber,
				resolvableActiveDirectoryUser.SearchResultContainer.StreetAddress1,
				resolvableActiveDirectoryUser.SearchResultContainer.StreetAddress2,
				resolvableActiveDirectoryUser.SearchResultContainer.City,
				resolvableActiveDirectoryUser.SearchResultContainer.State,
				resolvableActiveDirectoryUser.SearchResultContainer.PostalCode,
				resolvableActiveDirectoryUser.SearchResultContainer.Country,
				resolvableActiveDirectoryUser.UserDef1,
				resolvableActiveDirectoryUser.UserDef2,
				resolvableActiveDirectoryUser.UserDef3,
				ResultFromMappedProperty(resolvableActiveDirectoryUser.OrganizationMapping),
				ResultFromMappedProperty(resolvableActiveDirectoryUser.DepartmentMapping),
				ResultFromMappedProperty(resolvableActiveDirectoryUser.LocationMapping),
				resolvableActiveDirectoryUser.TimeZoneId,
				resolvableActiveDirectoryUser.IsTimeZoneDltHonored,
				resolvableActiveDirectoryUser.HomePageId,
				resolvableActiveDirectoryUser.RedirectToUrl,
				resolvableActiveDirectoryUser.ListFormat,
				resolvableActiveDirectoryUser.UserTemplateIdsForPermissionsAndObverelGroups?.Select(x => ResultFromMappedProperty(x)).ToReadOnlyCollection(),
				isExistingUser ? default : Domain.Common.Globals.Globals.KnownSystemUsers.ActiveDirectoryImportProcess.ToString(),
				default,
				Domain.Common.Globals.Globals.KnownSystemUsers.ActiveDirectoryImportProcess.ToString(),
				default,
				(int)UserAuthenticationType.Ad,
				resolvableActiveDirectoryUser.SearchResultContainer.Domain,
				resolvableActiveDirectoryUser.SearchResultContainer.ObjectSid,
				resolvableActiveDirectoryUser.SearchResultContainer.ObjectSid,
				true,
				!resolvableActiveDirectoryUser.IsExcludedFromImport,
				resolvableActiveDirectoryUser.Errors);
		}
	}
}
