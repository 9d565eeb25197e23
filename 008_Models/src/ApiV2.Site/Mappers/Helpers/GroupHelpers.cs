using Obverel.ApiV2.Site.Models.DTO.Groups;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Group;
using Obverel.Domain.Models.Organization;

namespace Obverel.ApiV2.Site.Mappers.Helpers;

public static class GroupHelpers
{
    public static GroupSortOptions MapSortOptions(GroupSortOptionsDTO sortOptions)
    {
        return sortOptions switch
        {
            GroupSortOptionsDTO.Id => GroupSortOptions.Id,
            GroupSortOptionsDTO.Name => GroupSortOptions.Name,
            GroupSortOptionsDTO.IsActive => GroupSortOptions.IsActive,
            GroupSortOptionsDTO.IsRoundRobin => GroupSortOptions.IsRoundRobin,
            GroupSortOptionsDTO.PrimaryOrganizationIid => GroupSortOptions.PrimaryOrganizationIid,
            GroupSortOptionsDTO.Iid => GroupSortOptions.Iid,
            GroupSortOptionsDTO.IsAgentOnly => GroupSortOptions.IsAgentOnly,
            _ => GroupSortOptions.Iid
        };
    }

    public static OrganizationMembershipSortOptions MapSortOptions(
        GroupOrganizationMembershipSortOptions sortOptions
    )
    {
        return sortOptions switch
        {
            GroupOrganizationMembershipSortOptions.Iid => OrganizationMembershipSortOptions.Iid,
            GroupOrganizationMembershipSortOptions.Name => OrganizationMembershipSortOptions.Name
        };
    }

    /// <summary>
    /// Maps the sort from the filter.
    /// </summary>
    /// <param name="filter">The filter.</param>
    public static Sort<OrganizationMembershipSortOptions> MapSort(
        GroupOrganizationMembershipPageAndSortDTO filter
    )
    {
        return new Sort<OrganizationMembershipSortOptions>(
            MapSortOptions(filter.SortField),
            filter.SortDirection
        );
    }
}
