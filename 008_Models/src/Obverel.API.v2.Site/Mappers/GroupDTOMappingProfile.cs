/*
 * An AutoMapper profile that converts between the API's group DTOs and the domain's group models,
 * filters and permissions, in both directions. Domain groups become GroupDTO responses.
 * Page-and-sort and filter DTOs become GroupFilter objects, and create and update DTOs become
 * AddGroup and UpdateGroup commands. Permission lists and sort enums go through helper converters.
 * The GroupFilter maps take their paging and sorting from the FilterBase map through IncludeBase,
 * so that map must be registered in the same configuration.
 */
using AutoMapper;
using Obverel.ApiV2.Site.Mappers.Helpers;
using Obverel.ApiV2.Site.Models.DTO;
using Obverel.ApiV2.Site.Models.DTO.FieldFilters;
using Obverel.ApiV2.Site.Models.DTO.Groups;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Group;
using Obverel.Domain.Models.Organization;
using Obverel.Domain.Models.Permissions;
using System.Collections.Generic;

namespace Obverel.ApiV2.Site.Mappers;

public class GroupDTOMappingProfile : Profile
{
    public GroupDTOMappingProfile()
    {
        // Domain "Number" and "Id" members are exposed under the API's "Iid" names. A DepartmentId
        // of 0 means no department and becomes null, so 0 gives null and 7 gives 7.
        CreateMap<Domain.Models.Group.Group, GroupDTO>()
            .ForMember(dest => dest.IsRoundRobin, opt => opt.MapFrom(src => src.IsRoundRobin))
            .ForMember(destination => destination.Iid, opt => opt.MapFrom(source => source.GroupNumber))
            .ForMember(destination => destination.PrimaryOrganizationIid, opt => opt.MapFrom(source => source.PrimaryOrganizationId))
            .ForMember(dest => dest.DepartmentIid, opt => opt.MapFrom(src => src.DepartmentId != 0 ? src.DepartmentId : (int?)null))
            .ForMember(d => d.Sms, opt => opt.MapFrom(s => s.Sms))
            .ForMember(d => d.PhoneNumber, opt => opt.MapFrom(s => s.Phone))
            .ForMember(dest => dest.Permissions, opt => opt.MapFrom(src => src.Permissions))
            .ForMember(dest => dest.CreatedByUserIid, opt => opt.MapFrom(src => src.CreatedByUserNumber))
            .ForMember(dest => dest.ModifiedDate, opt => opt.MapFrom(src => src.ModifiedDate))
            .ForMember(dest => dest.ModifiedByUserIid, opt => opt.MapFrom(src => src.ModifiedByUserNumber))
            .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.DisplayName))
            ;
        
        // The FilterBase map below maps its Sort member from the whole DTO, and that mapping goes
        // through this map.
        CreateMap<GroupPageAndSortDTO, Sort<GroupSortOptions>>()
            .ForMember(dest => dest.Field, opt => opt.MapFrom(src => src.SortField))
            .ForMember(dest => dest.Direction, opt => opt.MapFrom(src => src.SortDirection))
            ;
        // This DTO only carries paging and sorting, so each group-specific criterion is ignored.
        // This keeps those members from being reported as unmapped when the configuration is
        // validated, and paging and sorting come from the included base map.
        CreateMap<GroupPageAndSortDTO, GroupFilter>()
            .IncludeBase<GroupPageAndSortDTO, FilterBase<GroupSortOptions>>()
            .ForMember(src=>src.GroupNumber, opt => opt.Ignore())
            .ForMember(src=>src.IsAgentOnly, opt => opt.Ignore())
            .ForMember(src=>src.IsRoundRobin, opt => opt.Ignore())
            .ForMember(src=>src.ModifiedByUserNumber, opt => opt.Ignore())
            .ForMember(src=>src.ModifiedDate, opt => opt.Ignore())
            .ForMember(src=>src.CreatedByUserNumber, opt => opt.Ignore())
            .ForMember(src=>src.CreatedDate, opt => opt.Ignore())
            .ForMember(src=>src.Id, opt => opt.Ignore())
            .ForMember(src=>src.DisplayName, opt => opt.Ignore())
            .ForMember(src=>src.PrimaryOrganizationId, opt => opt.Ignore())
            .ForMember(src=>src.IsActive, opt => opt.Ignore())
            ;
        // Sort is built from the source object itself through the Sort<GroupSortOptions> map.
        // Sorts and ReturnAll are not set from the DTO and keep whatever value the new filter
        // starts with.
        CreateMap<GroupPageAndSortDTO, FilterBase<GroupSortOptions>>()
            .ForMember(dest => dest.Sorts, opt => opt.Ignore())
            .ForMember(dest => dest.Sort, opt => opt.MapFrom(src => src))
            .ForMember(dest => dest.PageNumber, opt => opt.MapFrom(src => src.PageNumber))
            .ForMember(dest => dest.PageSize, opt => opt.MapFrom(src => src.PageSize))
            .ForMember(dest => dest.ReturnAll, opt => opt.Ignore())
            ;
        // Paging and sort come from the included base map. The explicit members turn the API's Iid
        // and Name names into the domain's Number, Id and DisplayName names, and any other
        // same-named criteria are matched by convention.
        CreateMap<GroupFilterDTO, GroupFilter>()
            .IncludeBase<GroupPageAndSortDTO, FilterBase<GroupSortOptions>>()
            .ForMember(dest=>dest.ModifiedByUserNumber, opt => opt.MapFrom(src => src.ModifiedByUserIid))
            .ForMember(dest=>dest.CreatedByUserNumber, opt => opt.MapFrom(src => src.CreatedByUserIid))
            .ForMember(dest=>dest.GroupNumber, opt => opt.MapFrom(src => src.Iid))
            .ForMember(dest=>dest.DisplayName, opt => opt.MapFrom(src => src.Name))
            .ForMember(dest=>dest.PrimaryOrganizationId, opt => opt.MapFrom(src => src.PrimaryOrganizationIid))
            ;
        // Sort options are translated by GroupHelpers.MapSortOptions instead of AutoMapper's
        // default enum matching.
        CreateMap<GroupSortOptionsDTO, GroupSortOptions>().ConvertUsing(value => GroupHelpers.MapSortOptions(value));
        
        // A list of permission DTOs collapses into one Permission value, and the reverse map
        // expands it again. The Permissions members of the group maps depend on this pair.
        CreateMap<IEnumerable<PermissionsDTO>, Permission>()
            .ConvertUsing(value => PermissionMappingHelpers.MapPermissionsFromDTOToDomain(value));

        CreateMap<Permission, IEnumerable<PermissionsDTO>>()
            .ConvertUsing(value => PermissionMappingHelpers.MapPermissionsFromDomainToDTO(value));

        // Mapping updates and creates
        CreateMap<BaseGroupDTO, UpdateGroup>()
            .ForMember(dest => dest.IsRoundRobin, opt => opt.MapFrom(src => src.IsRoundRobin))
            .ForMember(dest => dest.Sms, opt => opt.MapFrom(src => src.Sms))
            .ForMember(dest => dest.Phone, opt => opt.MapFrom(src => src.PhoneNumber))
            .ForMember(dest=>dest.DisplayName, opt => opt.MapFrom(src=>src.Name))
            .ForMember(dest=>dest.DepartmentId, opt => opt.MapFrom(src => src.DepartmentIid))
            .ForMember(g => g.PrimaryOrganizationId, o => o.MapFrom(g => g.PrimaryOrganizationIid))
            .ForMember(dest=>dest.Permissions, opt => opt.MapFrom(src=>src.Permissions))
            .ForMember(dest=>dest.GroupNumber, opt => opt.Ignore())
            .ForMember(dest=>dest.Id, opt => opt.Ignore())
            ;
        // This map lists the same members as the update map. DepartmentIid is copied as given,
        // unlike the response map, which turns 0 into null.
        CreateMap<CreateGroupDTO, AddGroup>()
            .ForMember(dest => dest.IsRoundRobin, opt => opt.MapFrom(src => src.IsRoundRobin))
            .ForMember(dest => dest.Sms, opt => opt.MapFrom(src => src.Sms))
            .ForMember(dest => dest.Phone, opt => opt.MapFrom(src => src.PhoneNumber))
            .ForMember(dest=>dest.DisplayName, opt => opt.MapFrom(src=>src.Name))
            .ForMember(dest=>dest.DepartmentId, opt => opt.MapFrom(src => src.DepartmentIid))
            .ForMember(g => g.PrimaryOrganizationId, o => o.MapFrom(g => g.PrimaryOrganizationIid))
            .ForMember(dest=>dest.Permissions, opt => opt.MapFrom(src=>src.Permissions))
            ;

        // A GroupHelpers.MapSortOptions overload handles membership sort options.
        CreateMap<GroupOrganizationMembershipSortOptions, OrganizationMembershipSortOptions>()
            .ConvertUsing(value => GroupHelpers.MapSortOptions(value));

        // The source is a tuple, with the page-and-sort DTO in Item1 and a member user number in
        // Item2. Item2 becomes an equality filter with that single value, so (dto, 42) matches
        // memberships whose MemberUserNumber equals 42. Sort is built by GroupHelpers.MapSort, and
        // IsUserAdmin, Sorts and ReturnAll are left unmapped.
        CreateMap<(GroupOrganizationMembershipPageAndSortDTO, int), OrganizationMembershipFilter>()
            .ForMember(dest => dest.MemberUserNumber, opt => opt.MapFrom(p => new IntFilter
            {
                Type = IntMatchType.Equals,
                Values = new List<int> { p.Item2 }
            }))
            .ForMember(dest => dest.Sort, opt => opt.MapFrom(f => GroupHelpers.MapSort(f.Item1)))
            .ForMember(dest => dest.PageNumber, opt => opt.MapFrom(src => src.Item1.PageNumber))
            .ForMember(dest => dest.PageSize, opt => opt.MapFrom(src => src.Item1.PageSize))
            .ForMember(dest => dest.Sorts, opt => opt.Ignore())
            .ForMember(dest => dest.ReturnAll, opt => opt.Ignore())
            .ForMember(dest => dest.IsUserAdmin, opt => opt.Ignore());

    }
}
