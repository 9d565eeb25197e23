/*
 * Carries filter conditions for an issue's user-defined fields, grouped by field kind. Each entry
 * pairs a field Id with a criteria object whose type fits that kind. Text, large text and
 * hyperlink share string criteria, list and number share int criteria, and decimal uses float
 * criteria. Every collection starts as an empty list, so a kind left out of the request gives no
 * conditions instead of null.
 */
using Obverel.ApiV2.Site.Models.DTO.FieldFilters;
using Obverel.ApiV2.Site.Models.DTO.Issues.Udfs;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Issues;

public class IssueUdfFilterDTO
{
    /// <summary>
    /// The schema still marks each property nullable, so code reading these collections should
    /// allow for an explicit null as well as an empty list.
    /// </summary>
    [SwaggerSchema("Specify conditions when filtering by text UDFs.", Nullable = true)]
    public IEnumerable<UserDefinedFilterDTO<StringCriteriaDTO>> Text { get; set; } = new List<UserDefinedFilterDTO<StringCriteriaDTO>>();
    [SwaggerSchema("Specify conditions when filtering by large text UDFs.", Nullable = true)]
    public IEnumerable<UserDefinedFilterDTO<StringCriteriaDTO>> LargeText { get; set; } = new List<UserDefinedFilterDTO<StringCriteriaDTO>>();
    [SwaggerSchema("Specify conditions when filtering by list UDFs.", Nullable = true)]
    public IEnumerable<UserDefinedFilterDTO<IntCriteriaDTO>> List { get; set; } = new List<UserDefinedFilterDTO<IntCriteriaDTO>>();
    [SwaggerSchema("Specify conditions when filtering by date UDFs.", Nullable = true)]
    public IEnumerable<UserDefinedFilterDTO<DateTimeCriteriaDTO>> Date { get; set; } = new List<UserDefinedFilterDTO<DateTimeCriteriaDTO>>();
    [SwaggerSchema("Specify conditions when filtering by decimal UDFs.", Nullable = true)]
    public IEnumerable<UserDefinedFilterDTO<FloatCriteriaDTO>> Decimal { get; set; } = new List<UserDefinedFilterDTO<FloatCriteriaDTO>>();
    [SwaggerSchema("Specify conditions when filtering by number UDFs.", Nullable = true)]
    public IEnumerable<UserDefinedFilterDTO<IntCriteriaDTO>> Number { get; set; } = new List<UserDefinedFilterDTO<IntCriteriaDTO>>();
    [SwaggerSchema("Specify conditions when filtering by yes no UDFs.", Nullable = true)]
    public IEnumerable<UserDefinedFilterDTO<BooleanCriteriaDTO>> YesNo { get; set; } = new List<UserDefinedFilterDTO<BooleanCriteriaDTO>>();
    [SwaggerSchema("Specify conditions when filtering by hyperlink UDFs.", Nullable = true)]
    public IEnumerable<UserDefinedFilterDTO<StringCriteriaDTO>> Hyperlink { get; set; } = new List<UserDefinedFilterDTO<StringCriteriaDTO>>();
    [SwaggerSchema("Specify conditions when filtering by associated issue UDFs.", Nullable = true)]
    public IEnumerable<UserDefinedFilterDTO<AssociatedIssueCriteriaDTO>> AssociatedIssue { get; set; } = new List<UserDefinedFilterDTO<AssociatedIssueCriteriaDTO>>();
    [SwaggerSchema("Specify conditions when filtering by multi select UDFs.", Nullable = true)]
    public IEnumerable<UserDefinedFilterDTO<MultiSelectCriteriaDTO>> MultiSelect { get; set; } = new List<UserDefinedFilterDTO<MultiSelectCriteriaDTO>>();
}

/// <summary>
/// Generic pair used by every property above: TFilter is the criteria type for that field kind.
/// </summary>
public class UserDefinedFilterDTO<TFilter>
{
    /// <summary>
    /// Selects which user-defined field the Filter applies to.
    /// </summary>
    public int Id { get; set; }
    /// <summary>
    /// Has no initializer, so it is null when the request leaves it out.
    /// </summary>
    public TFilter Filter { get; set; }
}
