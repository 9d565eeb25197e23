/*
 * Unit tests for the filter models. They cover default paging on TemplateFilter, how its single
 * Sort setter relates to the Sorts list, the And/Or switch on the advanced issue filter, and the
 * implicit conversions from plain values to field filters.
 */
using Obverel.Domain.Models.Billing;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Template;
using Xunit;

namespace Obverel.Domain.Models.Tests;

public class FilterTests
{
    [Fact]
    public void Default_paging_fills_only_an_unset_page_size()
    {
        var unset = new TemplateFilter();
        var set = new TemplateFilter { PageSize = 10 };

        // Both filters get the same default of 25, but only the one without a page size takes it.
        // Its PageNumber also becomes 1, while the filter with PageSize 10 keeps 10.
        unset.SetDefaultPagingIfNeeded(25);
        set.SetDefaultPagingIfNeeded(25);

        Assert.Equal(1, unset.PageNumber);
        Assert.Equal(25, unset.PageSize);
        Assert.Equal(10, set.PageSize);
    }

    [Fact]
    public void A_single_sort_replaces_the_sorts_and_defaults_to_ascending()
    {
        var filter = new TemplateFilter();
        filter.Sorts = new List<Sort<TemplateSortFields>> { new(TemplateSortFields.Iid, SortDirection.Descending) };

        // Assigning Sort discards the existing descending Iid sort and leaves a single ascending
        // entry. Reading Sort returns that same instance.
        filter.Sort = TemplateSortFields.DisplayName;

        var sort = Assert.Single(filter.Sorts);
        Assert.Equal(TemplateSortFields.DisplayName, sort.Field);
        Assert.Equal(SortDirection.Ascending, sort.Direction);
        Assert.Same(sort, filter.Sort);
    }

    [Fact]
    public void Advanced_filters_combine_with_and_unless_or_is_asked()
    {
        var root = new IssueLineItemRootFilter();

        Assert.False(root.Filter.IsOr);
        root.Filter.QueryOperator = LogicalOperator.Or;
        Assert.True(root.Filter.IsOr);
    }

    [Fact]
    public void Plain_values_convert_to_field_filters()
    {
        BooleanFilter isTrue = true;
        BooleanFilter isFalse = false;
        IntFilter one = 7;
        // A null int? converts to a null filter, not to a filter with an empty value list.
        IntFilter none = (int?)null;

        Assert.Equal(BooleanMatchType.IsTrue, isTrue.Type);
        Assert.Equal(BooleanMatchType.IsFalse, isFalse.Type);
        Assert.Equal(IntMatchType.MatchAny, one.Type);
        Assert.Equal(new[] { 7 }, one.Values);
        Assert.Null(none);
    }
}
