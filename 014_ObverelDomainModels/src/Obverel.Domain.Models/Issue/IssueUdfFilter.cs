/*
 * Groups issue filters on user-defined fields by field kind. Each property is a sequence of
 * UserDefinedFilter entries, and each entry pairs a field Id with a filter class suited to that
 * kind's values.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Filters.FieldFilters.ReferencedSetFilters;

namespace Obverel.Domain.Models.Issue;

public class IssueUdfFilter : AdvancedFilter<IssueUdfFilter>
{
    public IEnumerable<UserDefinedFilter<StringFilter>>? Text { get; set; }
    public IEnumerable<UserDefinedFilter<StringFilter>>? LargeText { get; set; }
    /// <summary>
    /// List fields hold a single referenced int id (see ListUdf), so they share IntFilter with
    /// Number.
    /// </summary>
    public IEnumerable<UserDefinedFilter<IntFilter>>? List { get; set; }
    public IEnumerable<UserDefinedFilter<DateFilter>>? Date { get; set; }
    public IEnumerable<UserDefinedFilter<FloatFilter>>? Decimal { get; set; }
    public IEnumerable<UserDefinedFilter<IntFilter>>? Number { get; set; }
    public IEnumerable<UserDefinedFilter<BooleanFilter>>? YesNo { get; set; }
    public IEnumerable<UserDefinedFilter<StringFilter>>? Hyperlink { get; set; }
    /// <summary>
    /// Associated-issue and multi-select fields hold several referenced ids, hence the collection
    /// filter.
    /// </summary>
    public IEnumerable<UserDefinedFilter<ReferencedEntityIntIdCollectionFilter>>? AssociatedIssue { get; set; }
    public IEnumerable<UserDefinedFilter<ReferencedEntityIntIdCollectionFilter>>? MultiSelect { get; set; }
}
