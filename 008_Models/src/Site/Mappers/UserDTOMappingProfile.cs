/*
 * Defines the AutoMapper rules that convert user data between the API's transfer objects and the
 * domain models, in both directions. Outgoing maps turn users, memberships and user-defined field
 * values or definitions into DTOs. Incoming maps turn create and update requests into domain
 * commands, and turn filter and paging requests into domain filter objects. The filter maps are
 * layered: a shared paging-and-sort map is reused through IncludeBase, and its Sort member is
 * resolved through a separate sort map. UserHelpers supplies the conversions for UDF values, UDF
 * filters, sort options and membership sorts.
 */
using AutoMapper;
using Obverel.ApiV2.Site.Mappers.Helpers;
using Obverel.ApiV2.Site.Models;
using Obverel.ApiV2.Site.Models.DTO.Memberships;
using Obverel.ApiV2.Site.Models.DTO.Users;
using Obverel.ApiV2.Site.Models.DTO.Users.Enums;
using Obverel.ApiV2.Site.Models.DTO.Users.Udfs;
using Obverel.ApiV2.Site.Models.DTO.UserDefinedFields.Definitions;
using Obverel.ApiV2.Site.Models.DTO.UserDefinedFields.Values;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Organization;
using Obverel.Domain.Models.User;
using Obverel.Domain.Models.User.Filters;
using SortDirection = Obverel.Domain.Models.Filters.SortDirection;
using System.Linq.Expressions;
using Obverel.Domain.Models.UserDefinedFields;
using UdfDefinition = Obverel.Domain.Models.UserDefinedFields.UdfDefinition;

namespace Obverel.ApiV2.Site.Mappers;

/// <summary>
/// Only the constructor holds logic; the maps it declares take effect once the profile is added to
/// an AutoMapper configuration.
/// </summary>
public class UserDTOMappingProfile : Profile
{
#pragma warning disable S138 // Methods should not have too many lines
#pragma warning disable S125 // Sections of code should not be commented out
#pragma warning disable S1121 // Assignments should not be made from within sub-expressions
#pragma warning disable IDE0010 // Add missing cases
    /// <summary>
    /// Maps reference each other through IncludeBase and nested MapFrom calls, and AutoMapper links
    /// them when the configuration is built, so a map may depend on one declared further down.
    /// </summary>
    public UserDTOMappingProfile() : base()
    {
        // Splits one flat list of definitions into three DTO lists. Date and text fields are
        // picked by the Type value, but list fields are picked by runtime subtype, so a definition
        // that matches none of the three tests is left out of the DTO.
        _ = CreateMap<IEnumerable<UdfDefinition>, UserUdfDefinitionsDTO>()
            // DateFields
            .ForMember(dest => dest.DateFields,
                opt => opt.MapFrom(src =>
                    src.Where(s => s.Type == Domain.Models.UserDefinedFields.UdfType.Date)))
            // ListFields
            .ForMember(dest => dest.ListFields,
                opt => opt.MapFrom(src =>
                    src.OfType<Domain.Models.UserDefinedFields.ListUdfDefinition>()))
            // TextFields
            .ForMember(dest => dest.TextFields,
                opt => opt.MapFrom(src =>
                    src.Where(s => s.Type == Domain.Models.UserDefinedFields.UdfType.Text)));

        // Only the group key is renamed, from GroupNumber to GroupIid; other members are matched
        // by name.
        _ = CreateMap<GroupMembership, GroupMembershipDTO>()
            .ForMember(d => d.GroupIid, o => o.MapFrom(s => s.GroupNumber));

        // Base for the three organization-membership request maps below, which inherit it through
        // IncludeBase. Name and IsPrimary are ignored, so a request never sets them, and they keep
        // whatever value the new OrganizationMembership starts with.
        _ = CreateMap<BaseOrganizationMembershipDTO, OrganizationMembership>()
            .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.OrganizationIid))
            .ForMember(dest => dest.Name, opt => opt.Ignore())
            .ForMember(dest => dest.IsPrimary, opt => opt.Ignore());

        // Outgoing direction: the domain Id becomes OrganizationIid, the reverse of the base
        // request map above.
        _ = CreateMap<OrganizationMembership, OrganizationMembershipDTO>()
            .ForMember(d => d.OrganizationIid, o => o.MapFrom(s => s.Id));

        // Adds nothing to the base map; IncludeBase only applies the base's OrganizationIid-to-Id
        // rule and its ignored members to this DTO type.
        _ = CreateMap<OrganizationMembershipDTO, OrganizationMembership>()
            .IncludeBase<BaseOrganizationMembershipDTO, OrganizationMembership>();

        // Overrides the base map's ignore on IsPrimary with a constant false, so a membership
        // created through this DTO is never primary, whatever the request carried.
        _ = CreateMap<CreateOrganizationMembershipDTO, OrganizationMembership>()
            .IncludeBase<BaseOrganizationMembershipDTO, OrganizationMembership>()
            .ForMember(dest => dest.IsPrimary,
                opt => opt.MapFrom(src => false));

        // Same rule as the create map: an update through this DTO always sets IsPrimary to false.
        _ = CreateMap<UpdateOrganizationMembershipDTO, OrganizationMembership>()
            .IncludeBase<BaseOrganizationMembershipDTO, OrganizationMembership>()
            .ForMember(dest => dest.IsPrimary,
                opt => opt.MapFrom(src => false));

        // UserHelpers.MapUdfs builds the whole result list from the writable DTO, because a
        // collection destination has no members for AutoMapper to fill one by one.
        _ = CreateMap<WritableUserUdfValuesDTO, IEnumerable<UserDefinedFieldValue>>()
            .ConstructUsing(value => UserHelpers.MapUdfs(value));

        // Sorts the values by runtime type into date, text and list collections. A value of any
        // other subtype appears in none of the three.
        _ = CreateMap<IEnumerable<UserDefinedFieldValue>, ReadonlyUserUdfValuesDTO>()
            // DateFields
            .ForMember(d => d.DateFields,
                opt => opt.MapFrom(s => s.OfType<DateUserDefinedFieldValue>()))
            // TextFields
            .ForMember(d => d.TextFields,
                opt => opt.MapFrom(s => s.OfType<TextUserDefinedFieldValue>()))
            // ListFields
            .ForMember(d => d.ListFields,
                opt => opt.MapFrom(s => s.OfType<ListUserDefinedFieldValue>()));

        // Most renames map domain column names to API names, for example Zip to PostalCode and
        // UserNumber to Iid. Members not listed are matched by name. PrimaryOrganizationIid reads
        // through a nested property; with an expression-based MapFrom, AutoMapper yields the
        // default rather than throwing when PrimaryOrganization is null. A null
        // AuthenticationSource becomes an empty string, so the DTO never carries null there.
        _ = CreateMap<User, UserDTO>()
            .ForMember(dest => dest.AddressLineOne,
                opt => opt.MapFrom(src => src.AddressOne))
            .ForMember(dest => dest.AddressLineTwo,
                opt => opt.MapFrom(src => src.AddressTwo))
            .ForMember(dest => dest.City,
                opt => opt.MapFrom(src => src.City))
            .ForMember(dest => dest.State,
                opt => opt.MapFrom(src => src.State))
            .ForMember(dest => dest.PostalCode,
                opt => opt.MapFrom(src => src.Zip))
            .ForMember(dest => dest.Iid,
                opt => opt.MapFrom(src => src.UserNumber))
            .ForMember(dest => dest.PrimaryOrganizationIid,
                opt => opt.MapFrom(src => src.PrimaryOrganization.Iid))
            .ForMember(dest => dest.DepartmentIid,
                opt => opt.MapFrom(src => src.DepartmentId))
            .ForMember(dest => dest.IssueHubViewIid,
                opt => opt.MapFrom(src => src.IssueHubTab))
            .ForMember(dest => dest.ModifiedByUserIid,
                opt => opt.MapFrom(src => src.ModifiedByUserNumber))
            .ForMember(dest => dest.CreatedByUserIid,
                opt => opt.MapFrom(src => src.CreatedByUserNumber))
            .ForMember(dest => dest.AuthenticationSource,
                opt => opt.MapFrom(src => src.AuthenticationSource ?? ""))
            .ForMember(dest => dest.Udfs,
                opt => opt.MapFrom(src => src.Udf))
            .ForMember(dest => dest.IsServiceUser,
                opt => opt.MapFrom(src => src.IsSystemUser));

        // Used by the Sort member of the paging base map below, which passes the whole DTO as its
        // source. Field and Direction are copied from SortField and SortDirection, and AutoMapper
        // converts between any differing types through the maps registered in this profile.
        _ = CreateMap<UserPageAndSortDTO, Sort<UserSortOptions>>()
            .ForMember(dest => dest.Field,
                opt => opt.MapFrom(src => src.SortField))
            .ForMember(dest => dest.Direction,
                opt => opt.MapFrom(src => src.SortDirection));

        // A bare page-and-sort request carries no filter criteria, so every criterion on
        // UserFilter is ignored, and only the paging and sort values inherited from the FilterBase
        // map are set. A criterion added to UserFilter must be ignored here too, or configuration
        // validation will report it as unmapped.
        _ = CreateMap<UserPageAndSortDTO, UserFilter>()
            .IncludeBase<UserPageAndSortDTO, FilterBase<UserSortOptions>>()
            .ForMember(dest => dest.UserId,
                opt => opt.Ignore())
            .ForMember(dest => dest.UserNumber,
                opt => opt.Ignore())
            .ForMember(dest => dest.PrimaryOrganization,
                opt => opt.Ignore())
            .ForMember(dest => dest.DisplayName,
                opt => opt.Ignore())
            .ForMember(dest => dest.UserIdOrDisplayName,
                opt => opt.Ignore())
            .ForMember(dest => dest.RecordType,
                opt => opt.Ignore())
            .ForMember(dest => dest.FirstName,
                opt => opt.Ignore())
            .ForMember(dest => dest.LastName,
                opt => opt.Ignore())
            .ForMember(dest => dest.IsActive,
                opt => opt.Ignore())
            .ForMember(dest => dest.CanLogin,
                opt => opt.Ignore())
            .ForMember(dest => dest.AuthenticationType,
                opt => opt.Ignore())
            .ForMember(dest => dest.PhoneNumber,
                opt => opt.Ignore())
            .ForMember(dest => dest.Email,
                opt => opt.Ignore())
            .ForMember(dest => dest.Sms,
                opt => opt.Ignore())
            .ForMember(dest => dest.DepartmentId,
                opt => opt.Ignore())
            .ForMember(dest => dest.TimeZone,
                opt => opt.Ignore())
            .ForMember(dest => dest.ShouldHonorDaylightSavingTime,
                opt => opt.Ignore())
            .ForMember(dest => dest.AddressOne,
                opt => opt.Ignore())
            .ForMember(dest => dest.AddressTwo,
                opt => opt.Ignore())
            .ForMember(dest => dest.City,
                opt => opt.Ignore())
            .ForMember(dest => dest.State,
                opt => opt.Ignore())
            .ForMember(dest => dest.Zip,
                opt => opt.Ignore())
            .ForMember(dest => dest.Country,
                opt => opt.Ignore())
            .ForMember(dest => dest.AuthenticationSource,
                opt => opt.Ignore())
            .ForMember(dest => dest.AuthenticationUserId,
                opt => opt.Ignore())
            .ForMember(dest => dest.Location,
                opt => opt.Ignore())
            .ForMember(dest => dest.CreatedDate,
                opt => opt.Ignore())
            .ForMember(dest => dest.CreatedBy,
                opt => opt.Ignore())
            .ForMember(dest => dest.CreatedByUserNumber,
                opt => opt.Ignore())
            .ForMember(dest => dest.HomePageId,
                opt => opt.Ignore())
            .ForMember(dest => dest.IssueHubTab,
                opt => opt.Ignore())
            .ForMember(dest => dest.RedirectAsText,
                opt => opt.Ignore())
            .ForMember(dest => dest.GroupMembership,
                opt => opt.Ignore())
            .ForMember(dest => dest.LastLogin,
                opt => opt.Ignore())
            .ForMember(dest => dest.LoginAttempts,
                opt => opt.Ignore())
            .ForMember(dest => dest.Udfs,
                opt => opt.Ignore())
            .ForMember(dest => dest.ModifiedByUserNumber,
                opt => opt.Ignore())
            .ForMember(dest => dest.ModifiedDate,
                opt => opt.Ignore())
            .ForMember(dest => dest.IsSystemUser,
                opt => opt.Ignore())
            .ForMember(dest => dest.DefaultAsset,
                opt => opt.Ignore())
            .ForMember(dest => dest.PrimaryOrganizationId,
                opt => opt.Ignore())
            .ForMember(dest => dest.IsAgent,
                opt => opt.Ignore())
            .ForMember(dest => dest.IsSysAdmin,
                opt => opt.Ignore());

        // Shared paging map, included by both UserFilter maps. Sort gets the whole source object,
        // which sends it through the Sort map above, while Sorts and ReturnAll are left untouched.
        // As an example, a request with page 2 and size 50 yields PageNumber 2, PageSize 50 and a
        // single Sort.
        _ = CreateMap<UserPageAndSortDTO, FilterBase<UserSortOptions>>()
            .ForMember(dest => dest.Sorts,
                opt => opt.Ignore())
            .ForMember(dest => dest.Sort,
                opt => opt.MapFrom(src => src))
            .ForMember(dest => dest.PageNumber,
                opt => opt.MapFrom(src => src.PageNumber))
            .ForMember(dest => dest.PageSize,
                opt => opt.MapFrom(src => src.PageSize))
            .ForMember(dest => dest.ReturnAll,
                opt => opt.Ignore());

        // Builds a full UserFilter from the filter DTO and inherits paging and sort from the
        // FilterBase map. API names are translated back to domain names, for example PostalCode to
        // Zip and Iid to UserNumber. Members with no counterpart in the request, such as
        // PrimaryOrganization and LoginAttempts, are ignored. Udfs is configured twice; the
        // configuration ends with the mapping from src.Udfs.
        _ = CreateMap<UserFilterDTO, UserFilter>()
            .IncludeBase<UserPageAndSortDTO, FilterBase<UserSortOptions>>()
            .ForMember(dest => dest.AddressOne,
                opt => opt.MapFrom(src => src.AddressLineOne))
            .ForMember(dest => dest.AddressTwo,
                opt => opt.MapFrom(src => src.AddressLineTwo))
            .ForMember(dest => dest.City,
                opt => opt.MapFrom(src => src.City))
            .ForMember(dest => dest.State,
                opt => opt.MapFrom(src => src.State))
            .ForMember(dest => dest.Zip,
                opt => opt.MapFrom(src => src.PostalCode))
            .ForMember(dest => dest.DepartmentId,
                opt => opt.MapFrom(source => source.DepartmentIid))
            .ForMember(dest => dest.UserId,
                opt => opt.MapFrom(src => src.Id))
            .ForMember(dest => dest.UserNumber,
                opt => opt.MapFrom(src => src.Iid))
            .ForMember(dest => dest.CreatedByUserNumber,
                opt => opt.MapFrom(src => src.CreatedByUserIid))
            .ForMember(dest => dest.ModifiedByUserNumber,
                opt => opt.MapFrom(src => src.ModifiedByUserIid))
            .ForMember(dest => dest.IssueHubTab,
                opt => opt.MapFrom(src => src.IssueHubViewIid))
            .ForMember(dest => dest.HomePageId,
                opt => opt.MapFrom(src => src.HomePage))
            .ForMember(dest => dest.RedirectAsText,
                opt => opt.MapFrom(src => src.RedirectAfterIssueSubmit))
            .ForMember(dest => dest.Udfs,
                opt => opt.MapFrom(src => src.RedirectAfterIssueSubmit))
            .ForMember(dest => dest.Udfs,
                opt => opt.MapFrom(src => src.Udfs))
            .ForMember(dest => dest.UserIdOrDisplayName,
                opt => opt.Ignore())
            .ForMember(dest => dest.PrimaryOrganization,
                opt => opt.Ignore())
            .ForMember(dest => dest.Location,
                opt => opt.Ignore())
            .ForMember(dest => dest.DefaultAsset,
                opt => opt.Ignore())
            .ForMember(dest => dest.RecordType,
                opt => opt.Ignore())
            .ForMember(dest => dest.CreatedBy,
                opt => opt.Ignore())
            .ForMember(dest => dest.GroupMembership,
                opt => opt.Ignore())
            .ForMember(dest => dest.LoginAttempts,
                opt => opt.Ignore())
            .ForMember(dest => dest.IsSystemUser,
                opt => opt.Ignore())
            .ForMember(dest => dest.AuthenticationType,
                opt => opt.Ignore())
            .ForMember(dest => dest.PrimaryOrganizationId,
                opt => opt.Ignore());

        // The resolution context's mapper is handed to UserHelpers.MapUdfFilters, so it can map
        // nested filter parts with this same configuration.
        _ = CreateMap<UserUdfFilterDTO, IEnumerable<IUserUdfFilter>>()
            .ConstructUsing((src, context) => UserHelpers.MapUdfFilters(src, context.Mapper));

        // ConvertUsing replaces member-by-member mapping altogether, so UserHelpers.MapSortOptions
        // alone decides the resulting sort option.
        CreateMap<UserSortOptionsDTO, UserSortOptions>()
            .ConvertUsing(value => UserHelpers.MapSortOptions(value));

        // Authentication settings are fixed here rather than taken from the request.
        // AuthenticationSource and AuthenticationUserId are always empty strings, and
        // AuthenticationType is always the same constant. The permission members are ignored and
        // stay at their defaults after mapping.
        _ = CreateMap<CreateUserDTO, CreateUser>()
            .ForMember(dest => dest.AddressOne,
                opt => opt.MapFrom(src => src.AddressLineOne))
            .ForMember(dest => dest.AddressTwo,
                opt => opt.MapFrom(src => src.AddressLineTwo))
            .ForMember(dest => dest.City,
                opt => opt.MapFrom(src => src.City))
            .ForMember(dest => dest.State,
                opt => opt.MapFrom(src => src.State))
            .ForMember(dest => dest.Zip,
                opt => opt.MapFrom(src => src.PostalCode))
            .ForMember(dest => dest.PrimaryOrganizationId,
                opt => opt.MapFrom(src => src.PrimaryOrganizationIid))
            .ForMember(dest => dest.DepartmentId,
                opt => opt.MapFrom(src => src.DepartmentIid))
            .ForMember(dest => dest.AuthenticationType,
                opt => opt.MapFrom(src => 1)) //Obverel authentication type
            .ForMember(dest => dest.AuthenticationSource,
                opt => opt.MapFrom(src => ""))
            .ForMember(dest => dest.AuthenticationUserId,
                opt => opt.MapFrom(src => ""))
            .ForMember(dest => dest.IssueHubTab,
                opt => opt.MapFrom(src => src.IssueHubViewIid))
            .ForMember(dest => dest.Udf,
                opt => opt.MapFrom(src => src.Udfs))
            .ForMember(dest => dest.Permissions,
                opt => opt.Ignore())
            .ForMember(dest => dest.PermissionsList,
                opt => opt.Ignore());

        // Matches the create map field for field, but leaves the authentication members to name
        // matching. Id and UserNumber are ignored, so an update body never sets which user is
        // changed; those values, like the permissions, stay at their defaults after mapping.
        _ = CreateMap<UpdateUserDTO, UpdateUser>()
            .ForMember(dest => dest.AddressOne,
                opt => opt.MapFrom(src => src.AddressLineOne))
            .ForMember(dest => dest.AddressTwo,
                opt => opt.MapFrom(src => src.AddressLineTwo))
            .ForMember(dest => dest.City,
                opt => opt.MapFrom(src => src.City))
            .ForMember(dest => dest.State,
                opt => opt.MapFrom(src => src.State))
            .ForMember(dest => dest.Zip,
                opt => opt.MapFrom(src => src.PostalCode))
            .ForMember(dest => dest.PrimaryOrganizationId,
                opt => opt.MapFrom(src => src.PrimaryOrganizationIid))
            .ForMember(dest => dest.DepartmentId,
                opt => opt.MapFrom(src => src.DepartmentIid))
            .ForMember(dest => dest.IssueHubTab,
                opt => opt.MapFrom(src => src.IssueHubViewIid))
            .ForMember(dest => dest.Udf,
                opt => opt.MapFrom(src => src.Udfs))
            .ForMember(dest => dest.Permissions,
                opt => opt.Ignore())
            .ForMember(dest => dest.UserNumber,
                opt => opt.Ignore())
            .ForMember(dest => dest.Id,
                opt => opt.Ignore())
            .ForMember(dest => dest.PermissionsList,
                opt => opt.Ignore());

        // The source is a tuple: Item1 is the paging request, and Item2 is a user number supplied
        // by the caller. For example, mapping (dto, 42) sets MemberUserNumber to 42 and copies
        // PageNumber and PageSize from dto. Sort is built by UserHelpers.MapSort rather than by a
        // registered map. ReturnAll, IsUserAdmin and Sorts are left unset.
        _ = CreateMap<(UserOrganizationMembershipPageAndSortDTO, int), OrganizationMembershipFilter>()
            .ForMember(dest => dest.MemberUserNumber,
                opt => opt.MapFrom(f => f.Item2))
            .ForMember(dest => dest.Sort,
                opt => opt.MapFrom(f => UserHelpers.MapSort(f.Item1)))
            .ForMember(dest => dest.PageNumber,
                opt => opt.MapFrom(src => src.Item1.PageNumber))
            .ForMember(dest => dest.PageSize,
                opt => opt.MapFrom(src => src.Item1.PageSize))
            .ForMember(dest => dest.ReturnAll,
                opt => opt.Ignore())
            .ForMember(dest => dest.IsUserAdmin,
                opt => opt.Ignore())
            .ForMember(dest => dest.Sorts,
                opt => opt.Ignore());

        // Same tuple shape as the organization-membership filter above: Item2 becomes UserNumber,
        // Item1 supplies the paging values, and UserHelpers.MapSort builds Sort. This filter has
        // no IsUserAdmin member to ignore.
        _ = CreateMap<(UserGroupMembershipPageAndSortDTO, int), GroupMembershipFilter>()
            .ForMember(dest => dest.UserNumber,
                opt => opt.MapFrom(f => f.Item2))
            .ForMember(dest => dest.Sort,
                opt => opt.MapFrom(f => UserHelpers.MapSort(f.Item1)))
            .ForMember(dest => dest.PageNumber,
                opt => opt.MapFrom(src => src.Item1.PageNumber))
            .ForMember(dest => dest.PageSize,
                opt => opt.MapFrom(src => src.Item1.PageSize))
            .ForMember(dest => dest.ReturnAll,
                opt => opt.Ignore())
            .ForMember(dest => dest.Sorts,
                opt => opt.Ignore());
    }
}
