/*
 * AutoMapper profile that turns user API DTOs into domain commands and filters. It maps an update
 * DTO onto UpdateUser, and maps tuples of a paging/sort DTO and a user id onto organization and
 * group membership filters. Sorting is delegated to UserHelpers.MapSort.
 */
using AutoMapper;
using Obverel.ApiV2.Site.Mappers.Helpers;
using Obverel.ApiV2.Site.Models.DTO.FieldFilters.StringFilters;
using Obverel.ApiV2.Site.Models.DTO.Users;
using Obverel.ApiV2.Site.Models.DTO.Users.Udfs;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Organization;
using Obverel.Domain.Models.Permissions;
using Obverel.Domain.Models.User;
using Obverel.Domain.Models.User.Filters;
using Obverel.Domain.Models.UserDefinedFields;

namespace Obverel.ApiV2.Site.Mappers
{
    public partial class UserDTOMappingProfile : Profile
    {
        public UserDTOMappingProfile()
        {
            // Udfs is mapped to UserDefinedFields. CriticalPermissions, DatabaseVersion, Email and
            // Permissions are ignored: the DTO never sets them, and AutoMapper's configuration
            // check will not report them as unmapped.
            CreateMap<UpdateUserDTO, UpdateUser>()
                .ForMember(
                    dest => dest.IssueHubViewIid,
                    opt => opt.MapFrom(src => src.IssueHubViewIid)
                )
                .ForMember(
                    dest => dest.UserDefinedFields,
                    opt => opt.MapFrom(src => src.Udfs)
                )
                .ForMember(dest => dest.CriticalPermissions, opt => opt.Ignore())
                .ForMember(dest => dest.DatabaseVersion, opt => opt.Ignore())
                .ForMember(dest => dest.Email, opt => opt.Ignore())
                .ForMember(dest => dest.Permissions, opt => opt.Ignore());
            // The source is a tuple, where Item1 supplies paging and sort and Item2 is the user
            // id. For example, mapping (dto, 42) gives UserIid 42. StatusFilter, Sorts and
            // WriteProtected are left unmapped.
            CreateMap<(UserOrganizationMembershipPageAndSortDTO, int), OrganizationMembershipFilter>()
                .ForMember(dest => dest.UserIid, opt => opt.MapFrom(f => f.Item2))
                .ForMember(dest => dest.Sort, opt => opt.MapFrom(f => UserHelpers.MapSort(f.Item1)))
                .ForMember(dest => dest.PageNumber, opt => opt.MapFrom(src => src.Item1.PageNumber))
                .ForMember(dest => dest.PageSize, opt => opt.MapFrom(src => src.Item1.PageSize))
                .ForMember(dest => dest.StatusFilter, opt => opt.Ignore())
                .ForMember(dest => dest.Sorts, opt => opt.Ignore())
                .ForMember(dest => dest.WriteProtected, opt => opt.Ignore());
            // Same tuple shape as the organization mapping, here producing a group membership
            // filter. Sorts and WriteProtected are left unmapped.
            CreateMap<(UserGroupMembershipPageAndSortDTO, int), GroupMembershipFilter>()
                .ForMember(dest => dest.UserIid, opt => opt.MapFrom(f => f.Item2))
                .ForMember(
                    dest => dest.Sort,
                    opt => opt.MapFrom(f => UserHelpers.MapSort(f.Item1))
                )
                .ForMember(dest => dest.PageNumber, opt => opt.MapFrom(src => src.Item1.PageNumber))
                .ForMember(dest => dest.PageSize, opt => opt.MapFrom(src => src.Item1.PageSize))
                .ForMember(dest => dest.Sorts, opt => opt.Ignore())
                .ForMember(dest => dest.WriteProtected, opt => opt.Ignore());
        }
    }
}
