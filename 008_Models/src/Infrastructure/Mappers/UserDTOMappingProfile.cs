/*
 * Registers AutoMapper maps that turn user API request objects into domain user models. List
 * queries take two routes: query parameters go to UserFilterDTO and then to UserFilter, or
 * straight to UserFilter. On both routes every criterion is built from the same FilterValues
 * collection. User-defined field filters are expanded through UserHelpers.MapUdfFilters with the
 * active mapper. Create and update DTOs map to CreateUser and UpdateUser, and creation fills some
 * settings with fixed values. Small converters reduce location and organization DTOs to their
 * identifiers so they can fill plain id members.
 */
using System.Collections.Generic;
using AutoMapper;
using Obverel.ApiV2.Site.Mappers.Common;
using Obverel.ApiV2.Site.Mappers.Helpers;
using Obverel.ApiV2.Site.Models;
using Obverel.ApiV2.Site.Models.DTO;
using Obverel.ApiV2.Site.Models.DTO.FieldFilters;
using Obverel.ApiV2.Site.Models.DTO.Users;
using Obverel.ApiV2.Site.Models.DTO.Users.Udfs;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Filters.FieldFilters.Enums;
using Obverel.Domain.Models.User;

namespace Obverel.ApiV2.Site.Mappers;
/// <summary>
/// AutoMapper profile for mapping between user DTOs and domain models.
/// Handles conversions for user queries, creation, updates, and related filter operations.
/// </summary>
public partial class UserDTOMappingProfile : Profile
{
    /// <summary>
    /// Initializes a new instance of the <see cref="UserDTOMappingProfile"/> class.
    /// Configures mappings between user DTOs and domain models, including handling of UDF values and filter criteria.
    /// </summary>
    public UserDTOMappingProfile()
    {
        // DTO to Domain Model Mappings
        CreateMap<LocationDTO, string>()
            .ConvertUsing(dto => dto.LocationIid);

        // Any member mapped from an OrganizationDTO to an int gets just its OrganizationIid, and a
        // LocationDTO mapped to a string gets just its LocationIid.
        CreateMap<OrganizationDTO, int>()
            .ConvertUsing(dto => dto.OrganizationIid);

        // AutoMapper resolves maps when the configuration is built, so the order of these calls
        // does not change which map handles a pair of types.
        ConfigureUserListRequestMappings();
        ConfigureUserFilterMappings();
        ConfigureCreateUserMappings();
        ConfigureUpdateUserMappings();
    }

    /// <summary>
    /// Configures mappings for creating users in the profile.
    /// Sets up default values and structure for user creation operations.
    /// </summary>
    private void ConfigureCreateUserMappings()
    {
        // PasswordRequirementsForce, HomePage and RedirectAfterIssueSubmit take fixed values
        // whatever the request holds, so every new user starts with HomePage 1. Permission and
        // Permissions are ignored, so they keep whatever value CreateUser is constructed with.
        // Udfs is converted through whatever map is registered for its element types.
        CreateMap<CreateUserDTO, CreateUser>()
            .ForMember(d => d.AddressLineOne, o => o.MapFrom(s => s.AddressLineOne))
            .ForMember(d => d.AddressLineTwo, o => o.MapFrom(s => s.AddressLineTwo))
            .ForMember(d => d.City, o => o.MapFrom(s => s.City))
            .ForMember(d => d.State, o => o.MapFrom(s => s.State))
            .ForMember(d => d.PostalCode, o => o.MapFrom(s => s.PostalCode))
            .ForMember(d => d.PrimaryOrganizationIid, o => o.MapFrom(s => s.PrimaryOrganizationIid))
            .ForMember(d => d.DepartmentIid, o => o.MapFrom(s => s.DepartmentIid))
            .ForMember(d => d.PasswordRequirementsForce, o => o.MapFrom(s => ""))
            .ForMember(d => d.HomePage, o => o.MapFrom(s => 1))
            .ForMember(d => d.RedirectAfterIssueSubmit, o => o.MapFrom(s => ""))
            .ForMember(d => d.IssueHubViewIid, m => m.MapFrom(s => s.IssueHubViewIid))
            .ForMember(d => d.Udfs, m => m.MapFrom(s => s.Udfs))
            .ForMember(d => d.Permission, o => o.Ignore())
            .ForMember(d => d.Permissions, o => o.Ignore());
    }

    /// <summary>
    /// Configures mappings for updating users in the profile.
    /// Defines how update DTOs are converted to domain models.
    /// </summary>
    private void ConfigureUpdateUserMappings()
    {
        // Only the address, organization and department members are listed here. Any other
        // UpdateUser member is filled by AutoMapper's same-name matching, or left unset if the DTO
        // has no such member.
        CreateMap<UpdateUserDTO, UpdateUser>()
            .ForMember(d => d.AddressLineOne, o => o.MapFrom(s => s.AddressLineOne))
            .ForMember(d => d.AddressLineTwo, o => o.MapFrom(s => s.AddressLineTwo))
            .ForMember(d => d.City, o => o.MapFrom(s => s.City))
            .ForMember(d => d.State, o => o.MapFrom(s => s.State))
            .ForMember(d => d.PostalCode, o => o.MapFrom(s => s.PostalCode))
            .ForMember(d => d.PrimaryOrganizationIid, o => o.MapFrom(s => s.PrimaryOrganizationIid))
            .ForMember(d => d.DepartmentIid, o => o.MapFrom(s => s.DepartmentIid));
    }

    /// <summary>
    /// Configures mappings for user filter operations.
    /// Sets up transformations for filter criteria coercion and resolution.
    /// </summary>
    private void ConfigureUserFilterMappings()
    {
        // PrimaryOrganizationIid and LocationIid are first wrapped in ReferencedEntity…FilterDTO
        // objects. AutoMapper then converts each wrapper to the destination member's type with the
        // map registered for that pair. Ignored members such as DepartmentIid, EmailAddress and
        // IsActive keep their construction value, so this route never filters on them. That
        // differs from the direct map from query parameters, which fills them.
        CreateMap<UserFilterDTO, UserFilter>()
            // Coerce DTO filters to domain filter types
            .ForMember(d => d.UserIid, o => o.MapFrom(s => s.UserIid))
            .ForMember(d => d.CreatedByUserIid, o => o.MapFrom(s => s.CreatedByUserIid))
            .ForMember(d => d.ModifiedByUserIid, o => o.MapFrom(s => s.ModifiedByUserIid))
            .ForMember(d => d.IssueHubViewIid, o => o.MapFrom(s => s.IssueHubViewIid))
            .ForMember(d => d.HomePage, o => o.MapFrom(s => s.HomePage))
            .ForMember(d => d.RedirectAfterIssueSubmit, o => o.MapFrom(s => s.RedirectAfterIssueSubmit))
            .ForMember(d => d.Udfs, o => o.MapFrom(s => s.Udfs))
            .ForMember(d => d.LoginUid, o => o.Ignore())
            .ForMember(d => d.PrimaryOrganizationIid, o => o.MapFrom(s => new ReferencedEntityIntIdFilterDTO(s.PrimaryOrganizationIid)))
            .ForMember(d => d.DepartmentIid, o => o.Ignore())
            .ForMember(d => d.LocationIid, o => o.MapFrom(s => new ReferencedEntityStringIdFilterDTO(s.LocationIid)))
            .ForMember(d => d.UserRoles, o => o.Ignore())
            .ForMember(d => d.EmailAddress, o => o.Ignore())
            .ForMember(d => d.ActiveDirectoryGuid, o => o.Ignore())
            .ForMember(d => d.PasswordRequirementsForce, o => o.Ignore())
            .ForMember(d => d.PhoneNumberExtension, o => o.Ignore())
            .ForMember(d => d.HomeOrganzationIid, o => o.Ignore())
            .ForMember(d => d.IsActive, o => o.Ignore());

        // ConstructUsing hands the whole UDF filter DTO to UserHelpers.MapUdfFilters and passes
        // context.Mapper. The helper can then map each UDF filter with the same configuration that
        // is running this map.
        CreateMap<UserUdfFilterDTO, IEnumerable<IUserUdfFilter>>()
         .ConstructUsing((src, context) =>
             UserHelpers.MapUdfFilters(src, context.Mapper));
    }

    /// <summary>
    /// Configures mappings for user list request query parameters.
    /// Sets up transformations for filtering, sorting, and pagination of user lists.
    /// </summary>
    private void ConfigureUserListRequestMappings()
    {
        // Each criterion is built from the entire FilterValues collection, so each constructor
        // receives every filter the request carries. Members not listed here are matched by name
        // or stay unset.
        CreateMap<UserListRequestQueryParameters, UserFilterDTO>()
           .ForMember(d => d.HomePage, o => o.MapFrom(s => new HomePageCriteria(s.FilterValues)))
           .ForMember(d => d.RedirectAfterIssueSubmit, o => o.MapFrom(s => new RedirectAfterIssueSubmitCriteria(s.FilterValues)))
           .ForMember(d => d.IssueHubViewIid, o => o.MapFrom(s => new GuidCriteriaDTO(s.FilterValues)))
           .ForMember(d => d.PrimaryOrganizationIid, o => o.MapFrom(s => new IntCriteriaDTO(s.FilterValues)))
           .ForMember(d => d.Udfs, o => o.MapFrom(s => new UserUdfFilterDTO(s.FilterValues)));


        // This maps query parameters straight to the domain filter and fills many more members
        // than the UserFilterDTO route. Each member is built from the same FilterValues
        // collection, using the filter type that fits the member's data: IntFilter, StringFilter,
        // GuidFilter, BooleanFilter, or a referenced-entity filter for organization, department
        // and location. Udfs is produced as a UserUdfFilterDTO, which the map above turns into
        // domain UDF filters.
        CreateMap<UserListRequestQueryParameters, UserFilter>()
            .ForMember(d => d.UserIid, o => o.MapFrom(s => new IntFilter(s.FilterValues)))
            .ForMember(d => d.CreatedByUserIid, o => o.MapFrom(s => new IntFilter(s.FilterValues)))
            .ForMember(d => d.ModifiedByUserIid, o => o.MapFrom(s => new IntFilter(s.FilterValues)))
            .ForMember(d => d.IssueHubViewIid, o => o.MapFrom(s => new GuidFilter(s.FilterValues)))
            .ForMember(d => d.HomePage, o => o.MapFrom(s => new IntFilter(s.FilterValues)))
            .ForMember(d => d.RedirectAfterIssueSubmit, o => o.MapFrom(s => new StringFilter(s.FilterValues)))
            .ForMember(d => d.Udfs, o => o.MapFrom(s => new UserUdfFilterDTO(s.FilterValues)))
            .ForMember(d => d.LoginUid, o => o.MapFrom(s => new StringFilter(s.FilterValues)))
            .ForMember(d => d.AdvancedPassword, o => o.MapFrom(s => new StringFilter(s.FilterValues)))
            .ForMember(d => d.AddressLineOne, o => o.MapFrom(s => new StringFilter(s.FilterValues)))
            .ForMember(d => d.AddressLineTwo, o => o.MapFrom(s => new StringFilter(s.FilterValues)))
            .ForMember(d => d.City, o => o.MapFrom(s => new StringFilter(s.FilterValues)))
            .ForMember(d => d.State, o => o.MapFrom(s => new StringFilter(s.FilterValues)))
            .ForMember(d => d.PostalCode, o => o.MapFrom(s => new StringFilter(s.FilterValues)))
            .ForMember(d => d.PrimaryOrganizationIid, o => o.MapFrom(s => new ReferencedEntityIntIdFilter(s.FilterValues)))
            .ForMember(d => d.DepartmentIid, o => o.MapFrom(s => new ReferencedEntityIntIdFilter(s.FilterValues)))
            .ForMember(d => d.LocationIid, o => o.MapFrom(s => new ReferencedEntityStringIdFilter(s.FilterValues)))
            .ForMember(d => d.UserRoles, o => o.MapFrom(s => new StringFilter(s.FilterValues)))
            .ForMember(d => d.EmailAddress, o => o.MapFrom(s => new StringFilter(s.FilterValues)))
            .ForMember(d => d.PhoneNumber, o => o.MapFrom(s => new StringFilter(s.FilterValues)))
            .ForMember(d => d.CellNumber, o => o.MapFrom(s => new StringFilter(s.FilterValues)))
            .ForMember(d => d.ActiveDirectoryGuid, o => o.MapFrom(s => new IntFilter(s.FilterValues)))
            .ForMember(d => d.PasswordRequirementsForce, o => o.MapFrom(s => new IntFilter(s.FilterValues)))
            .ForMember(d => d.PhoneNumberExtension, o => o.MapFrom(s => new IntFilter(s.FilterValues)))
            .ForMember(d => d.HomeOrganzationIid, o => o.MapFrom(s => new IntFilter(s.FilterValues)))
            .ForMember(d => d.IsActive, o => o.MapFrom(s => new BooleanFilter(s.FilterValues)))
            .ForMember(d => d.IsPasswordRequired, o => o.MapFrom(s => new BooleanFilter(s.FilterValues)))
            .ForMember(d => d.IsAdministrator, o => o.MapFrom(s => new BooleanFilter(s.FilterValues)));
    }
}
