/*
 * Optional criteria for searching API tokens by id, user number, user name, name, expiration or
 * created date, sorted by ApiTokenSortOptions.
 */
namespace Obverel.Domain.Models.Api;

using Filters;
using Filters.FieldFilters;

public class ApiTokenFilter : FilterBase<ApiTokenSortOptions>
{
    public GuidFilter? Id { get; set; }
    public IntFilter? UserNumber { get; set; }
    public StringFilter? UserName { get; set; }
    public StringFilter? Name { get; set; }
    public DateFilter? ExpirationDate { get; set; }
    public DateFilter? CreatedDate { get; set; }
}
