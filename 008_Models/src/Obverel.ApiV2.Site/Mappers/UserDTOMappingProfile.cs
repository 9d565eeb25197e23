/*
 * AutoMapper profile that registers conversions between user-related domain models and API DTOs in
 * both directions. Inbound maps turn organization membership request DTOs into
 * OrganizationMembership entities, and a user paging DTO into a Sort and a UserFilter. Outbound
 * maps flatten users, memberships, and user-defined field values and definitions into response
 * DTOs. The constructor only registers maps; AutoMapper runs them later, when a mapper built from
 * this profile is asked to convert an object.
 */
using System.Collections.Generic;
using System.Linq;
using Obverel.ApiV2.Site.Models.DTO;
using Obverel.ApiV2.Site.Models.DTO.Memberships;
using Obverel.ApiV2.Site.Models.DTO.Organizations;
using Obverel.ApiV2.Site.Models.DTO.UserDefinedFields;
using Obverel.ApiV2.Site.Models.DTO.UserDefinedFields.Definitions;
using Obverel.ApiV2.Site.Models.DTO.UserDefinedFields.Values;
using Obverel.ApiV2.Site.Models.DTO.Users;
using Obverel.ApiV2.Site.Models.DTO.Users.Enums;
using Obverel.ApiV2.Site.Models.DTO.Users.Udfs;
using Obverel.Domain.Models.Business;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Organization;
using Obverel.Domain.Models.User;
using Obverel.Domain.Models.UserDefinedFields;
using AutoMapper;

namespace Obverel.ApiV2.Site.Mappers
{
    public class UserDTOMappingProfile : Profile
    {
        public UserDTOMappingProfile()
        {

            CreateMap<GroupMembership, GroupMembershipDTO>()
                .ForMember(f => f.GroupNumber, o => o.MapFrom(s => s.GroupNumber));

            // Destination properties without an accessible setter are skipped rather than reported
            // as unmapped. AgentRequestor and the self-update flag are never copied from the
            // request, so they keep whatever the destination object already holds.
            CreateMap<BaseOrganizationMembershipDTO, OrganizationMembership>()
                .IgnoreAllPropertiesWithAnInaccessibleSetter()
                .ForMember(dest => dest.OrganizationIid, opt => opt.MapFrom(src => src.OrganizationIid))
                .ForMember(dest => dest.AgentRequestor, opt => opt.Ignore())
                .ForMember(dest => dest.IsSubmitterAllowedToUpdateHisOwnAgent, opt => opt.Ignore())
                ;
            // The response exposes the entity's Id under the name MembershipIid; the other members
            // match by name.
            CreateMap<OrganizationMembership, OrganizationMembershipDTO>()
                .ForMember(m => m.MembershipIid, o => o.MapFrom(s => s.Id));

            // Synchronize is forced to false whatever the create request carries.
            CreateMap<CreateOrganizationMembershipDTO, OrganizationMembership>()
                .ForMember(dest => dest.Synchronize, opt => opt.MapFrom(src => false))
                ;
            // Update requests also always produce Synchronize = false.
            CreateMap<UpdateOrganizationMembershipDTO, OrganizationMembership>()
                .ForMember(dest => dest.Synchronize, opt => opt.MapFrom(src => false))
                ;


            // Splits one mixed collection of field values into three typed lists by runtime type,
            // and drops values of any other subclass. For example, [date, text, text] gives one
            // DateValues entry, two TextValues entries and an empty ListValues.
            CreateMap<IEnumerable<UserDefinedFieldValue>, ReadonlyUserUdfValuesDTO>()
                .ForMember(dest => dest.DateValues, opt => opt.MapFrom(s => s.OfType<DateUserDefinedFieldValue>()))
                .ForMember(dest => dest.TextValues, opt => opt.MapFrom(s => s.OfType<TextUserDefinedFieldValue>()))
                .ForMember(dest => dest.ListValues, opt => opt.MapFrom(s => s.OfType<ListUserDefinedFieldValue>()))
                ;

            // OrganizationID is read through PrimaryOrganization. For a member chain in an
            // expression-based MapFrom, AutoMapper returns the default value if a link in the
            // chain is null. A null AuthenticationSource becomes an empty string.
            CreateMap<User, UserDTO>()
                .ForMember(dest => dest.UserNumber, opt => opt.MapFrom(src => src.UserNumber))
                .ForMember(dest => dest.OrganizationID, opt => opt.MapFrom(src => src.PrimaryOrganization.Iid))
                .ForMember(dest => dest.DepartmentID, opt => opt.MapFrom(src => src.DepartmentId))
                .ForMember(dest => dest.AddressOne, opt => opt.MapFrom(src => src.AddressOne))
                .ForMember(dest => dest.AddressTwo, opt => opt.MapFrom(src => src.AddressTwo))
                .ForMember(dest => dest.City, opt => opt.MapFrom(src => src.City))
                .ForMember(dest => dest.State, opt => opt.MapFrom(src => src.State))
                .ForMember(dest => dest.Zip, opt => opt.MapFrom(src => src.Zip))
                .ForMember(dest => dest.IssueHubTab, opt => opt.MapFrom(src => src.IssueHubTab))
                .ForMember(dest => dest.ModifiedByUserNumber, opt => opt.MapFrom(src => src.ModifiedByUserNumber))
                .ForMember(dest => dest.CreatedByUserNumber, opt => opt.MapFrom(src => src.CreatedByUserNumber))
                .ForMember(dest => dest.AuthenticationSource, opt => opt.MapFrom(src => src.AuthenticationSource ?? ""))
                .ForMember(dest => dest.UDF, opt => opt.MapFrom(src => src.Udf))
                .ForMember(dest => dest.IsSystemUser, opt => opt.MapFrom(src => src.IsSystemUser))
                ;

            // Date and text definitions are chosen by their Type value, while list definitions are
            // chosen by runtime class. A definition can therefore land in a list through either
            // rule.
            CreateMap<IEnumerable<UdfDefinition>, UserUdfDefinitionsDTO>()
                .ForMember(dest => dest.DateUdfs, opt => opt.MapFrom(src => src.Where(s => s.Type == Domain.Models.UserDefinedFields.UdfDataType.Date)))
                .ForMember(dest => dest.ListUdfs, opt => opt.MapFrom(src => src.OfType<ListUdfDefinition>()))
                .ForMember(dest => dest.TextUdfs, opt => opt.MapFrom(src => src.Where(s => s.Type == Domain.Models.UserDefinedFields.UdfDataType.Text)))
                ;

            // The DTO's enum-typed sort field and direction are converted into the domain enums by
            // AutoMapper's enum mapping.
            CreateMap<UserPageAndSortDTO, Sort<UserSortOptions>>()
                .ForMember(s => s.Field, o => o.MapFrom<UserSortOptionsDTO>(src => src.SortField))
                .ForMember(s => s.Direction, o => o.MapFrom<SortDirectionDTO>(src => src.SortDirection))
                ;
            // The filter criteria are ignored, so this map fills only members not listed here,
            // matched by name. Ignored filters keep the destination's existing or default values.
            CreateMap<UserPageAndSortDTO, UserFilter>()
                .ForMember(s => s.FirstName, o => o.Ignore())
                .ForMember(s => s.LastName, o => o.Ignore())
                .ForMember(s => s.OrganizationIid, o => o.Ignore())
                .ForMember(s => s.PhoneNumber, o => o.Ignore())
                .ForMember(s => s.Email, o => o.Ignore())
                .ForMember(s => s.RoleIid, o => o.Ignore())
                .ForMember(s => s.Title, o => o.Ignore())
                .ForMember(s => s.UserId, o => o.Ignore())
                .ForMember(s => s.IsActive, o => o.Ignore())
                .ForMember(s => s.IsPortalRestricted, o => o.Ignore())
                .ForMember(s => s.Iid, o => o.Ignore())
                ;
        }
    }
}
