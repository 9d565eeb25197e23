/*
 * Converts parts of the user API DTOs into business-layer types: writable UDF values into typed
 * field values, UDF filter criteria into typed UDF filters through a caller-supplied mapper, and
 * sort choices into domain sort enums and Sort objects. The two list builders return an empty
 * list, not null, when the source is null.
 */
using AutoMapper;
using Obverel.ApiV2.Site.Models.DTO.Users;
using Obverel.ApiV2.Site.Models.DTO.Users.Enums;
using Obverel.ApiV2.Site.Models.DTO.Users.Udfs;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Organization;
using Obverel.Domain.Models.User;
using Obverel.Domain.Models.User.Filters;
using Obverel.Domain.Models.UserDefinedFields;

namespace Obverel.ApiV2.Site.Mappers.Helpers;

/// <summary>
/// Mapping helpers of <see cref="UserDTOMappingProfile"/>: user defined fields, user filters and sorts.
/// </summary>
public static class UserHelpers
{
    /// <summary>
    /// Flattens the three kinds of writable values into one list, dates first, then list values,
    /// then text. Each DTO's Iid becomes the value's Id. On a non-null src the three collections
    /// must themselves be non-null, because Select is called on them directly.
    /// </summary>
    public static IEnumerable<UserDefinedFieldValue> MapUdfs(WritableUserUdfValuesDTO src)
    {
        var udfValues = new List<UserDefinedFieldValue>();
        if (src == null)
        {
            return udfValues;
        }
        // DateOnly has no time part, so each date becomes a DateTime at midnight through
        // TimeOnly.MinValue.
        udfValues.AddRange(src.DateFields.Select(udf => new DateUserDefinedFieldValue { Id = udf.Iid, Value = udf.Value.ToDateTime(TimeOnly.MinValue) }));
        udfValues.AddRange(src.ListFields.Select(udf => new ListUserDefinedFieldValue { Id = udf.Iid, Value = udf.Value }));
        udfValues.AddRange(src.TextFields.Select(udf => new TextUserDefinedFieldValue { Id = udf.Iid, Value = udf.Value }));
        return udfValues;
    }

    /// <summary>
    /// Each criteria object goes through the mapper, so the mapper needs maps to DateFilter,
    /// StringFilter and IntFilter. List fields are filtered on integer values.
    /// </summary>
    public static IEnumerable<IUserUdfFilter> MapUdfFilters(UserUdfFilterDTO src, IMapperBase mapper)
    {
        var result = new List<IUserUdfFilter>();
        if (src == null)
        {
            return result;
        }
        result.AddRange(src.DateFields.Select(f => new UdfFilter<List<DateTime>, DateMatchType> { Id = f.Iid, Filter = mapper.Map<DateFilter>(f.Criteria) }));
        result.AddRange(src.TextFields.Select(f => new UdfFilter<List<string>, StringMatchType> { Id = f.Iid, Filter = mapper.Map<StringFilter>(f.Criteria) }));
        result.AddRange(src.ListFields.Select(f => new UdfFilter<List<int>, IntMatchType> { Id = f.Iid, Filter = mapper.Map<IntFilter>(f.Criteria) }));
        return result;
    }

    /// <summary>
    /// Four DTO names differ from the domain names and are mapped by hand. Every other value is
    /// parsed by its name, so it needs a UserSortOptions member with the same name, or Enum.Parse
    /// throws.
    /// </summary>
    public static UserSortOptions MapSortOptions(UserSortOptionsDTO value) => value switch
    {
        UserSortOptionsDTO.Iid => UserSortOptions.UserNumber,
        UserSortOptionsDTO.PrimaryOrganizationIid => UserSortOptions.PrimaryOrganizationID,
        UserSortOptionsDTO.DepartmentIid => UserSortOptions.DepartmentID,
        UserSortOptionsDTO.IssueHubViewIid => UserSortOptions.IssueHubTab,
        _ => Enum.Parse<UserSortOptions>(value.ToString())
    };

    /// <summary>
    /// Only Name is kept and any other sort field falls back to Id. The direction is cast by its
    /// number, so both direction enums must share their values.
    /// </summary>
    public static Sort<OrganizationMembershipSortOptions> MapSort(UserOrganizationMembershipPageAndSortDTO filter) =>
        new(filter.SortField == UserOrganizationMembershipSortOptions.Name ? OrganizationMembershipSortOptions.Name : OrganizationMembershipSortOptions.Id,
            (SortDirection)filter.SortDirection);

    /// <summary>
    /// The requested sort field is not read: the sort is always by group number, in the requested
    /// direction.
    /// </summary>
    public static Sort<GroupMembershipSortOptions> MapSort(UserGroupMembershipPageAndSortDTO filter) =>
        new(GroupMembershipSortOptions.GroupNumber, (SortDirection)filter.SortDirection);
}
