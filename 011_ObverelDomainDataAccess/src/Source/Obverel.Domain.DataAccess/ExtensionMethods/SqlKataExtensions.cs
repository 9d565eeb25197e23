/*
 * Turns filter, sort and paging models into SqlKata query clauses through extension methods that
 * take a Query (or Join) and return it with one more condition, join, select or ordering, so calls
 * can be chained. Most filter helpers follow one shape: a null filter, missing values or an
 * unmatched match type leaves the query as it was, and an isOr flag decides whether the new
 * condition is ANDed or ORed onto the conditions already there. The SubQuery variants reuse the
 * plain filters inside a fresh subquery and wrap it in EXISTS. The relative date helpers turn a
 * match type into a half-open date range. AddPaging wraps a finished query in CTEs so that one
 * statement returns a page together with the total count.
 */
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.DataAccess.Models;
using Obverel.Domain.DataAccess.Repository;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;
using SqlKata;

namespace Obverel.Domain.DataAccess.ExtensionMethods;

/// <summary>
/// Stateless, so results depend on the arguments alone, apart from the relative date ranges, which
/// read DateTime.Today.
/// </summary>
internal static class SqlKataExtensions
{
    //Returns the filtered records and count as 1 query using the following CTE's and a sub query where OffsetCte is limited by paging information in the filter. Paging is id:
    /*
     -- Common Table Expression (CTE) to apply the query and count total items
     WITH Filtered AS (
         SELECT
             IsOpen AS Open,
             TicketsRaw.TicketNo AS TicketNo,
             TicketsRaw.TicketID AS TicketId,
             TicketsRaw.Name AS Name,
             StatusRaw.StatusID AS StatusId,
             StatusRaw.Name AS StatusName,
             ResponsibleOrgRaw.RespOrgId AS ResponsibleOrganizationId,
             ResponsibleOrgRaw.RespOrg AS ResponsibleOrganizationName,
             CategoryRaw.CategoryID AS CategoryId,
             CategoryRaw.Category AS CategoryName,
             AssignedToGroupRaw.GroupID AS AssignedGroupId,
             AssignedToGroupRaw.GroupName AS AssignedGroupName
         FROM dbo.TicketsRaw
         LEFT JOIN StatusRaw ON StatusRaw.StatusID = TicketsRaw.StatusNewId
         LEFT JOIN ResponsibleOrgRaw ON ResponsibleOrgRaw.RespOrgId = TicketsRaw.RespOrgId
         LEFT JOIN CategoryRaw ON CategoryRaw.CategoryId = TicketsRaw.CategoryId
         LEFT JOIN AssignedToGroupRaw ON AssignedToGroupRaw.GroupId = TicketsRaw.AssignedTo
     ),
     -- Second CTE to calculate the total items based on the record limitation
     PagingData AS (
         SELECT COUNT(*) AS TotalItems FROM Filtered AS fi
     ),
     -- Final Common Table Expression (CTE) for sorting and paging as this seems to be the only solution for CTEs and Temp fields to work together without field output name conflicts
     OffsetCte AS (
         SELECT
             fi.*
         FROM Filtered AS fi
     ORDER BY id ASC
     OFFSET 10 ROWS
     FETCH NEXT 10 ROWS ONLY
     )

     SELECT *
     FROM OffsetCte
     RIGHT JOIN PagingData ON TotalItems = TotalItems
     */
    public static Query AddPaging<TSortOptions>(this Query query, FilterBase<TSortOptions> filter, IDictionary<TSortOptions, string>? columnMapping = null)
        where TSortOptions : Enum
    {
        // The CTE names are referenced by string in the queries below, so renaming one means
        // renaming every use; cteFromName gives the inner queries the alias fi that "fi.*" relies
        // on.
        const string cteName = "Filtered";
        const string cteFromName = $"{cteName} AS fi";
        const string pagingDataCteName = "PagingData";
        const string offSetCteName = "OffsetCte";
        // Has to match the alias written into the raw COUNT(*) select, since the join condition
        // refers to the column by this name.
        const string totalItemsAlias = "TotalItems";

        // Counts every row of the Filtered CTE before any sorting or paging, so TotalItems is the
        // full match count rather than the page size.
        Query pagingDataQuery = new Query()
            .SelectRaw("COUNT(*) AS TotalItems")
            .From(cteFromName);

        // With ReturnAll false, ForPage turns page number and size into OFFSET/FETCH; page 3 with
        // size 10, for example, skips 20 rows and fetches 10. Sorting sits inside this CTE so that
        // OFFSET counts rows in sorted order.
        Query offSetQuery = new Query()
            .Select("fi.*")
            .From(cteFromName)
            .Sort(filter.Sorts, columnMapping)
            .When(!filter.ReturnAll, t => t.ForPage(filter.PageNumber, filter.PageSize));

        // The outer query reads from OffsetCte only when paging is wanted and PageSize is
        // positive; otherwise it reads the whole Filtered CTE and sorts there, and offSetQuery is
        // never attached. The RIGHT JOIN compares PagingData's single TotalItems with itself,
        // which holds for any count, so each returned row carries the total, and an empty page
        // still yields one row with only TotalItems set and the other columns NULL.
        return new Query()
            .With(cteName, query)
            .With(pagingDataCteName, pagingDataQuery)
            .When(!filter.ReturnAll && filter.PageSize > 0,
                t => t.With(offSetCteName, offSetQuery).From(offSetCteName),
                f => f.From(cteName).Sort(filter.Sorts, columnMapping)
            )
            .RightJoin(pagingDataCteName, j => j.On(
                totalItemsAlias,
                totalItemsAlias, "="))
            .Select("*");
    }

    // same as above
    public static Query AddPaging<TSortOptions>(this Query query, FilterBase<TSortOptions> filter,
        IDictionary<TSortOptions, SortMapping> columnMapping) where TSortOptions : Enum
    {
        // Same CTE layout as the overload above, but sort mappings come as SortMapping, which
        // allows raw or inverted sort columns, and ReturnAll and PageSize are not consulted before
        // paging, so OffsetCte is always the source.
        const string cteName = "Filtered";
        const string cteFromName = $"{cteName} AS fi";
        const string pagingDataCteName = "PagingData";
        const string offSetCteName = "OffsetCte";
        const string totalItemsAlias = "TotalItems";

        Query pagingDataQuery = new Query()
            .SelectRaw("COUNT(*) AS TotalItems")
            .From(cteFromName);

        // ForPage is applied without a condition here; page 1 with size 25 gives OFFSET 0 and
        // FETCH NEXT 25.
        Query offSetQuery = new Query()
            .Select("fi.*")
            .From(cteFromName)
            .Sort(filter.Sorts, columnMapping)
            .ForPage(filter.PageNumber, filter.PageSize);

        // The RIGHT JOIN to PagingData keeps the total available even when the requested page lies
        // past the last record.
        return new Query()
            .With(cteName, query)
            .With(pagingDataCteName, pagingDataQuery)
            .With(offSetCteName, offSetQuery)
            .Select("*")
            .From(offSetCteName)
            .RightJoin(pagingDataCteName, j => j.On(
                totalItemsAlias,
                totalItemsAlias,
                "="
            ));
    }

    /// <summary>
    /// Only a non-null value adds a condition, and it is plain equality; null means no filter, not
    /// a match on NULL.
    /// </summary>
    public static Query DefaultIntFilter(this Query query, int? filter, string columnName, bool isOr = false) =>
        filter.HasValue
            ? isOr
                ? query.OrWhere(columnName, filter)
                : query.Where(columnName, filter)
            : query;

    /// <summary>
    /// Adds nothing when the filter or its Values is null or Values is empty. Range is the only
    /// type that reads a second value; every comparison type uses the first value and ignores the
    /// rest.
    /// </summary>
    public static Tq DefaultIntFilter<Tq>(this Tq query, IntFilter? filter, string columnName, bool isOr = false)
        where Tq : BaseQuery<Tq> =>
        filter?.Values is null || !filter.Values.Any() ? query :
            filter?.Type switch
            {
                // A one-element list becomes plain equality instead of a single-item IN. Range
                // takes Values[0] as the lower bound and Values[1] as the upper, both inclusive as
                // BETWEEN is; with one value the upper bound is int.MaxValue, so [5] means 5 or
                // more. Any match type not listed leaves the query unchanged.
                IntMatchType.List when filter.Values.Count == 1 && !isOr =>
                    query.Where(columnName, filter.Values.FirstOrDefault()),
                IntMatchType.List when filter.Values.Count == 1 =>
                    query.OrWhere(columnName, filter.Values.FirstOrDefault()),

                IntMatchType.List when !isOr =>
                    query.WhereIn(columnName, filter!.Values),
                IntMatchType.List =>
                    query.OrWhereIn(columnName, filter!.Values),

                IntMatchType.Range when !isOr =>
                    query.WhereBetween(columnName, filter.Values.FirstOrDefault(),
                        filter.Values.Count > 1 ? filter.Values[1] : int.MaxValue),
                IntMatchType.Range =>
                    query.OrWhereBetween(columnName, filter.Values.FirstOrDefault(),
                        filter.Values.Count > 1 ? filter.Values[1] : int.MaxValue),

                IntMatchType.Less when !isOr =>
                    query.Where(columnName, "<", filter.Values.FirstOrDefault()),
                IntMatchType.Less =>
                    query.OrWhere(columnName, "<", filter.Values.FirstOrDefault()),

                IntMatchType.Greater when !isOr =>
                    query.Where(columnName, ">", filter.Values.FirstOrDefault()),
                IntMatchType.Greater =>
                    query.OrWhere(columnName, ">", filter.Values.FirstOrDefault()),

                IntMatchType.LessOrEqual when !isOr =>
                    query.Where(columnName, "<=", filter.Values.FirstOrDefault()),
                IntMatchType.LessOrEqual =>
                    query.OrWhere(columnName, "<=", filter.Values.FirstOrDefault()),

                IntMatchType.GreaterOrEqual when !isOr =>
                    query.Where(columnName, ">=", filter.Values.FirstOrDefault()),
                IntMatchType.GreaterOrEqual =>
                    query.OrWhere(columnName, ">=", filter.Values.FirstOrDefault()),

                _ => query
            };

    /// <summary>
    /// Writes the values straight into the SQL text instead of passing them as bindings. Only List
    /// and Range are handled; Less, Greater and the other comparisons fall through and leave the
    /// query unchanged.
    /// </summary>
    [Obsolete("Dangerous Code use with care only for performance reasons. Prefer to use DefaultIntFilter")]
    public static TQ AddInlineIntFilter<TQ>(this TQ query, IntFilter? filter, string columnName)
        where TQ : BaseQuery<TQ> =>
        filter?.Values is null || !filter.Values.Any() ? query :
            filter?.Type switch
            {
                // One value gives "col = 7"; more values give an IN list with each value in single
                // quotes, so [1, 2] yields "col IN ('1','2')". Range uses the same bounds as
                // DefaultIntFilter, with int.MaxValue standing for a missing upper bound.
                IntMatchType.List when filter.Values.Count == 1 =>
                    query.WhereRaw($"{columnName} = {filter.Values[0]}"),
                IntMatchType.List =>
                    query.WhereRaw($"{columnName} IN ({string.Join(",", filter.Values.Select(v => $"'{v}'"))})"),
                IntMatchType.Range =>
                    query.WhereRaw(
                        $"{columnName} BETWEEN {filter.Values[0]} AND {(filter.Values.Count > 1 ? filter.Values[1] : int.MaxValue)}"),
                _ => query
            };

    //This is a bit of hack but it shows the general idea
    public static Tq DefaultIntFilterOrNull<Tq>(this Tq query, IntFilter? filter, string columnName,
        bool isOr = false) where Tq : BaseQuery<Tq> =>
        filter?.Type switch
        {
            // Each case puts the comparison and an OR column IS NULL test in one parenthesised
            // group, so rows without a value pass too, and the group as a whole is ANDed or ORed
            // onto the query; Greater with [10], for example, gives (col > 10 OR col IS NULL).
            // Only a null filter or an unlisted match type leaves the query unchanged.
            IntMatchType.List when !isOr =>
                query.Where(q => q.WhereIn(columnName, filter.Values)
                    .OrWhereNull(columnName)),
            IntMatchType.List =>
                query.OrWhere(q => q.WhereIn(columnName, filter.Values)
                    .OrWhereNull(columnName)),

            IntMatchType.Range when !isOr =>
                query.Where(q => q.WhereBetween(columnName, filter.Values.FirstOrDefault(),
                        filter.Values.Count > 1 ? filter.Values[1] : int.MaxValue)
                    .OrWhereNull(columnName)),
            IntMatchType.Range =>
                query.OrWhere(q => q.WhereBetween(columnName, filter.Values.FirstOrDefault(),
                        filter.Values.Count > 1 ? filter.Values[1] : int.MaxValue)
                    .OrWhereNull(columnName)),

            IntMatchType.Less when !isOr =>
                query.Where(q => q.Where(columnName, "<", filter.Values.FirstOrDefault()).OrWhereNull(columnName)),
            IntMatchType.Less =>
                query.OrWhere(q => q.Where(columnName, "<", filter.Values.FirstOrDefault()).OrWhereNull(columnName)),

            IntMatchType.Greater when !isOr =>
                query.Where(q => q.Where(columnName, ">", filter.Values.FirstOrDefault()).OrWhereNull(columnName)),
            IntMatchType.Greater =>
                query.OrWhere(q => q.Where(columnName, ">", filter.Values.FirstOrDefault()).OrWhereNull(columnName)),

            IntMatchType.LessOrEqual when !isOr =>
                query.Where(q => q.Where(columnName, "<=", filter.Values.FirstOrDefault()).OrWhereNull(columnName)),
            IntMatchType.LessOrEqual =>
                query.OrWhere(q => q.Where(columnName, "<=", filter.Values.FirstOrDefault()).OrWhereNull(columnName)),

            IntMatchType.GreaterOrEqual when !isOr =>
                query.Where(q => q.Where(columnName, ">=", filter.Values.FirstOrDefault()).OrWhereNull(columnName)),
            IntMatchType.GreaterOrEqual =>
                query.OrWhere(q => q.Where(columnName, ">=", filter.Values.FirstOrDefault()).OrWhereNull(columnName)),

            _ => query
        };


    /// <summary>
    /// This Seems like a good idea in theory but you might not want to do this as it implicityt converts to an inner join
    /// </summary>
    public static Join DefaultIntFilter(this Join join, IntFilter? filter, string columnName, bool isOr = false)
    {
        // The conditions go into the join's ON clause rather than into WHERE, with the same bounds
        // as the Query version: Range uses Values[0] and Values[1], or int.MaxValue, and the
        // comparisons use the first value. There is no special case for a single value.
        switch (filter?.Type)
        {
            case IntMatchType.List when !isOr:
                return join.WhereIn(columnName, filter.Values);
            case IntMatchType.List:
                return join.OrWhereIn(columnName, filter.Values);

            case IntMatchType.Range when !isOr:
                return join.WhereBetween(columnName, filter.Values.FirstOrDefault(),
                    filter.Values.Count > 1 ? filter.Values[1] : int.MaxValue);

            case IntMatchType.Range:
                return join.OrWhereBetween(columnName, filter.Values.FirstOrDefault(),
                    filter.Values.Count > 1 ? filter.Values[1] : int.MaxValue);

            case IntMatchType.Less when !isOr:
                return join.Where(columnName, "<", filter.Values.FirstOrDefault());
            case IntMatchType.Less:
                return join.OrWhere(columnName, "<", filter.Values.FirstOrDefault());

            case IntMatchType.Greater when !isOr:
                return join.Where(columnName, ">", filter.Values.FirstOrDefault());
            case IntMatchType.Greater:
                return join.OrWhere(columnName, ">", filter.Values.FirstOrDefault());

            case IntMatchType.LessOrEqual when !isOr:
                return join.Where(columnName, "<=", filter.Values.FirstOrDefault());
            case IntMatchType.LessOrEqual:
                return join.OrWhere(columnName, "<=", filter.Values.FirstOrDefault());

            case IntMatchType.GreaterOrEqual when !isOr:
                return join.Where(columnName, ">=", filter.Values.FirstOrDefault());
            case IntMatchType.GreaterOrEqual:
                return join.OrWhere(columnName, ">=", filter.Values.FirstOrDefault());
        }


        // Reached for a null filter or for any match type without a case above.
        return join;
    }

    /// <summary>
    /// HasFilter requires Values with at least one non-null element. When it passes, a fresh
    /// subquery is built by calling subQuery, filtered by DefaultIntFilter and wrapped in EXISTS.
    /// Any link between the subquery and the outer row has to be written inside subQuery, since
    /// nothing here correlates the two.
    /// </summary>
    public static Query SubQueryIntFilter(this Query query, IntFilter? filter, string columnName,
        Func<Query> subQuery, bool isOr = false) =>
        !filter.HasFilter() ? query : isOr
            ? query.OrWhereExists(subQuery().DefaultIntFilter(filter, columnName))
            : query.WhereExists(subQuery().DefaultIntFilter(filter, columnName));

    /// <summary>
    /// Only a null filter is skipped; the match type is not consulted, and the column is compared
    /// against the integers that GetIntegerValues returns.
    /// </summary>
    public static Query DefaultEnumFilter<T>(this Query query, EnumFilter<T>? filter, string columnName,
        bool isOr = false) where T : Enum =>
        filter is null ? query :
            isOr
                ? query.OrWhereIn(columnName, filter.GetIntegerValues())
                : query.WhereIn(columnName, filter.GetIntegerValues());

    /// <summary>
    /// Same as DefaultEnumFilter, except that the IN list comes from GetTextValues.
    /// </summary>
    public static Query DefaultEnumTextFilter<T>(this Query query, EnumFilter<T>? filter, string columnName,
        bool isOr = false) where T : Enum =>
        filter is null ? query :
            isOr
                ? query.OrWhereIn(columnName, filter.GetTextValues())
                : query.WhereIn(columnName, filter.GetTextValues());

    /// <summary>
    /// Mirrors the IntFilter version but has neither the empty-values guard nor the one-value
    /// equality case; a Range with a single value still takes int.MaxValue as its upper bound.
    /// </summary>
    public static Query DefaultFloatFilter(this Query query, FloatFilter? filter, string columnName,
        bool isOr = false) =>
        filter?.Type switch
        {
            FloatMatchType.List when !isOr =>
                query.WhereIn(columnName, filter.Values),
            FloatMatchType.List =>
                query.OrWhereIn(columnName, filter.Values),

            FloatMatchType.Range when !isOr =>
                query.WhereBetween(columnName, filter.Values.FirstOrDefault(),
                    filter.Values.Count > 1 ? filter.Values[1] : int.MaxValue),
            FloatMatchType.Range =>
                query.OrWhereBetween(columnName, filter.Values.FirstOrDefault(),
                    filter.Values.Count > 1 ? filter.Values[1] : int.MaxValue),

            FloatMatchType.Less when !isOr =>
                query.Where(columnName, "<", filter.Values.FirstOrDefault()),
            FloatMatchType.Less =>
                query.OrWhere(columnName, "<", filter.Values.FirstOrDefault()),

            FloatMatchType.Greater when !isOr =>
                query.Where(columnName, ">", filter.Values.FirstOrDefault()),
            FloatMatchType.Greater =>
                query.OrWhere(columnName, ">", filter.Values.FirstOrDefault()),

            FloatMatchType.LessOrEqual when !isOr =>
                query.Where(columnName, "<=", filter.Values.FirstOrDefault()),
            FloatMatchType.LessOrEqual =>
                query.OrWhere(columnName, "<=", filter.Values.FirstOrDefault()),

            FloatMatchType.GreaterOrEqual when !isOr =>
                query.Where(columnName, ">=", filter.Values.FirstOrDefault()),
            FloatMatchType.GreaterOrEqual =>
                query.OrWhere(columnName, ">=", filter.Values.FirstOrDefault()),

            _ => query,
        };

    /// <summary>
    /// HasFilter is checked before subQuery is called, so an empty or all-null filter never builds
    /// the subquery.
    /// </summary>
    public static Query SubQueryFloatFilter(this Query query, FloatFilter? filter, string columnName,
        Func<Query> subQuery, bool isOr = false) =>
        !filter.HasFilter() ? query : isOr
            ? query.OrWhereExists(subQuery().DefaultFloatFilter(filter, columnName))
            : query.WhereExists(subQuery().DefaultFloatFilter(filter, columnName));

    /// <summary>
    /// Passes an identity encoder, so the values reach the SQL unchanged.
    /// </summary>
    public static Query DefaultStringFilter(this Query query, StringFilter? filter, FilterColumn column,
        bool isOr = false) =>
        query.DefaultStringFilter(filter, column, a => a, isOr);

    public static Query DefaultStringFilter(this Query query, StringFilter? filter, FilterColumn column,
        Func<string?, string?> encoder, bool isOr = false)
    {
        // Only Contains, StartsWith and List add a condition. Contains and StartsWith use just the
        // first encoded value, and any other type returns the query unchanged.
        if (!filter.HasFilter())
        {
            return query;
        }

        // The column's own bindings come first because a raw column expression can hold ?
        // placeholders that appear before the value placeholders in the generated SQL; Bindings
        // [x] with values [a, b] gives [x, a, b]. Each value goes through the encoder before it is
        // bound.
        object[] queryValues = (column.Bindings ?? Enumerable.Empty<object>()).Concat(filter.Values.Select(encoder)).ToArray();

        if (filter.Type == StringMatchType.Contains)
        {
            var searchItem = filter.Values.Select(encoder).FirstOrDefault();
            // A raw column name is SQL text, so LIKE is written by hand with the pattern as the
            // last binding: bindings [x] and the value "ab" become [x, "%ab%"].
            if (column.IsRaw)
            {
                return isOr
                    ? query.OrWhereRaw(column.Name + " LIKE ?", (column.Bindings ?? Enumerable.Empty<object>()).Append($"%{searchItem}%").ToArray())
                    : query.WhereRaw(column.Name + " LIKE ?", (column.Bindings ?? Enumerable.Empty<object>()).Append($"%{searchItem}%").ToArray());
            }

            // Non-raw columns use SqlKata's WhereContains, which builds the surrounding wildcards
            // itself.
            return isOr
                ? query.OrWhereContains(column.Name, searchItem)
                : query.WhereContains(column.Name, searchItem);
        }

        if (filter.Type == StringMatchType.StartsWith)
        {
            // Works like Contains, but the pattern has only a trailing %, so "ab" becomes "ab%".
            var searchItem = filter.Values.Select(encoder).FirstOrDefault();
            if (column.IsRaw)
            {
                return isOr
                    ? query.OrWhereRaw(column.Name + " LIKE ?", (column.Bindings ?? Enumerable.Empty<object>()).Append($"{searchItem}%").ToArray())
                    : query.WhereRaw(column.Name + " LIKE ?", (column.Bindings ?? Enumerable.Empty<object>()).Append($"{searchItem}%").ToArray());
            }

            return isOr
                ? query.OrWhereStarts(column.Name, searchItem)
                : query.WhereStarts(column.Name, searchItem);
        }

        if (filter.Type == StringMatchType.List)
        {
            if (column.IsRaw)
            {
                // One ? per value, so three values give "col in (?,?,?)", and queryValues supplies
                // the column's bindings ahead of them.
                var placeholders = string.Join(",", filter.Values.Select(f => "?"));

                return isOr
                    ? query.OrWhereRaw(column.Name + " in (" + placeholders + ")", queryValues)
                    : query.WhereRaw(column.Name + " in (" + placeholders + ")", queryValues);
            }

            // queryValues, which already holds the encoded values, becomes the IN list.
            return isOr
                ? query.OrWhereIn(column.Name, queryValues)
                : query.WhereIn(column.Name, queryValues);
        }

        return query;
    }

    /// <summary>
    /// True only when Values exists and holds at least one non-null element, so both [null] and []
    /// count as no filter.
    /// </summary>
    public static bool HasFilter<T1, T2>(this BaseFieldFilter<List<T1>, T2>? filter) =>
        filter?.Values != null && filter.Values.Any(v => v is not null);

    /// <summary>
    /// Checks only that Values is set; Type is not consulted.
    /// </summary>
    public static bool HasFilter(this BooleanFilter? filter) =>
        filter?.Values != null;

    /// <summary>
    /// HasFilter runs before the factory, so no subquery is built for an empty filter;
    /// DefaultStringFilter applies the encoder inside the subquery.
    /// </summary>
    public static Query SubQueryStringFilter(this Query query, StringFilter? filter, string columnName,
        Func<Query> subQuery, Func<string?, string?> encoder, bool isOr = false) =>
        !filter.HasFilter() ? query : isOr
            ? query.OrWhereExists(subQuery().DefaultStringFilter(filter, columnName, encoder))
            : query.WhereExists(subQuery().DefaultStringFilter(filter, columnName, encoder));

    /// <summary>
    /// Same as the overload above but without an encoder, so values are bound as given.
    /// </summary>
    public static Query SubQueryStringFilter(this Query query, StringFilter? filter, string columnName,
        Func<Query> subQuery, bool isOr = false) =>
        !filter.HasFilter() ? query : isOr
            ? query.OrWhereExists(subQuery().DefaultStringFilter(filter, columnName))
            : query.WhereExists(subQuery().DefaultStringFilter(filter, columnName));

    //Assumes all columns in array exist in query
    internal static Query MultiColumnOrStringFilter(this Query query, StringFilter? filter, 
    ColumnAndEncoder[] columnsAndEncoders, bool isOr = false)
    {
        // Skips on a null filter or on null or empty Values. Only Contains and List are handled.
        if (filter is null || filter.Values.IsNullOrEmpty())
        {
            return query;
        }

        if (filter.Type == StringMatchType.Contains)
        {
            // Each column adds an OR inside one group, with its own encoder applied to the first
            // value, so columns A and B with "x" give (A contains encA(x) OR B contains encB(x));
            // isOr then decides whether the group is ORed or ANDed onto the query.
            return isOr
                ? query.OrWhere(q =>
                {
                    foreach (var columnAndEncoder in columnsAndEncoders)
                    {
                        q.OrWhereContains(columnAndEncoder.ColumnToFilterOn, columnAndEncoder.Encoder(filter.Values
                            .FirstOrDefault()));
                    }
                    return q;
                })
                : query.Where(q =>
                {
                    // In the AND form the per-column tests are still ORed with one another, so a
                    // row matches when any listed column contains the value.
                    foreach (var columnAndEncoder in columnsAndEncoders)
                    {
                        q.OrWhereContains(columnAndEncoder.ColumnToFilterOn, columnAndEncoder.Encoder(filter.Values
                            .FirstOrDefault()));
                    }
                    return q;
                });
        }

        if (filter.Type == StringMatchType.List)
        {
            return isOr
                ? query.OrWhere(q =>
                {
                    foreach (var columnAndEncoder in columnsAndEncoders)
                    {
                        // Every value goes through each column's own encoder, so the same filter
                        // can produce a different IN list for each column.
                        q.OrWhereIn(columnAndEncoder.ColumnToFilterOn, filter.Values!.Select(columnAndEncoder.Encoder));
                    }
                    return q;
                })
                : query.Where(q =>
                {
                    foreach (var columnAndEncoder in columnsAndEncoders)
                    {
                        q.OrWhereIn(columnAndEncoder.ColumnToFilterOn, filter.Values!.Select(columnAndEncoder.Encoder));
                    }
                    return q;
                });
                
        }

        // Reached for StartsWith and any other match type not handled above.
        return query;
    }

    /// <summary>
    /// Null or empty text means no filter; any other text becomes a contains match on the column.
    /// </summary>
    public static Query DefaultStringFilter(this Query query, string? filter, string columnName,
        bool isOr = false) =>
        filter.IsNullOrEmpty()
            ? query
            : isOr
                ? query.OrWhereContains(columnName, filter)
                : query.WhereContains(columnName, filter);

    /// <summary>
    /// columnName is emitted as raw SQL with the bool passed as its binding, so the expression has
    /// to carry the ? that receives it; null skips the filter.
    /// </summary>
    public static Query DefaultBooleanFilterRaw(this Query query, bool? filter, string columnName,
        bool isOr = false) =>
        filter.HasValue
            ? isOr
                ? query.OrWhereRaw(columnName, filter)
                : query.WhereRaw(columnName, filter)
            : query;

    /// <summary>
    /// Equality against the bool; null adds nothing rather than testing for NULL.
    /// </summary>
    public static Query DefaultBooleanFilter(this Query query, bool? filter, string columnName,
        bool isOr = false) =>
        filter.HasValue
            ? isOr
                ? query.OrWhere(columnName, filter)
                : query.Where(columnName, filter)
            : query;

    /// <summary>
    /// Tests presence only: Exists means IS NOT NULL and DoesNotExist means IS NULL. The column's
    /// value is never compared, and a null filter or any other type adds nothing.
    /// </summary>
    public static Query NullBooleanFilter(this Query query, BooleanFilter? filter, string columnName,
        bool isOr = false) =>
        filter?.Type switch
        {
            BooleanMatchType.Exists when isOr =>
                query.OrWhereNotNull(columnName),
            BooleanMatchType.Exists =>
                query.WhereNotNull(columnName),
            BooleanMatchType.DoesNotExist when isOr =>
                query.OrWhereNull(columnName),
            BooleanMatchType.DoesNotExist =>
                query.WhereNull(columnName),
            _ => query
        };

    /// <summary>
    /// Exists tests for equality with trueValue, and DoesNotExist wraps the same test in NOT. Under
    /// SQL comparison rules a NULL column satisfies neither, so those rows drop out in both cases.
    /// </summary>
    public static Query DefaultBooleanFilterOnStringColumn(this Query query, BooleanFilter? filter,
        string columnName, string trueValue, bool isOr = false) =>
        filter?.Type switch
        {
            BooleanMatchType.Exists when isOr =>
                query.OrWhere(columnName, trueValue),
            BooleanMatchType.Exists =>
                query.Where(columnName, trueValue),
            BooleanMatchType.DoesNotExist when isOr =>
                query.OrWhereNot(columnName, trueValue),
            BooleanMatchType.DoesNotExist =>
                query.WhereNot(columnName, trueValue),
            _ => query
        };

    /// <summary>
    /// The guard checks only that Values is set, while NullBooleanFilter picks the condition inside
    /// EXISTS from Type, so an unhandled Type with Values set yields an EXISTS over the unfiltered
    /// subquery.
    /// </summary>
    public static Query SubQueryBooleanFilter(this Query query, BooleanFilter? filter,
        string columnName, Func<Query> subQuery, bool isOr = false) =>
        !filter.HasFilter() ? query : isOr
            ? query.OrWhereExists(subQuery().NullBooleanFilter(filter, columnName))
            : query.WhereExists(subQuery().NullBooleanFilter(filter, columnName));

    /// <summary>
    /// Exists compares the column with true and DoesNotExist compares it with false; rows where the
    /// column is NULL match neither.
    /// </summary>
    public static Query DefaultBooleanFilter(this Query query, BooleanFilter? filter, string columnName,
        bool isOr = false) =>
        filter is null
            ? query
            : filter.Type switch
            {
                BooleanMatchType.Exists when !isOr =>
                    query.Where(columnName, true),
                BooleanMatchType.Exists =>
                    query.OrWhere(columnName, true),
                BooleanMatchType.DoesNotExist when !isOr =>
                    query.Where(columnName, false),
                BooleanMatchType.DoesNotExist =>
                    query.OrWhere(columnName, false),
                _ => query,
            };

    /// <summary>
    /// The reverse of DefaultBooleanFilter: Exists matches false and DoesNotExist matches true, and
    /// NULL still matches neither.
    /// </summary>
    public static Query DefaultInverseBooleanFilter(this Query query, BooleanFilter? filter, string columnName,
        bool isOr = false) =>
        filter is null
            ? query
            : filter.Type switch
            {
                BooleanMatchType.Exists when !isOr =>
                    query.Where(columnName, false),
                BooleanMatchType.Exists =>
                    query.OrWhere(columnName, false),

                BooleanMatchType.DoesNotExist when !isOr =>
                    query.Where(columnName, true),
                BooleanMatchType.DoesNotExist =>
                    query.OrWhere(columnName, true),
                _ => query,
            };

    /// <summary>
    /// Only use this if you know what you are doing and know there is not a warning 
    /// for a performance reason in this other function in this extension public
    /// </summary>
    public static Query DefaultBooleanFilterRaw(this Query query, BooleanFilter? filter, string columnName,
        bool isOr = false) =>
        filter is null
            ? query
            : filter.Type switch
            {
                BooleanMatchType.Exists when !isOr =>
                    query.WhereRaw(columnName, true),
                BooleanMatchType.Exists =>
                    query.OrWhereRaw(columnName, true),

                BooleanMatchType.DoesNotExist when !isOr =>
                    query.WhereRaw(columnName, false),
                BooleanMatchType.DoesNotExist =>
                    query.OrWhereRaw(columnName, false),
                _ => query,
            };

    /// <summary>
    /// Builds one group of two alternatives, (raw boolean expression with a true or false binding)
    /// OR (stringColumnName = stringFilterValue), and ANDs or ORs that group onto the query. Exists
    /// binds true and DoesNotExist binds false, so a row passes when the expression holds for that
    /// binding or the string column equals the given value.
    /// </summary>
    public static Query BooleanFilterRawOrColumnMatchesString(this Query query, BooleanFilter? filter,
        string boolColumnExpression, string stringColumnName, string stringFilterValue, bool isOr = false) =>
        filter is null
            ? query
            : isOr
                ? query.OrWhere(q =>
                {
                    // Each alternative sits in its own nested group, so the raw expression is
                    // parenthesised on its own and cannot mix with the string comparison through
                    // operator precedence.
                    q.OrWhere(qq =>
                    {
                        if (filter.Type is BooleanMatchType.Exists)
                        {
                            qq.WhereRaw(boolColumnExpression, true);
                        }

                        if (filter.Type is BooleanMatchType.DoesNotExist)
                        {
                            qq.WhereRaw(boolColumnExpression, false);
                        }

                        return qq;
                    }).OrWhere(qq =>
                    {
                        qq.Where(stringColumnName, stringFilterValue);
                        return qq;
                    });

                    return q;
                })
                : query.Where(q =>
                {
                    q.OrWhere(qq =>
                    {
                        if (filter.Type is BooleanMatchType.Exists)
                        {
                            qq.WhereRaw(boolColumnExpression, true);
                        }

                        if (filter.Type is BooleanMatchType.DoesNotExist)
                        {
                            qq.WhereRaw(boolColumnExpression, false);
                        }

                        return qq;
                    }).OrWhere(qq =>
                    {
                        qq.Where(stringColumnName, stringFilterValue);
                        return qq;
                    });

                    return q;
                });

    /// <summary>
    /// WhereDate compares only the date part of the column, so any time of day on that date
    /// matches.
    /// </summary>
    public static Query DefaultDateFilter(this Query query, DateTime? filter, string columnName,
        bool isOr = false) =>
        !filter.HasValue ? query : isOr
            ? query.OrWhereDate(columnName, filter)
            : query.WhereDate(columnName, filter);

    public static Query DefaultDateFilter(this Query query, DateFilter? filter, string columnName,
        bool isOr = false)
    {
        // A null filter adds nothing. The switch does not check Values, because Exists,
        // DoesNotExist and the relative types need none.
        if (filter is null)
        {
            return query;
        }

        switch (filter.Type)
        {
            // Each date matches a window from one second before it up to, but not including, one
            // second after it, so a value at 10:00:00 matches rows from 09:59:59 to just under
            // 10:00:01. The windows are ORed inside one group.
            case DateMatchType.List when !isOr:

                return query.Where(q =>
                {
                    foreach (var givenDate in filter.Values)
                    {
                        q.OrWhere(qq => qq.Where(columnName, ">=", givenDate.AddSeconds(-1))
                            .Where(columnName, "<", givenDate.AddSeconds(1)));
                    }

                    return q;
                });
            // The same windows, with the whole group ORed onto the query.
            case DateMatchType.List:

                return query.OrWhere(q =>
                {
                    foreach (var givenDate in filter.Values)
                    {
                        q.OrWhere(qq => qq.Where(columnName, ">=", givenDate.AddSeconds(-1))
                            .Where(columnName, "<", givenDate.AddSeconds(1)));
                    }

                    return q;
                });
            // Exists and DoesNotExist test only for NULL and ignore Values.
            case DateMatchType.DoesNotExist when !isOr:
                return query.WhereNull(columnName);
            case DateMatchType.DoesNotExist:
                return query.OrWhereNull(columnName);
            case DateMatchType.Exists when !isOr:
                return query.WhereNotNull(columnName);
            case DateMatchType.Exists:
                return query.OrWhereNotNull(columnName);

            // Range passes isOr on to the helper, so this case needs no separate OR form.
            case DateMatchType.Range:
                return AddCustomDateRangeFilterToQuery(query, columnName, filter.Values, isOr);

            // All relative types share one helper, which takes the local date at the moment the
            // query is built, not when it runs.
            case DateMatchType.Today:
            case DateMatchType.Yesterday:
            case DateMatchType.Tomorrow:
            case DateMatchType.ThisWeek:
            case DateMatchType.LastWeek:
            case DateMatchType.NextWeek:
            case DateMatchType.ThisMonth:
            case DateMatchType.LastMonth:
            case DateMatchType.NextMonth:
            case DateMatchType.ThisYear:
            case DateMatchType.LastYear:
            case DateMatchType.NextYear:
                return AddPredefinedDateRangeFilterToQuery(query, columnName, filter.Type, isOr);

            default:
                return query;
        }
    }

    /// <summary>
    /// Skips on a null filter, and on List or Range with no non-null values, since only those two
    /// types read Values; Exists, DoesNotExist and the relative types go ahead without any values.
    /// Because "is List or Range" binds tighter than &amp;&amp;, the HasFilter test matters only
    /// for those two types.
    /// </summary>
    public static Query SubQueryDateFilter(this Query query, DateFilter? filter, string columnName,
        Func<Query> subQuery, bool isOr = false) =>
        filter is null || (!filter.HasFilter() && filter.Type is DateMatchType.List or DateMatchType.Range) ? query : isOr
            ? query.OrWhereExists(subQuery().DefaultDateFilter(filter, columnName))
            : query.WhereExists(subQuery().DefaultDateFilter(filter, columnName));

    /// <summary>
    /// List becomes IN and Exists becomes IS NOT NULL; any other match type, or a null filter, adds
    /// nothing.
    /// </summary>
    public static Query DefaultGuidFilter(this Query query, GuidFilter? filter, string columnName,
        bool isOr = false) =>
        filter?.Type switch
        {
            GuidMatchType.List when !isOr =>
                query.WhereIn(columnName, filter.Values),
            GuidMatchType.List =>
                query.OrWhereIn(columnName, filter.Values),

            GuidMatchType.Exists when !isOr =>
                query.WhereNotNull(columnName),
            GuidMatchType.Exists =>
                query.OrWhereNotNull(columnName),

            _ => query
        };

    public static Query DefaultEnumFilter<TEnum>(this Query query, EnumFilter<TEnum>? filter, string columnName,
        Func<TEnum, string>? mapper, bool isOr = false) where TEnum : Enum
    {
        // Skips on a null filter or empty Values, and only List adds a condition.
        if (filter is null || !filter.Values!.Any())
        {
            return query;
        }

        // Without a mapper each value becomes its ToString text, the member name for a defined
        // value, so the column is compared against text, not numbers.
        mapper ??= e => e.ToString();

        if (filter.Type != EnumMatchType.List)
        {
            return query;
        }

        return isOr
            ? query.OrWhereIn(columnName, filter.Values.Select(mapper))
            : query.WhereIn(columnName, filter.Values.Select(mapper));
    }

    #region Sort

    /// <summary>
    /// Aggregate applies the sorts in collection order, so the first entry is the primary ORDER BY
    /// key and later ones break ties. A null collection leaves the query as it is, and an empty one
    /// returns the seed unchanged.
    /// </summary>
    public static Query Sort<TSortOptions>(this Query query, ICollection<Sort<TSortOptions>>? sorts,
        IDictionary<TSortOptions, string>? columnMapping = null)
        where TSortOptions : Enum =>
        sorts?.Aggregate(query, (q, sort) => q.IncludeSort(sort, columnMapping)) ?? query;

    /// <summary>
    /// The same fold, using SortMapping entries, which can name raw or inverted sort columns.
    /// </summary>
    public static Query Sort<TSortOptions>(this Query query, ICollection<Sort<TSortOptions>>? sorts,
        IDictionary<TSortOptions, SortMapping> columnMapping)
        where TSortOptions : Enum =>
        sorts?.Aggregate(query, (q, sort) => q.IncludeSort(sort, columnMapping)) ?? query;

    public static Query IncludeSort<TSortOptions>(this Query query, Sort<TSortOptions>? sort,
        IDictionary<TSortOptions, string>? columnMapping = null) where TSortOptions : Enum
    {
        // A sort without a Field adds no ORDER BY.
        if (sort is null || sort.Field is null)
        {
            return query;
        }

        // An unmapped field falls back to the enum member's name, which is then used as the column
        // name.
        var sortField = columnMapping?.TryGetValue(sort.Field, out var value) == true
            ? value
            : sort.Field.ToString();

        // Only Descending sorts in descending order; any other direction value sorts ascending.
        return sort.Direction switch
        {
            SortDirection.Descending => query.OrderByDesc(sortField),
            _ => query.OrderBy(sortField)
        };
    }

    public static Query IncludeSort<TSortOptions>(this Query query, Sort<TSortOptions>? sort,
        IDictionary<TSortOptions, SortMapping> columnMapping)
        where TSortOptions : Enum
    {
        if (sort is null || sort.Field is null)
        {
            return query;
        }

        // Starts from the enum name, which is replaced only when columnMapping has an entry;
        // TryGetValue is called on columnMapping directly, so a null mapping throws here.
        var sortField = sort.Field.ToString();

        // rawSort and invert stay false when no mapping exists, so an unmapped field sorts by its
        // enum name in the requested direction. The final XOR flips the direction when Invert is
        // set: Ascending with Invert gives DESC, and Descending with Invert gives ASC.
        var rawSort = false;
        var invert  = false;
        if (columnMapping.TryGetValue(sort.Field, out var value))
        {
            sortField = value.SortValue;
            rawSort   = value.IsRaw;
            invert    = value.Invert;
        }

        // A raw mapping is emitted as SQL text with its own bindings. Invert is not applied on
        // this path: Ascending maps to ASC and any other direction to DESC.
        if (rawSort)
        {
            var order = sort.Direction == SortDirection.Ascending
                ? "ASC"
                : "DESC";
            
            // value is non-null here, because rawSort is set only from a mapping that was found.
            return query.OrderByRaw($"{sortField} {order}", value?.Bindings);
        }

        // yep XOR
        return sort.Direction == SortDirection.Ascending ^ invert
            ? query.OrderBy(sortField)
            : query.OrderByDesc(sortField);
    }

    #endregion Sort

    //Non-Null dates as this does not allow nullable values to be passed in.
    private static Query AddCustomDateRangeFilterToQuery(Query query, string columnName, List<DateTime> dates,
        bool isOr = false)
    {
        // Needs at least two dates; with fewer nothing is added, and any dates after the second
        // are ignored.
        if (dates.Count >= 2)
        {
            //Filters date range based on calendar days
            var startDate = dates[0].Date;
            // The end moves to midnight after the second date and is compared with <, so the whole
            // last day is included: a start on day 3 at 15:00 and an end on day 5 at 08:00 give >=
            // day 3 00:00 and < day 6 00:00.
            var endDate = dates[1].Date.AddDays(1);

            return isOr
                ? query.OrWhere(q => q.Where(columnName, ">=", startDate).Where(columnName, "<", endDate))
                : query.Where(q => q.Where(columnName, ">=", startDate).Where(columnName, "<", endDate));
        }

        return query;
    }

    private static Query AddPredefinedDateRangeFilterToQuery(Query query, string columnName, DateMatchType type,
        bool isOr = false)
    {
        // DateTime.Today is midnight of the local date on the machine that builds the query, and
        // every range below is a whole number of days starting from such a midnight.
        var today = DateTime.Today;
        DateTime startDate, endDate;

        switch (type)
        {
            case DateMatchType.Today:
                endDate = startDate = today;
                break;
            case DateMatchType.Yesterday:
                endDate = startDate = today.AddDays(-1);
                break;
            case DateMatchType.Tomorrow:
                endDate = startDate = today.AddDays(1);
                break;
            case DateMatchType.ThisWeek:
                // DayOfWeek counts Sunday as 0, so weeks run from Sunday to Saturday: on a
                // Wednesday (3) the start is three days back and the end six days after that.
                startDate = today.AddDays(-(int)today.DayOfWeek);
                endDate = startDate.AddDays(6);
                break;
            case DateMatchType.LastWeek:
                // From that same Wednesday this steps back ten days, which gives the previous
                // Sunday-to-Saturday week.
                startDate = today.AddDays(-(int)today.DayOfWeek - 7);
                endDate = startDate.AddDays(6);
                break;
            case DateMatchType.NextWeek:
                startDate = today.AddDays(-(int)today.DayOfWeek + 7);
                endDate = startDate.AddDays(6);
                break;
            case DateMatchType.ThisMonth:
                // Subtracting Day - 1 gives the first of the month, so the 17th steps back 16
                // days; the end is the day before the first of the next month.
                startDate = today.AddDays(1 - today.Day);
                endDate = startDate.AddMonths(1).AddDays(-1);
                break;
            case DateMatchType.LastMonth:
                // endDate holds the first of this month only long enough to step back one month,
                // then it is replaced by that month's last day.
                endDate = today.AddDays(1 - today.Day);
                startDate = endDate.AddMonths(-1);
                endDate = startDate.AddMonths(1).AddDays(-1);
                break;
            case DateMatchType.NextMonth:
                endDate = today.AddDays(1 - today.Day);
                startDate = endDate.AddMonths(1);
                endDate = startDate.AddMonths(1).AddDays(-1);
                break;
            case DateMatchType.ThisYear:
                // Year ranges run from 1 January to 31 December of the chosen year.
                startDate = new DateTime(today.Year, 1, 1);
                endDate = startDate.AddYears(1).AddDays(-1);
                break;
            case DateMatchType.LastYear:
                startDate = new DateTime(today.Year - 1, 1, 1);
                endDate = startDate.AddYears(1).AddDays(-1);
                break;
            case DateMatchType.NextYear:
                startDate = new DateTime(today.Year + 1, 1, 1);
                endDate = startDate.AddYears(1).AddDays(-1);
                break;
            default:
                // Falls back to today's range for any other type, which DefaultDateFilter never
                // passes here.
                endDate = startDate = today;
                break;
        }

        // endDate is inclusive, so adding one day and comparing with < covers the whole final day;
        // Today gives >= today 00:00 and < tomorrow 00:00.
        return isOr
            ? query.OrWhere(q => q.Where(columnName, ">=", startDate).Where(columnName, "<", endDate.AddDays(1)))
            : query.Where(q => q.Where(columnName, ">=", startDate).Where(columnName, "<", endDate.AddDays(1)));
    }

    /// <summary>
    /// Applies the Iid part and then the Name part with the same isOr, so with isOr false both must
    /// match, while with isOr true each part is ORed onto the query separately.
    /// </summary>
    public static Query AddReferencedEntityIntFilter(this Query query, ReferencedEntityIntIdFilter? filter,
        string iidColumnName, string nameColumnName, Func<string?, string?> nameEncoder, bool isOr = false) =>
        filter is null ? query : query.DefaultIntFilter(filter.Iid, iidColumnName, isOr)
            .DefaultStringFilter(filter.Name, nameColumnName, nameEncoder, isOr);

    /// <summary>
    /// The same pairing, with a GUID filter on the Iid column.
    /// </summary>
    public static Query AddReferencedEntityGuidFilter(this Query query, ReferencedEntityGuidIdFilter? filter,
        string iidColumnName, string nameColumnName, Func<string?, string?> nameEncoder, bool isOr = false) =>
        filter is null ? query : query.DefaultGuidFilter(filter.Iid, iidColumnName, isOr)
            .DefaultStringFilter(filter.Name, nameColumnName, nameEncoder, isOr);

    /// <summary>
    /// Adds an Id part ahead of the Iid and Name parts, combined in the same way.
    /// </summary>
    public static Query AddReferencedEntityStringFilter(this Query query, ReferencedEntityStringIdFilter? filter,
        string idColumnName, string iidColumnName, string nameColumnName, Func<string?, string?> nameEncoder, bool isOr = false) =>
        filter is null ? query : query.DefaultStringFilter(filter.Id, idColumnName, isOr)
            .DefaultIntFilter(filter.Iid, iidColumnName, isOr)
            .DefaultStringFilter(filter.Name, nameColumnName, nameEncoder, isOr);

    /// <summary>
    /// The LEFT JOIN keeps rows whose modifier has no Users row, and the selected number is then
    /// NULL. The alias MBU is fixed, so calling this twice on one query repeats the alias.
    /// </summary>
    public static Query WithModifiedByUserNumber(this Query query, string modifiedByColumn, string userNumberAlias) =>
        query
            .LeftJoin("Users AS MBU", "MBU.UserID", modifiedByColumn)
            .Select("MBU.UserNbr as " + userNumberAlias);

    /// <summary>
    /// Filters on MBU.UserNbr, so WithModifiedByUserNumber has to be applied to the same query
    /// first for the alias to exist.
    /// </summary>
    public static Query WithModifiedByFilter(this Query query, IntFilter? filter, bool isOr = false) =>
        query.DefaultIntFilter(filter, "MBU.UserNbr", isOr);

    /// <summary>
    /// Same as the modified-by join, under the fixed alias CBU that WithCreatedByFilter filters on.
    /// </summary>
    public static Query WithCreatedByUserNumber(this Query query, string createdByColumn, string userNumberAlias) =>
        query
            .LeftJoin("Users AS CBU", "CBU.UserID", createdByColumn)
            .Select("CBU.UserNbr AS " + userNumberAlias);

    /// <summary>
    /// Adds a CTE named Sla with the agreements of the given client type whose service window
    /// contains the database's current time (GetDate), along with their level from ServiceLevels,
    /// then left joins it by ClientID. Rows without an active agreement keep NULL level columns,
    /// and a client with more than one active agreement yields one row per agreement.
    /// </summary>
    public static Query WithSla(this Query query, string slaType, string joinColumn) =>
        query
            .With("Sla", new Query("ServiceLevelAgreements AS sla").Select("sla.SLID", "sl.ServiceLevel", "sla.ClientId")
                .LeftJoin("ServiceLevels AS sl", "sl.SLID", "sla.SLID").Where("sla.ClientType", slaType)
                .WhereRaw("GetDate() BETWEEN [sla].[ServiceStartDate] AND [sla].[ServiceEndDate]"))
            .LeftJoin("sla", "sla.ClientID", joinColumn)
            .Select("Sla.SLID AS ServiceLevelId", "Sla.ServiceLevel AS ServiceLevel");


    /// <summary>
    /// Needs WithCreatedByUserNumber on the same query so that the CBU alias exists.
    /// </summary>
    public static Query WithCreatedByFilter(this Query query, IntFilter? filter, bool isOr = false) =>
        query.DefaultIntFilter(filter, "CBU.UserNbr", isOr);

    /// <summary>
    /// Adding a BaseJoin component directly lets the join source be raw SQL with bound parameters,
    /// such as a function call whose ? placeholders are filled from parameters. The join is inner,
    /// so rows with no match from the function drop out.
    /// </summary>
    public static Query JoinTableValuedFunction(this Query query, string functionCall, string onFirst,
        string onSecond, params object?[] parameters) =>

        query.AddComponent("join", new BaseJoin
        {
            Join = new Join().AsInner().FromRaw(functionCall, parameters).On(onFirst, onSecond)
        });

    /// <summary>
    /// Lets a compiled SqlResult be split in one statement, as in var (sql, bindings) = result.
    /// </summary>
    public static void Deconstruct(this SqlResult sqlResult, out string sql,
        out IDictionary<string, object?> namedBindings)
    {
        sql = sqlResult.Sql;
        namedBindings = sqlResult.NamedBindings;
    }

    /// <summary>
    /// Hands the query and the callback that applies one simple filter to AdvFilterBuilder, then
    /// adds the advanced filter through the builder it returns.
    /// </summary>
    public static Query AddAdvancedFilter<T>(this Query query, T filter,
        Func<Query, T, Query> simpleFilterBuilder)
        where T : AdvancedFilter<T> =>
        AdvFilterBuilder<T>
            .Build(query, simpleFilterBuilder)
            .AddAdvancedFilter(filter);

    /// <summary>
    /// Same as the overload above, with a builder callback that takes an extra Query argument.
    /// </summary>
    public static Query AddAdvancedFilter<T>(this Query query, T filter,
        Func<Query, T, Query, Query> simpleFilterBuilder)
        where T : AdvancedFilter<T> =>
        AdvFilterBuilder<T>
            .Build(query, simpleFilterBuilder)
            .AddAdvancedFilter(filter);
    
    /// <summary>
    /// Selects three aliases from one table, so outputName Owner gives OwnerName, OwnerIid and
    /// OwnerId; this overload fills both Iid and Id from idField.
    /// </summary>
    public static Query ReferencedEntitySelect(this Query query, string tableAlias, string nameField, string idField, string outputName)
        => query.Select($"{tableAlias}.{nameField} as {outputName}Name")
            .Select($"{tableAlias}.{idField} as {outputName}Iid")
            .Select($"{tableAlias}.{idField} as {outputName}Id");
    
    /// <summary>
    /// The same aliases, with Iid and Id read from separate columns.
    /// </summary>
    public static Query ReferencedEntitySelect(this Query query, string tableAlias, string nameField, string idField, string iidField, string outputName)
        => query.Select($"{tableAlias}.{nameField} as {outputName}Name")
            .Select($"{tableAlias}.{iidField} as {outputName}Iid")
            .Select($"{tableAlias}.{idField} as {outputName}Id");
    
    public static Query SelectMin(this Query query, string columnName, string? partitionBy = null, string? columnAlias = null)
    {
        // Without a partition the result is OVER (), a window over the whole result, so every row
        // gets the same value; SelectMin("Price", "GroupId", "MinPrice") produces MIN(Price) OVER
        // (PARTITION BY GroupId) AS MinPrice.
        var partitionByClause = partitionBy == null ? string.Empty : "PARTITION BY " + partitionBy;
        var columnAliasClause = columnAlias == null ? string.Empty : "AS " + columnAlias;
        
        return query.SelectRaw($"MIN({columnName}) OVER ({partitionByClause}) {columnAliasClause}");
    }
    public static Query SelectMax(this Query query, string columnName, string? partitionBy = null, string? columnAlias = null)
    {
        // Built the same way as SelectMin, using MAX.
        var partitionByClause = partitionBy == null ? string.Empty : "PARTITION BY " + partitionBy;
        var columnAliasClause = columnAlias == null ? string.Empty : "AS " + columnAlias;
        
        return query.SelectRaw($"MAX({columnName}) OVER ({partitionByClause}) {columnAliasClause}");
    }
    public static Query SelectCount(this Query query, string columnName, string? partitionBy = null, string? columnAlias = null)
    {
        // COUNT over a column counts its non-NULL values in each partition, and the count is
        // repeated on every row.
        var partitionByClause = partitionBy == null ? string.Empty : "PARTITION BY " + partitionBy;
        var columnAliasClause = columnAlias == null ? string.Empty : "AS " + columnAlias;
        
        return query.SelectRaw($"COUNT({columnName}) OVER ({partitionByClause}) {columnAliasClause}");
    }
    
    /// <summary>
    /// LEFT JOIN on tableAlias.joinField = mainTableAlias.fieldName, so main rows without a match
    /// stay, with NULL in the joined columns.
    /// </summary>
    public static Query ReferencedEntityJoin(this Query query, string table, string tableAlias, string joinField, string mainTableAlias, string fieldName)
        => query.LeftJoin($"{table} as {tableAlias}", $"{tableAlias}.{joinField}", $"{mainTableAlias}.{fieldName}");
    
    /// <summary>
    /// Joins Users by UserId and selects display name, user number and id under outputName with the
    /// Name, Iid and Id suffixes.
    /// </summary>
    public static Query JoinUser(this Query query, string userTableAlias, string mainTableAlias, string fieldName, string outputName)
        => query.ReferencedEntityJoin("Users", userTableAlias, "UserId", mainTableAlias, fieldName)
            .Select($"{userTableAlias}.DisplayName as {outputName}Name")
            .Select($"{userTableAlias}.UserNbr as {outputName}Iid")
            .Select($"{userTableAlias}.UserId as {outputName}Id");

    /// <summary>
    /// The same selection, except that the join matches the main table's field against UserNbr
    /// instead of UserId.
    /// </summary>
    public static Query JoinUserByUserNumber(this Query query, string userTableAlias, string mainTableAlias,
        string fieldName, string outputName)
        => query.ReferencedEntityJoin("Users", userTableAlias, "UserNbr", mainTableAlias, fieldName)
            .Select($"{userTableAlias}.DisplayName as {outputName}Name")
            .Select($"{userTableAlias}.UserNbr as {outputName}Iid")
            .Select($"{userTableAlias}.UserId as {outputName}Id");
}
