/*
 * Converts group-related sort choices from API DTO enums into domain sort enums, and builds a
 * domain Sort for paging organization memberships. The two MapSortOptions overloads are plain
 * switches. MapSort uses the membership overload for the field and casts the direction across.
 */
using Obverel.ApiV2.Site.Models.DTO.Groups;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Group;
using Obverel.Domain.Models.Organization;

namespace Obverel.ApiV2.Site.Mappers.Helpers;

public static class GroupHelpers
{
    public static GroupSortOptions MapSortOptions(GroupSortOptionsDTO sortOptions)
    {
        // Some names change on the way: Name becomes DisplayName and Iid becomes GroupNumber. Any
        // value not listed also falls back to GroupNumber.
        return sortOptions switch
        {
            GroupSortOptionsDTO.Id => GroupSortOptions.Id,
            GroupSortOptionsDTO.Name => GroupSortOptions.DisplayName,
            GroupSortOptionsDTO.IsActive => GroupSortOptions.IsActive,
            GroupSortOptionsDTO.IsRoundRobin => GroupSortOptions.IsRoundRobin,
            GroupSortOptionsDTO.PrimaryOrganizationIid => GroupSortOptions.PrimaryOrganizationId,
            GroupSortOptionsDTO.Iid => GroupSortOptions.GroupNumber,
            GroupSortOptionsDTO.IsAgentOnly => GroupSortOptions.IsAgentOnly,
            _ => GroupSortOptions.GroupNumber
        };
    }

    public static OrganizationMembershipSortOptions MapSortOptions(
        GroupOrganizationMembershipSortOptions sortOptions
    )
    {
        // There is no default arm, so any value other than Iid or Name makes the switch expression
        // throw SwitchExpressionException at runtime.
        return sortOptions switch
        {
            GroupOrganizationMembershipSortOptions.Iid => OrganizationMembershipSortOptions.Id,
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
        // The direction is cast by number, so the DTO and domain SortDirection enums must keep the
        // same underlying values.
        return new Sort<OrganizationMembershipSortOptions>(
            MapSortOptions(filter.SortField),
            (SortDirection)filter.SortDirection
        );
    }
}
