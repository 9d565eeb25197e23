using System;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.User;

/// <summary>
/// The filters that every search for user accounts offers.
/// </summary>
public abstract class BaseUserFilter<TSortFields> : FilterBase<TSortFields> where TSortFields : Enum
{
    public IntFilter PrimaryOrganizationId { get; set; }
    public BooleanFilter IsAgent { get; set; }
    public BooleanFilter IsSysAdmin { get; set; }
}
