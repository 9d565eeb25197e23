/*
 * Builds SqlKata queries for an issue search: it turns a filter model into WHERE clauses, orders
 * the results, and adds the lookup joins and selected columns that give each issue its display
 * names. Filter is the entry point for filtering. It first folds every user-defined field (UDF)
 * filter into the query through FilterUdf, then chains one clause helper per fixed field, and each
 * helper leaves the query unchanged when its value is absent. Filter clauses read columns through
 * the alias "aoi", the Add methods join against the issue alias "i", and Sort qualifies columns
 * with a prefix the caller supplies. The join alias dictionary given to Filter is shared mutable
 * state: it must follow one query through every Filter call and not be reused for another query,
 * or joins are repeated or left out.
 */
namespace Obverel.Domain.DataAccess.Repository.IssueSearch;

using System.Collections.Generic;
using System.Linq;
using Obverel.Domain.Models.Issue;
using SqlKata;

/// <summary>
/// Members are extension methods on SqlKata's Query. The private AddFilterIfNeeded overloads are
/// chosen by the compile-time type of the value passed, so a property's type in the filter model
/// decides whether its field gets a date range, numeric range, text match or user-token match.
/// </summary>
internal static class QueryExtensionMethods
{
    /// <summary>
    /// Maps filter model property names to column names on "aoi" where the two differ; a name with
    /// no entry is used unchanged as the column name. For example, Priority filters aoi.Priority
    /// while IssueNumber filters aoi.IssueNbr. Several values (SubmittedByName, AssignedToName,
    /// NextActionName, EnteredByName) match the aliases the Add methods give their selected display
    /// names.
    /// </summary>
    private static readonly Dictionary<string, string> _filterFieldNameToActualFieldNameLookup = new()
    {
        { nameof(IssueHubIssueFilter.IssueNumber), "IssueNbr" },
        { nameof(IssueHubIssueFilter.Subject), "IssueDescription" },
        { nameof(IssueHubIssueFilter.SubmittedBy), "SubmittedByName" },
        { nameof(IssueHubIssueFilter.AssignedTo), "AssignedToName" },
        { nameof(IssueHubIssueFilter.NextActionBy), "NextActionName" },
        { nameof(IssueHubIssueFilter.EnteredBy), "EnteredByName" },
        { nameof(IssueHubIssueFilter.LaborHours), "Hours" },
        { nameof(IssueHubIssueFilter.ReopenedBy), "ReopenedByName" },
        { nameof(IssueHubIssueFilter.Subtype1), "IssueSubType" },
        { nameof(IssueHubIssueFilter.Subtype2), "IssueSubType2" },
        { nameof(IssueHubIssueFilter.Subtype3), "IssueSubType3" },
        { nameof(IssueHubIssueFilter.Subtype4), "IssueSubType4" },
        { nameof(IssueHubIssueFilter.SpecialFunction1), "SpecFunc1" },
        { nameof(IssueHubIssueFilter.SpecialFunction2), "SpecFunc2" },
        { nameof(IssueHubIssueFilter.SpecialFunction3), "SpecFunc3" },
        { nameof(IssueHubIssueFilter.SpecialFunction4), "SpecFunc4" },
        { nameof(IssueHubIssueFilter.SpecialFunction5), "SpecFunc5" },
        { nameof(IssueHubIssueFilter.NextActionDate), "NextActionByDate" },
    };
    
    // Map of filter field name to the user id column used for user filter special values
    // Values may differ from filter keys for user fields (e.g., "SubmittedBy" filter key maps to "SubmittedByIid" column)
    // Note: This lookup is used for user fields that support "{filter.user.id-or-group}" filter values
    private static readonly Dictionary<string, string> _issueFilterFieldNameToFilterableUserIdFieldNameLookup = new()
    {
        { "SubmittedBy", "SubmittedByIid" },
        { "AssignedTo", "AssignedToIid" },
        { "NextActionBy", "NextActionedToIid" },
        { "EnteredBy", "EnteredByIid" },
    };

    // Map of UDFKeyId to the value column for filtering
    private static readonly Dictionary<int, string> _udfDataFilterColumnByKey = new()
    {
        { 1, "ValueString" }, // Alphanumeric
        { 2, "ValueString" }, // LargeText (stored as ValueString)
        { 3, "DisplayName" }, // List (filtered via UDListData join)
        { 4, "ValueDate" }, // Date
        { 5, "ValueDecimal" }, // Range (decimal)
        { 6, "ValueNumber" }, // WholeNumber
        { 7, "ValueYesNo" }, // YesNo
        { 8, "ValueString" }, // Hyperlink (stored as ValueString)
        { 9, "ValueString" }, // AssociatedIssue (stored as ValueString)
        { 10, "ValueMultiSelect" }, // MultiSelect (filtered via UDIssueData_MultiSelect and UDListData joins)
    };

    // Map of UDFKeyId to the sort column for ordering by UDF field
    private static readonly Dictionary<int, string> _udfDataSortFieldByKey = new()
    {
        { 1, "udid_sort.ValueString" }, // Alphanumeric
        { 2, "udid_sort.ValueString" }, // LargeText (stored as ValueString)
        { 3, "udld_sort.DisplayOrder" }, // List (use display order for sorting)
        { 4, "udid_sort.ValueDate" }, // Date
        { 5, "udid_sort.ValueDecimal" }, // Range (decimal)
        { 6, "udid_sort.ValueNumber" }, // WholeNumber
        { 7, "udid_sort.ValueYesNo" }, // YesNo
        { 8, "udid_sort.ValueString" }, // Hyperlink (stored as ValueString)
        { 9, "udid_sort.ValueString" }, // AssociatedIssue (stored as ValueString)
        { 10, "msc_sort.ConcatenatedNames" }, // MultiSelect (use concatenated names view)
    };

    /// <summary>
    /// Date range filter. Start is inclusive, and End is compared with "&lt; DATEADD(DAY, 1, End)",
    /// so when End has no time part every time of day on the End date still matches, up to but not
    /// including midnight of the next day. Either bound may be null; with both null the query comes
    /// back unchanged. Of the date fields, only NextActionDate is renamed by the lookup (to
    /// NextActionByDate).
    /// </summary>
    private static Query AddFilterIfNeeded(
        this Query query,
        string dateFieldName,
        IssueHubDateFilter filter)
    {
        if (_filterFieldNameToActualFieldNameLookup.ContainsKey(dateFieldName))
        {
            dateFieldName = _filterFieldNameToActualFieldNameLookup[dateFieldName];
        }

        return query
            .AddQueryClauseIf(
                filter.Start.HasValue,
                q => q.Where($"aoi.{dateFieldName}", ">=", filter.Start))
            .AddQueryClauseIf(
                filter.End.HasValue,
                q => q.WhereRaw($"[aoi].[{dateFieldName}] < DATEADD(DAY, 1, ?)", filter.End));
    }

    /// <summary>
    /// Integer filter that matches by text, not by value: the column is cast to VARCHAR and
    /// compared with LIKE '%value%'. A value of 12 therefore matches 12, 112 and 1203. A null value
    /// adds nothing. IssueNumber maps to the IssueNbr column.
    /// </summary>
    private static Query AddFilterIfNeeded(
        this Query query,
        string fieldName,
        int? value)
    {
        var aggregateField = fieldName;
        if (_filterFieldNameToActualFieldNameLookup.ContainsKey(fieldName))
        {
            aggregateField = _filterFieldNameToActualFieldNameLookup[fieldName];
        }

        // Match T-SQL: LIKE '%' + CAST(@FilterValue AS [VARCHAR]) + '%'
        return value.HasValue
            ? query.WhereRaw($"CAST([aoi].[{aggregateField}] AS [VARCHAR]) LIKE ?", $"%{value}%")
            : query;
    }

    /// <summary>
    /// Numeric range filter with both bounds inclusive. Start adds column &gt;= Start and End adds
    /// column &lt;= End, and each is added only when that bound has a value.
    /// </summary>
    private static Query AddFilterIfNeeded(
        this Query query,
        string fieldName,
        DoubleFilter filter)
    {
        var actualFieldName = fieldName;
        if (_filterFieldNameToActualFieldNameLookup.ContainsKey(fieldName))
        {
            actualFieldName = _filterFieldNameToActualFieldNameLookup[fieldName];
        }

        return query
            .AddQueryClauseIf(
                filter.Start.HasValue,
                q => q.Where($"aoi.{actualFieldName}", ">=", filter.Start))
            .AddQueryClauseIf(
                filter.End.HasValue,
                q => q.Where($"aoi.{actualFieldName}", "<=", filter.End));
    }

    /// <summary>
    /// Works like the inclusive DoubleFilter range, but divides each bound by 24 before comparing.
    /// A Start of 12 compares the column with 0.5, and an End of 48 compares it with 2. LaborHours
    /// maps to the Hours column.
    /// </summary>
    private static Query AddLaborHoursFilterIfNeeded(
        this Query query,
        string fieldName,
        DoubleFilter filter)
    {
        var actualFieldName = fieldName;
        if (_filterFieldNameToActualFieldNameLookup.ContainsKey(fieldName))
        {
            actualFieldName = _filterFieldNameToActualFieldNameLookup[fieldName];
        }

        return query
            .AddQueryClauseIf(
                filter.Start.HasValue,
                q => q.Where($"aoi.{actualFieldName}", ">=", filter.Start / 24))
            .AddQueryClauseIf(
                filter.End.HasValue,
                q => q.Where($"aoi.{actualFieldName}", "<=", filter.End / 24));
    }

    /// <summary>
    /// Substring filter for text fields, with extra handling for user fields. For the four keys of
    /// the user id lookup, three exact token values become matches on the user id column instead of
    /// the display name. Any other value, including ordinary text typed for those fields, falls
    /// through to a LIKE on the mapped name column; for example, SubmittedBy text searches
    /// aoi.SubmittedByName.
    /// </summary>
    private static Query AddFilterIfNeeded(
        this Query query,
        string fieldName,
        string? value)
    {
        var actualFieldName = fieldName;
        
        // If the field is in the IssueFilterFieldNameToFilterableUserIdFieldNameLookup
        // and the value is a user filter special value, use the ID lookup field
        // The ID column (e.g., SubmittedByIid, AssignedToIid) is matched against #GroupMembershipsForIssueTabsProcess
        if (_issueFilterFieldNameToFilterableUserIdFieldNameLookup.ContainsKey(fieldName))
        {
            // Handle {filter.user.id-or-group} - match user ID or group membership
            // Subquery gets UserNbr (not UserID) to match the column being filtered
            if (value == "{filter.user.id-or-group}")
            {
                actualFieldName = _issueFilterFieldNameToFilterableUserIdFieldNameLookup[fieldName];
                // The subquery returns the UserNbr for each row of the
                // #GroupMembershipsForIssueTabsProcess temp table, joining its MatchingId to
                // Users.UserID. SQL Server temp tables are session scoped, so that table must
                // exist on the same connection when the query runs.
                return query.WhereIn($"aoi.{actualFieldName}", 
                    new Query("#GroupMembershipsForIssueTabsProcess")
                        .LeftJoin("Users as uiid", "uiid.UserID", "MatchingId")
                        .Select("uiid.UserNbr"));
            }
            // Handle {filter.user.id-group-or-none} - match user ID, group, OR empty/null
            if (value == "{filter.user.id-group-or-none}")
            {
                actualFieldName = _issueFilterFieldNameToFilterableUserIdFieldNameLookup[fieldName];
                // The three alternatives are wrapped in a nested Where so SqlKata emits them
                // inside parentheses; without that grouping the OR branches would bypass every
                // other ANDed filter on the query. An empty id counts as "none", the same as NULL.
                return query.Where(q => 
                    q.WhereIn($"aoi.{actualFieldName}", 
                        new Query("#GroupMembershipsForIssueTabsProcess")
                            .LeftJoin("Users as uiid", "uiid.UserID", "MatchingId")
                            .Select("uiid.UserNbr"))
                    .OrWhereNull($"aoi.{actualFieldName}")
                    .OrWhere($"aoi.{actualFieldName}", ""));
            }
            // Handle {filter.user.none} - match empty or null ID
            if (value == "{filter.user.none}")
            {
                actualFieldName = _issueFilterFieldNameToFilterableUserIdFieldNameLookup[fieldName];
                // Uses the same parenthesised grouping as above so the OR stays local, matching a
                // NULL or empty id.
                return query.Where(q => 
                    q.WhereNull($"aoi.{actualFieldName}")
                    .OrWhere($"aoi.{actualFieldName}", ""));
            }
        }

        // Reached for non-user fields and for user fields whose value is not one of the three
        // tokens; in the second case the user field then searches its display name column.
        if (_filterFieldNameToActualFieldNameLookup.ContainsKey(fieldName))
        {
            actualFieldName = _filterFieldNameToActualFieldNameLookup[fieldName];
        }

        // A null value skips the filter. An empty string still adds LIKE '%%', which matches every
        // non-null value and so drops rows where the column is NULL.
        return query.AddQueryClauseIf(
            value != null,
            q => q.Where($"aoi.{actualFieldName}", "LIKE", $"%{value}%"));
    }

    // Helper method for Location filter - uses locationID number formatting
    // T-SQL: left join locations on issues.locationiid = locations.iid
    //        where (isnull(Locations.LocationId, '') + 
    //               case when isnull(Locations.LocationId, '') = '' then '' else ' - ' end + 
    //               isnull(Locations.LocationName, '')) like '%' + @FilterValue + '%'
    private static Query AddLocationFilterIfNeeded(
        this Query query,
        string? value)
    {
        // Filter passes LocationName straight to this method instead of the general string
        // overload, so there is no lookup step and the column is always aoi.LocationName. As with
        // the other text filters, null skips the filter and an empty string keeps only rows with a
        // non-null LocationName.
        if (value == null)
        {
            return query;
        }

        // Use the locationID number format: "locationID - LocationName" or just "LocationName" if locationID is empty
        // This matches T-SQL logic and handles cases like "Test - Location Test"
        return query.WhereRaw("aoi.LocationName LIKE ?", $"%{value}%");
    }

    /// <summary>
    /// Adds one UDF filter, choosing the value column and the joins by the field's key type. Joins
    /// are named per UDF field id; if the name is already in existingJoinAliases, an earlier filter
    /// on this query added that join, so only the WHERE clause is added again. The alias is
    /// recorded in the same call that builds the join, which keeps the dictionary in step with the
    /// query. Key types without a case below (2 and 9), and any case whose filter property is null,
    /// leave the query unchanged.
    /// </summary>
    internal static Query FilterUdf(
        this Query query,
        UdfFilter udfFilter,
        Dictionary<string, bool> existingJoinAliases)
    {
        // The indexer throws KeyNotFoundException for any UDFKeyId outside 1 to 10. This happens
        // before the switch, even when no filter value is set.
        var filterColumn = _udfDataFilterColumnByKey[udfFilter.UDFKeyId];
        // For example, UdFieldsId 42 gives the alias ud_filter42, so two UDF fields never share a
        // join, while repeated filters on field 42 reuse one.
        var filterAlias = $"ud_filter{udfFilter.UdFieldsId}";
        var shouldAddClause = !existingJoinAliases.ContainsKey(filterAlias);
        
        // Add UDIssueData join only if this UDF hasn't been filtered before
        switch (udfFilter.UDFKeyId)
        {
            // The UDFieldsId condition sits in the join's ON clause, so the left join brings in
            // only this field's row for each issue. The LIKE in WHERE then removes issues with no
            // value for the field. Every case below repeats this join pattern.
            case 1: // Alpha
                if (udfFilter.StringFilter != null)
                {
                    if (shouldAddClause)
                    {
                        existingJoinAliases.Add(filterAlias, true);
                    }
                    return query
                        .AddQueryClauseIf(
                            shouldAddClause,
                            q => q.LeftJoin($"UDIssueData AS {filterAlias}",
                                j => j.On("aoi.IssueNbr", $"{filterAlias}.IssueNbr")
                                    .Where($"{filterAlias}.UDFieldsId", udfFilter.UdFieldsId)))
                        .Where($"{filterAlias}.{filterColumn}", "LIKE", $"%{udfFilter.StringFilter}%");
                }
                break;

            // List values are stored as an id in ValueList, so a second join to UDListData on
            // UDListID supplies the DisplayName that the text is matched against; filterColumn is
            // not used here. The list join has its own alias, udld_filter{id}, tracked separately
            // from the UDIssueData join.
            case 3: // List - join to UDListData
                if (udfFilter.StringFilter != null)
                {
                    if (shouldAddClause)
                    {
                        existingJoinAliases.Add(filterAlias, true);
                    }
                    var listDataAlias = $"udld_filter{udfFilter.UdFieldsId}";
                    var shouldAddListJoin = !existingJoinAliases.ContainsKey(listDataAlias);
                    if (shouldAddListJoin)
                    {
                        existingJoinAliases.Add(listDataAlias, true);
                    }
                    return query
                        .AddQueryClauseIf(
                            shouldAddClause,
                            q => q.LeftJoin($"UDIssueData AS {filterAlias}",
                                j => j.On("aoi.IssueNbr", $"{filterAlias}.IssueNbr")
                                    .Where($"{filterAlias}.UDFieldsId", udfFilter.UdFieldsId)))
                        .AddQueryClauseIf(
                            shouldAddListJoin,
                            q => q.LeftJoin($"UDListData AS {listDataAlias}",
                                j => j.On($"{filterAlias}.ValueList", $"{listDataAlias}.UDListID")))
                        .Where($"{listDataAlias}.DisplayName", "LIKE", $"%{udfFilter.StringFilter}%");
                }
                break;

            // Uses the same bounds as the issue date filter: Start is inclusive, and End is pushed
            // out by one day with a strict less-than, so the End date itself is included when it
            // has no time part.
            case 4: // Date
                if (udfFilter.DateFilter != null)
                {
                    if (shouldAddClause)
                    {
                        existingJoinAliases.Add(filterAlias, true);
                    }
                    return query
                        .AddQueryClauseIf(
                            shouldAddClause,
                            q => q.LeftJoin($"UDIssueData AS {filterAlias}",
                                j => j.On("aoi.IssueNbr", $"{filterAlias}.IssueNbr")
                                    .Where($"{filterAlias}.UDFieldsId", udfFilter.UdFieldsId)))
                        .AddQueryClauseIf(
                            udfFilter.DateFilter.Start.HasValue,
                            q => q.Where($"{filterAlias}.{filterColumn}", ">=", udfFilter.DateFilter.Start))
                        .AddQueryClauseIf(
                            udfFilter.DateFilter.End.HasValue,
                            q => q.WhereRaw($"{filterAlias}.{filterColumn} < DATEADD(DAY, 1, ?)", udfFilter.DateFilter.End));
                }
                break;

            // Inclusive decimal range on ValueDecimal. Each bound applies only when set; if the
            // filter object exists but has neither bound, only the join is added.
            case 5: // Range (decimal)
                if (udfFilter.DoubleFilter != null)
                {
                    if (shouldAddClause)
                    {
                        existingJoinAliases.Add(filterAlias, true);
                    }
                    return query
                        .AddQueryClauseIf(
                            shouldAddClause,
                            q => q.LeftJoin($"UDIssueData AS {filterAlias}",
                                j => j.On("aoi.IssueNbr", $"{filterAlias}.IssueNbr")
                                    .Where($"{filterAlias}.UDFieldsId", udfFilter.UdFieldsId)))
                        .AddQueryClauseIf(
                            udfFilter.DoubleFilter.Start.HasValue,
                            q => q.Where($"{filterAlias}.{filterColumn}", ">=", udfFilter.DoubleFilter.Start))
                        .AddQueryClauseIf(
                            udfFilter.DoubleFilter.End.HasValue,
                            q => q.Where($"{filterAlias}.{filterColumn}", "<=", udfFilter.DoubleFilter.End));
                }
                break;

            // Inclusive whole-number range on ValueNumber, built the same way as the decimal case.
            case 6: // WholeNumber
                if (udfFilter.IntegerRangeFilter != null)
                {
                    if (shouldAddClause)
                    {
                        existingJoinAliases.Add(filterAlias, true);
                    }
                    return query
                        .AddQueryClauseIf(
                            shouldAddClause,
                            q => q.LeftJoin($"UDIssueData AS {filterAlias}",
                                j => j.On("aoi.IssueNbr", $"{filterAlias}.IssueNbr")
                                    .Where($"{filterAlias}.UDFieldsId", udfFilter.UdFieldsId)))
                        .AddQueryClauseIf(
                            udfFilter.IntegerRangeFilter.Start.HasValue,
                            q => q.Where($"{filterAlias}.{filterColumn}", ">=", udfFilter.IntegerRangeFilter.Start))
                        .AddQueryClauseIf(
                            udfFilter.IntegerRangeFilter.End.HasValue,
                            q => q.Where($"{filterAlias}.{filterColumn}", "<=", udfFilter.IntegerRangeFilter.End));
                }
                break;

            // Matches ValueYesNo by exact equality, not LIKE.
            case 7: // YesNo
                if (udfFilter.YesNoFilter != null)
                {
                    if (shouldAddClause)
                    {
                        existingJoinAliases.Add(filterAlias, true);
                    }
                    return query
                        .AddQueryClauseIf(
                            shouldAddClause,
                            q => q.LeftJoin($"UDIssueData AS {filterAlias}",
                                j => j.On("aoi.IssueNbr", $"{filterAlias}.IssueNbr")
                                    .Where($"{filterAlias}.UDFieldsId", udfFilter.UdFieldsId)))
                        .Where($"{filterAlias}.{filterColumn}", udfFilter.YesNoFilter.Value);
                }
                break;

            // Hyperlinks are matched as text, in the same way as the Alphanumeric case.
            case 8: // Hyperlink
                if (udfFilter.StringFilter != null)
                {
                    if (shouldAddClause)
                    {
                        existingJoinAliases.Add(filterAlias, true);
                    }
                    return query
                        .AddQueryClauseIf(
                            shouldAddClause,
                            q => q.LeftJoin($"UDIssueData AS {filterAlias}",
                                j => j.On("aoi.IssueNbr", $"{filterAlias}.IssueNbr")
                                    .Where($"{filterAlias}.UDFieldsId", udfFilter.UdFieldsId)))
                        .Where($"{filterAlias}.{filterColumn}", "LIKE", $"%{udfFilter.StringFilter}%");
                }
                break;

            // MultiSelect needs three joins: UDIssueData for the field's row,
            // UDIssueData_MultiSelect on IssueDataID for the selected items, and UDListData for
            // each item's DisplayName. Both item joins depend on the single udld_filter{id} flag,
            // so they are added or skipped together. The item join gives one row per selected
            // item, and the LIKE keeps the rows whose item name matches.
            case 10: // MultiSelect
                if (udfFilter.StringFilter != null)
                {
                    if (shouldAddClause)
                    {
                        existingJoinAliases.Add(filterAlias, true);
                    }
                    var listDataAlias = $"udld_filter{udfFilter.UdFieldsId}";
                    var shouldAddListJoin = !existingJoinAliases.ContainsKey(listDataAlias);
                    if (shouldAddListJoin)
                    {
                        existingJoinAliases.Add(listDataAlias, true);
                    }
                    return query
                        .AddQueryClauseIf(
                            shouldAddClause,
                            q => q.LeftJoin($"UDIssueData AS {filterAlias}",
                                j => j.On("aoi.IssueNbr", $"{filterAlias}.IssueNbr")
                                    .Where($"{filterAlias}.UDFieldsId", udfFilter.UdFieldsId)))
                        .AddQueryClauseIf(
                            shouldAddListJoin,
                            q => q.LeftJoin($"UDIssueData_MultiSelect AS udidms_{filterAlias}",
                                j => j.On($"udidms_{filterAlias}.IssueDataID", $"{filterAlias}.IssueDataID")))
                        .AddQueryClauseIf(
                            shouldAddListJoin,
                            q => q.LeftJoin($"UDListData AS {listDataAlias}",
                                j => j.On($"udidms_{filterAlias}.UdListItemId", $"{listDataAlias}.UDListID")))
                        .Where($"{listDataAlias}.DisplayName", "LIKE", $"%{udfFilter.StringFilter}%");
                }
                break;
        }

        // Reached when the key type has no case or the case's filter property is null.
        return query;
    }

    // Helper method to conditionally add query clauses
    internal static Query AddQueryClauseIf(
        this Query query,
        bool shouldAdd,
        System.Func<Query, Query> clauseToAdd)
    {
        // The clause is passed as a lambda, so it is built only when shouldAdd is true; this keeps
        // bounds that are null out of the SQL entirely.
        return shouldAdd ? clauseToAdd(query) : query;
    }

    /// <summary>
    /// Builds all filters for one request. UdfFilters is enumerated as key/value pairs, and each
    /// value goes to FilterUdf with the shared alias dictionary; then each fixed field adds its
    /// clause, and all clauses are ANDed. A text or integer field with a null value adds nothing.
    /// The date and labor-hours overloads read Start and End from the filter object directly, so
    /// those properties must not be null.
    /// </summary>
    internal static Query Filter(
        this Query query,
        IssueHubIssueFilter hubIssueFilter,
        Dictionary<string, bool> existingUdfJoinAliases)
    {
        // Apply UDF filters, then additional filters
        return hubIssueFilter.UdfFilters
            .Aggregate(
                query,
                (currentQuery, udfFilter) => currentQuery.FilterUdf(udfFilter.Value, existingUdfJoinAliases))
            .AddFilterIfNeeded(nameof(IssueHubIssueFilter.IssueNumber), hubIssueFilter.IssueNumber)
            .AddFilterIfNeeded(nameof(IssueHubIssueFilter.AssignedTo), hubIssueFilter.AssignedTo)
            .AddFilterIfNeeded(nameof(IssueHubIssueFilter.IssueType), hubIssueFilter.IssueType)
            .AddLocationFilterIfNeeded(hubIssueFilter.LocationName)
            .AddFilterIfNeeded(nameof(IssueHubIssueFilter.NextActionBy), hubIssueFilter.NextActionBy)
            .AddFilterIfNeeded(nameof(IssueHubIssueFilter.OrganizationName), hubIssueFilter.OrganizationName)
            .AddFilterIfNeeded(nameof(IssueHubIssueFilter.Priority), hubIssueFilter.Priority)
            .AddFilterIfNeeded(nameof(IssueHubIssueFilter.Severity), hubIssueFilter.Severity)
            .AddFilterIfNeeded(nameof(IssueHubIssueFilter.Subject), hubIssueFilter.Subject)
            .AddFilterIfNeeded(nameof(IssueHubIssueFilter.SubmittedBy), hubIssueFilter.SubmittedBy)
            .AddFilterIfNeeded(nameof(IssueHubIssueFilter.SubStatusName), hubIssueFilter.SubStatusName)
            .AddFilterIfNeeded(nameof(IssueHubIssueFilter.AssetName), hubIssueFilter.AssetName)
            .AddFilterIfNeeded(nameof(IssueHubIssueFilter.Cause), hubIssueFilter.Cause)
            .AddFilterIfNeeded(nameof(IssueHubIssueFilter.Class), hubIssueFilter.Class)
            .AddFilterIfNeeded(nameof(IssueHubIssueFilter.EnteredBy), hubIssueFilter.EnteredBy)
            .AddLaborHoursFilterIfNeeded(nameof(IssueHubIssueFilter.LaborHours), hubIssueFilter.LaborHours)
            .AddFilterIfNeeded(nameof(IssueHubIssueFilter.ProjectTitle), hubIssueFilter.ProjectTitle)
            .AddFilterIfNeeded(nameof(IssueHubIssueFilter.QuickPickName), hubIssueFilter.QuickPickName)
            .AddFilterIfNeeded(nameof(IssueHubIssueFilter.ReopenedBy), hubIssueFilter.ReopenedBy)
            .AddFilterIfNeeded(nameof(IssueHubIssueFilter.SubmissionMethod), hubIssueFilter.SubmissionMethod)
            .AddFilterIfNeeded(nameof(IssueHubIssueFilter.ResponsibleDepartment), hubIssueFilter.ResponsibleDepartment)
            .AddFilterIfNeeded(nameof(IssueHubIssueFilter.Subtype1), hubIssueFilter.Subtype1)
            .AddFilterIfNeeded(nameof(IssueHubIssueFilter.Subtype2), hubIssueFilter.Subtype2)
            .AddFilterIfNeeded(nameof(IssueHubIssueFilter.Subtype3), hubIssueFilter.Subtype3)
            .AddFilterIfNeeded(nameof(IssueHubIssueFilter.Subtype4), hubIssueFilter.Subtype4)
            .AddFilterIfNeeded(nameof(IssueHubIssueFilter.SpecialFunction1), hubIssueFilter.SpecialFunction1)
            .AddFilterIfNeeded(nameof(IssueHubIssueFilter.SpecialFunction2), hubIssueFilter.SpecialFunction2)
            .AddFilterIfNeeded(nameof(IssueHubIssueFilter.SpecialFunction3), hubIssueFilter.SpecialFunction3)
            .AddFilterIfNeeded(nameof(IssueHubIssueFilter.SpecialFunction4), hubIssueFilter.SpecialFunction4)
            .AddFilterIfNeeded(nameof(IssueHubIssueFilter.SpecialFunction5), hubIssueFilter.SpecialFunction5)
            .AddFilterIfNeeded(nameof(IssueHubIssueFilter.SubmittedDate), hubIssueFilter.SubmittedDate)
            .AddFilterIfNeeded(nameof(IssueHubIssueFilter.ActivityDate), hubIssueFilter.ActivityDate)
            .AddFilterIfNeeded(nameof(IssueHubIssueFilter.RequiredByDate), hubIssueFilter.RequiredByDate)
            .AddFilterIfNeeded(nameof(IssueHubIssueFilter.AssignedDate), hubIssueFilter.AssignedDate)
            .AddFilterIfNeeded(nameof(IssueHubIssueFilter.EnteredDate), hubIssueFilter.EnteredDate)
            .AddFilterIfNeeded(nameof(IssueHubIssueFilter.EscalateDate), hubIssueFilter.EscalateDate)
            .AddFilterIfNeeded(nameof(IssueHubIssueFilter.NextActionDate), hubIssueFilter.NextActionDate)
            .AddFilterIfNeeded(nameof(IssueHubIssueFilter.ReopenedDate), hubIssueFilter.ReopenedDate)
            .AddFilterIfNeeded(nameof(IssueHubIssueFilter.TargetDate), hubIssueFilter.TargetDate);
    }

    /// <summary>
    /// Orders by one column, then by SubmittedDate and IssueNbr ascending as tiebreakers, so rows
    /// with equal sort values come back in a fixed order. When sortByUdf is true, sortField is
    /// ignored and the column comes from the UDF sort map for udfKey; an unknown key throws
    /// KeyNotFoundException. The joins that column needs are added under the fixed aliases
    /// udid_sort, udld_sort and msc_sort, so Sort should be applied only once per query.
    /// </summary>
    public static Query Sort(
        this Query query,
        string sortPrefix,
        string sortField,
        bool sortByUdf,
        int sortUdfFieldId,
        int udfKey,
        string sortDirection)
    {
        // For example, prefix "aoi." with field "Priority" gives "aoi.Priority". The prefix is
        // concatenated as is, here and in the join and tiebreaker names, so it must include its
        // own trailing dot.
        var sortFieldWithPrefix = sortByUdf
            ? _udfDataSortFieldByKey[udfKey]
            : sortPrefix + sortField;
        var submittedDateField = sortPrefix + "SubmittedDate";
        var issueNbrField = sortPrefix + "IssueNbr";

        // Add joins for UDF sorting
        if (sortByUdf)
        {
            // The UDFieldsId condition is in the ON clause, so issues with no value for the sorted
            // field stay in the result with a NULL sort value. List fields also join UDListData so
            // they sort by DisplayOrder rather than by the stored id.
            query = query.LeftJoin("UDIssueData AS udid_sort",
                j => j.On($"{sortPrefix}IssueNbr", "udid_sort.IssueNbr")
                    .Where("udid_sort.UDFieldsId", sortUdfFieldId));
            
            // Add joins for multi-value lookup tables when sorting by List or MultiSelect fields
            if (udfKey == 3)
            {
                // List type sorting: join to get display order for sorting
                query = query.LeftJoin("UDListData AS udld_sort",
                    j => j.On("udid_sort.ValueList", "udld_sort.UDListID"));
            }
            // MultiSelect fields sort by the view's ConcatenatedNames text, joined on IssueDataID.
            if (udfKey == 10)
            {
                // MultiSelect sorting: join to concatenated names view (used by the ORDER BY column in _udfDataSortFieldByKey)
                query = query.LeftJoin("vwMultiSelectConcatenation AS msc_sort",
                    "msc_sort.IssueDataID",
                    "udid_sort.IssueDataID");
            }
        }

        // Only "desc", in any letter case, sorts descending; every other value, including "asc" or
        // an empty string, sorts ascending. A null sortDirection throws.
        if (sortDirection.ToUpperInvariant() == "DESC")
        {
            query = query.OrderByDesc(sortFieldWithPrefix);
        }
        else
        {
            query = query.OrderBy(sortFieldWithPrefix);
        }

        // A tiebreaker is skipped when the main sort column is already that column. For example,
        // sorting by aoi.IssueNbr descending yields ORDER BY aoi.IssueNbr DESC, aoi.SubmittedDate,
        // with no second IssueNbr entry. The comparison is on exact text.
        if (sortFieldWithPrefix != submittedDateField)
        {
            query = query.OrderBy(submittedDateField);
        }

        if (sortFieldWithPrefix != issueNbrField)
        {
            query = query.OrderBy(issueNbrField);
        }

        return query;
    }

    /// <summary>
    /// Uses an inner join, so issues with no row in vwIssueIndicators are dropped from the result,
    /// unlike the left joins in the other Add methods. The "ind.{a, b}" form is SqlKata's column
    /// expansion: each Select adds one qualified column per name, and the two lists accumulate.
    /// </summary>
    public static Query AddIssueIndicators(this Query query)
    {
        return query
            .Join("vwIssueIndicators AS ind", "ind.IssueNbr", "i.IssueNbr", "=", "inner join")
            .Select("ind.{Indicators, EscalationsCount, AllAttachmentsCount, PublicAttachmentsCount, IsHalfWayOutOfCompliance, IsOutOfCompliance}")
            .Select("ind.{IsGlobalIssue, ChildIssuesCount, TasksCompletedCount, TasksTotalCount, IsClockRunning}");
    }

    /// <summary>
    /// Each user join uses its own fixed alias (u1 to u4, uEntered), so they can be combined on one
    /// query, but calling the same method twice would repeat its alias. When no user matches,
    /// SubmittedByName is NULL.
    /// </summary>
    public static Query AddSubmittedBy(this Query query)
    {
        return query
            .LeftJoin("Users AS u1", "i.SubmittedByIid", "u1.UserNbr")
            .Select("u1.DisplayName AS SubmittedByName");
    }

    public static Query AddAssignedTo(this Query query)
    {
        return query
            .LeftJoin("Users AS u2", "i.AssignedToIid", "u2.UserNbr")
            .Select("u2.DisplayName AS AssignedToName");
    }

    public static Query AddNextAction(this Query query)
    {
        // ISNULL turns a NULL NextActionedToIid into an empty string before comparing, so a NULL
        // id matches only a Users row whose UserNbr is empty; otherwise NextActionName is NULL.
        return query
            .LeftJoin("Users AS u3", q => q.WhereRaw("ISNULL(i.NextActionedToIid, '') = u3.UserNbr"))
            .Select("u3.DisplayName AS NextActionName");
    }

    public static Query AddReopenedBy(this Query query)
    {
        // Unlike the other user joins, ReopenedBy is matched against Users.UserID rather than
        // UserNbr, and the name is selected as ReOpenedByName.
        return query
            .LeftJoin("Users AS u4", q => q.WhereRaw("ISNULL(i.ReopenedBy, '') = u4.UserID"))
            .Select("u4.DisplayName AS ReOpenedByName");
    }

    public static Query AddEnteredBy(this Query query)
    {
        // Uses the same NULL-to-empty comparison as AddNextAction, on EnteredByIid and UserNbr.
        return query
            .LeftJoin("Users AS uEntered", q => q.WhereRaw("ISNULL(i.EnteredByIid, '') = uEntered.UserNbr"))
            .Select("uEntered.DisplayName AS EnteredByName");
    }

    public static Query AddIssueType(this Query query)
    {
        // The lookup joins from here on are left joins, so an issue whose id column is NULL or
        // unmatched keeps its row with a NULL name.
        return query
            .LeftJoin("IssueTypes AS it", "i.IssueTypeID", "it.IssueTypeID")
            .Select("it.IssueType");
    }

    public static Query AddSubstatus(this Query query)
    {
        return query
            .LeftJoin("Substatus AS s", "i.SubStatusID", "s.SubStatusID")
            .Select("s.Substatus AS SubStatusName");
    }

    public static Query AddPriority(this Query query)
    {
        return query
            .LeftJoin("Priorities AS p", "i.PriorityID", "p.PriorityID")
            .Select("p.Priority");
    }

    public static Query AddResponsibleDepartment(this Query query)
    {
        return query
            .LeftJoin("Departments AS d", "i.RespDeptID", "d.DepartmentID")
            .Select("d.DepartmentName AS ResponsibleDepartment");
    }

    public static Query AddOrganization(this Query query)
    {
        return query
            .LeftJoin("Organizations AS o", "i.OrganizationID", "o.OrganizationID")
            .Select("o.OrganizationName");
    }

    /// <summary>
    /// Joins ServiceLevelIssues by issue number, then ServiceLevelSeverities by SeverityID, and
    /// selects both SeverityID and Severity.
    /// </summary>
    public static Query AddServiceLevels(this Query query)
    {
        return query.LeftJoin("ServiceLevelIssues AS sli", "sli.IssueNbr", "i.IssueNbr")
            .LeftJoin("ServiceLevelSeverities AS sls", "sli.SeverityID", "sls.SeverityID")
            .Select("sls.{SeverityID, Severity}");
    }

    /// <summary>
    /// Joins Locations on LocationIid = IID and produces a column named LocationName, the same name
    /// the location filter reads from aoi.
    /// </summary>
    public static Query AddLocation(this Query query)
    {
        // T-SQL: left join locations on issues.locationiid = locations.iid
        //        isnull(Locations.LocationId, '') + 
        //        case when isnull(Locations.LocationId, '') = '' then '' else ' - ' end + 
        //        isnull(Locations.LocationName, '') as LocationName
        // This formats LocationName to include locationID when present: "locationID - LocationName"
        return query.LeftJoin("Locations AS l", "i.LocationIid", "l.IID")
            .SelectRaw("COALESCE(CONCAT(l.locationID, ' - ', l.LocationName), '') AS LocationName");
    }

    public static Query AddAsset(this Query query)
    {
        // Asset names come from the vwMultipleAssetConcatenation view joined by issue number and
        // are exposed as AssetName, the name the AssetName filter uses.
        return query
            .LeftJoin("vwMultipleAssetConcatenation AS inv", "i.IssueNbr", "inv.IssueNbr")
            .Select("inv.AssetNames AS AssetName");
    }

    public static Query AddCause(this Query query)
    {
        // Causes, Classes and Projects are joined without an alias, so their table names qualify
        // the columns and each table may appear only once in the query.
        return query
            .LeftJoin("Causes", "i.CauseId", "Causes.CauseId")
            .Select("Causes.Cause");
    }

    public static Query AddClass(this Query query)
    {
        return query
            .LeftJoin("Classes", "i.ClassId", "Classes.ClassId")
            .Select("Classes.Class");
    }

    public static Query AddProject(this Query query)
    {
        return query
            .LeftJoin("Projects", "i.ProjectId", "Projects.ProjectId")
            .Select("Projects.ProjectTitle");
    }

    public static Query AddQuickPick(this Query query)
    {
        return query
            .LeftJoin("QuickPick AS qp", "i.QuickPickId", "qp.QuickPickId")
            .Select("qp.QuickPickName");
    }

    public static Query AddSubmissionMethod(this Query query)
    {
        // The issue's IssueMethod column holds the Id of a SubmissionMethod row.
        return query
            .LeftJoin("SubmissionMethod", "i.IssueMethod", "SubmissionMethod.Id")
            .Select("SubmissionMethod.SubmissionMethod");
    }

    public static Query AddSubType1(this Query query)
    {
        // The four subtype joins use separate tables and aliases (ist to ist4). Their selected
        // column names, IssueSubType to IssueSubType4, are the columns the filter lookup maps
        // Subtype1 to Subtype4 to.
        return query
            .LeftJoin("IssueSubTypes AS ist", "i.IssueSubTypeId", "ist.IssueSubTypeID")
            .Select("ist.IssueSubType");
    }

    public static Query AddSubType2(this Query query)
    {
        return query
            .LeftJoin("IssueSubTypes2 AS ist2", "i.IssueSubType2Id", "ist2.IssueSubType2ID")
            .Select("ist2.IssueSubType2");
    }

    public static Query AddSubType3(this Query query)
    {
        return query
            .LeftJoin("IssueSubTypes3 AS ist3", "i.IssueSubType3Id", "ist3.IssueSubType3ID")
            .Select("ist3.IssueSubType3");
    }

    public static Query AddSubType4(this Query query)
    {
        return query
            .LeftJoin("IssueSubTypes4 AS ist4", "i.IssueSubType4Id", "ist4.IssueSubType4ID")
            .Select("ist4.IssueSubType4");
    }
}
