/*
 * Builds SqlKata queries over the Issues table. GetIssueBaseQuery produces the column list and
 * joins, with optional parts switched on by FeatureState flags. AddAdvancedFilters turns an
 * AdvancedIssueFilter into WHERE conditions and CTEs. Each filter group gets a subquery for its
 * conditions and a root query that holds CTEs and extra joins. Simple column, note-text,
 * user-defined field (UDF) and asset filters are all appended to these. Many filters name table
 * aliases that only the base query joins (sls, NextActionUser, globalIssue and others), and both
 * methods gate those parts on the same FeatureState flags.
 */
using SqlKata;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Filters.FieldFilters.ReferencedCollectionFilters;
using Obverel.Domain.Models.Filters.FieldFilters.ReferencedSetFilters;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.Issue.Visibility;
using LegacyEncoding = Obverel.Domain.Encoding.LegacyEncoding;

namespace Obverel.Domain.DataAccess.QueryBuilder.Issues;

public static class IssuesQueryBuilder
{
    /// <summary>
    /// Every optional block checks one FeatureState flag and adds its joins and columns only when
    /// that flag is set. The table aliases chosen here are the names that AddSimpleIssueFilter uses
    /// in its conditions, so renaming an alias here means renaming it there as well.
    /// </summary>
    public static Query GetIssueBaseQuery(FeatureState featureState)
    {
        // IssueNbr is selected twice, as IssueNumber and as Iid, and AddSimpleIssueFilter likewise
        // maps both filter fields to Issues.IssueNbr. The raw IIF expressions give 1 when the
        // value is non-null and non-zero, and 0 otherwise: a GlobalViewID of 42 gives
        // IsGlobalIssue 1, and a NULL gives 0. The same expressions are repeated word for word in
        // the global-issue filters, so the two places must be changed together.
        return new Query("Issues")
            .Select([
                "Issues.IssueNbr as IssueNumber",
                "Issues.IssueNbr as Iid",
                "Issues.IsOpen",
                "Issues.IssueDescription as Subject",
                "Issues.Hours as LaborHours",
                "Issues.SubmittedDate",
                "Issues.EnteredDate",
                "Issues.ClosedDate",
                "Issues.AssignedDate",
                "Issues.ReopenedDate",
                "Issues.ActivityDate as LastActivityDate",
                "Issues.EscalateDate",
                "Issues.AutoAssignType",
                "Issues.NoEmail as ShouldSuppressEmailNotifications",
                "Issues.IssueMethod as SubmissionMethod",
                "Issues.IssueSolution AS Solution"
            ])
            .JoinUserByUserNumber("AssignedToUser", "AssignedToIid", "AssignedToUser")
            .JoinUserByUserNumber("EnteredByUser", "EnteredByIid", "EnteredByUser")
            .JoinUserByUserNumber("SubmittedByUser", "SubmittedByIid", "SubmittedByUser")
            .JoinUser("ClosedBy", "ClosedBy", "ClosedByUser")
            .JoinUser("ReopenedBy", "ReopenedBy", "ReopenedByUser")
            .JoinUser("ActivityBy", "ActivityBy", "LastActivityByUser")
            .ReferencedEntityJoin("IssueTypes", "IssueTypes", "IssueTypeId", "IssueTypeId")
            .ReferencedEntitySelect("IssueTypes", "IssueType", "IssueTypeId", "IssueType")
            .LeftJoin("CustomScreens", "CustomScreens.CustomScreenId", "IssueTypes.CustomScreenId")
            .ReferencedEntitySelect("CustomScreens", "CustomScreen", "CustomScreenID", "IssueForm")
            .ReferencedEntityJoin("Organizations", "Organizations", "OrganizationId", "OrganizationId")
            .ReferencedEntitySelect("Organizations", "OrganizationName", "OrganizationId", "Organization")
            .ReferencedEntityJoin("Priorities", "Priorities", "PriorityId", "PriorityId")
            .ReferencedEntitySelect("Priorities", "Priority", "PriorityId", "Priority")
            .ReferencedEntityJoin("QuickPick", "QuickPicks", "QuickPickId", "QuickPickId")
            .ReferencedEntitySelect("QuickPicks", "QuickPickName", "QuickPickId", "IssueTemplate")
            .When(featureState.IsCustomRecordTableEnabled, q => q.Select([
                "Issues.SpecFunc1 as CustomRecordField1",
                "Issues.SpecFunc2 as CustomRecordField2",
                "Issues.SpecFunc3 as CustomRecordField3",
                "Issues.SpecFunc4 as CustomRecordField4",
                "Issues.SpecFunc5 as CustomRecordField5"
            ]))
            .When(featureState.IsRequiredByDateEnabled, q => q.Select(["Issues.RequiredByDate"]))
            .When(featureState.IsTargetDateEnabled, q => q.Select(["Issues.TargetDate"]))
            .When(featureState.UseNextActionBy, q => q
                .JoinUserByUserNumber("NextActionUser", "NextActionedToIid", "NextActionUser")
                .Select(["Issues.NextActionByDate AS NextActionDate"]))
            .When(featureState.IsGlobalIssuesEnabled, q => q
                .SelectRaw("IIF(ISNULL([Issues].[GlobalViewID], 0) = 0, 0, 1) AS [IsGlobalIssue]")
                .SelectRaw("IIF(ISNULL([globalIssueLinks].[ChildIssueNbr], 0) = 0, 0, 1) AS [IsChildIssue]")
                .LeftJoin("IssuesGlobalLinks as globalIssueLinks", "globalIssueLinks.ChildIssueNbr", "Issues.IssueNbr")
                .LeftJoin("Issues as globalIssue", "globalIssue.IssueNbr", "globalIssueLinks.GlobalIssueNbr")
                .ReferencedEntitySelect("globalIssue", "IssueDescription", "IssueNbr", "ParentIssue")
            )
            .When(featureState.UseSla, q => q
                .LeftJoin("ServiceLevelIssues as sli", "sli.IssueNbr", "Issues.IssueNbr")
                .LeftJoin("ServiceLevelSeverities as sls", "sls.SeverityID", "sli.SeverityId")
                .LeftJoin("ServiceLevelAgreements as sla", "sla.SLAID", "sli.SLAID")
                .LeftJoin("ServiceLevels as sl", "sl.SLID", "sla.SLID")
                .ReferencedEntitySelect("sls", "Severity", "SeverityID", "Severity")
                .ReferencedEntitySelect("sl", "ServiceLevel", "SLID", "ServiceLevel")
                .Select([
                    "sli.FirstCallResolution as IsFirstCallResolution",
                    "sli.ResponseTime as FirstResponseTime"
                ])
            )
            .When(featureState.IsCausesEnabled, q => q
                .ReferencedEntityJoin("Causes", "Causes", "CauseId", "CauseId")
                .ReferencedEntitySelect("Causes", "Cause", "CauseId", "Cause")
            )
            .When(featureState.IsClassesEnabled, q => q
                .ReferencedEntityJoin("Classes", "Classes", "ClassId", "ClassId")
                .ReferencedEntitySelect("Classes", "Class", "ClassId", "Class")
            )
            .When(featureState.IsConfigItemsEnabled, q => q
                .ReferencedEntityJoin("ConfigItems", "configItem", "CIID", "CIID")
                .ReferencedEntitySelect("configItem", "CICode", "CIID", "ConfigItem")
            )
            .When(featureState.UseLocations, q => q
                .ReferencedEntityJoin("Locations", "Locations", "IID", "LocationIid")
                .ReferencedEntitySelect("Locations", "LocationName", "LocationId", "IID", "Location")
            )
            .When(featureState.UseProjects, q => q
                .ReferencedEntityJoin("Projects", "Projects", "ProjectId", "ProjectId")
                .ReferencedEntitySelect("Projects", "ProjectTitle", "ProjectId", "Project")
            )
            .When(featureState.IsDepartmentsEnabled, q => q
                .ReferencedEntityJoin("Departments", "ResponsibleDepartments", "DepartmentId", "RespDeptID")
                .ReferencedEntitySelect("ResponsibleDepartments", "DepartmentName", "DepartmentId", "ResponsibleDepartment")
            )
            .When(featureState.IsSubStatusEnabled, q => q
                .ReferencedEntityJoin("SubStatus", "SubStatuses", "SubStatusId", "SubStatusId")
                .ReferencedEntitySelect("SubStatuses", "SubStatus", "SubStatusId", "SubStatus")
            )
            .When(featureState.UseIssueSubTypes, q => q
                .ReferencedEntityJoin("IssueSubTypes", "SubTypes1", "IssueSubTypeID", "IssueSubTypeID")
                .ReferencedEntitySelect("SubTypes1", "IssueSubType", "IssueSubTypeID", "SubType1")
            )
            .When(featureState.UseIssueSubType2, q => q
                .ReferencedEntityJoin("IssueSubTypes2", "SubTypes2", "IssueSubType2ID", "IssueSubType2ID")
                .ReferencedEntitySelect("SubTypes2", "IssueSubType2", "IssueSubType2ID", "SubType2")
            )
            .When(featureState.UseIssueSubType3, q => q
                .ReferencedEntityJoin("IssueSubTypes3", "SubTypes3", "IssueSubType3ID", "IssueSubType3ID")
                .ReferencedEntitySelect("SubTypes3", "IssueSubType3", "IssueSubType3ID", "SubType3")
            )
            .When(featureState.UseIssueSubType4, q => q
                .ReferencedEntityJoin("IssueSubTypes4", "SubTypes4", "IssueSubType4ID", "IssueSubType4ID")
                .ReferencedEntitySelect("SubTypes4", "IssueSubType4", "IssueSubType4ID", "SubType4")
            );
    }

    /// <summary>
    /// Records which shared CTE setups have already been added during one AddAdvancedFilters call,
    /// so each is added once no matter how many filters need it.
    /// </summary>
    [Flags]
    private enum JoinFlags
    {
        /// <summary>
        /// Set once the notes base query has been applied to the root query for a description
        /// filter.
        /// </summary>
        Description = 1 << 1,
        /// <summary>
        /// Set once the IssueUdfs CTE has been added for the first UDF filter that has a value.
        /// </summary>
        Udfs = 1 << 2
    }

    /// <summary>
    /// The local joinsToInclude variable is captured by the callback and by every local function
    /// below, so its flags persist across all callback invocations made within this one call.
    /// </summary>
    public static Query AddAdvancedFilters(this Query query, AdvancedIssueFilter baseFilter, FeatureState featureState)
    {
        // default(JoinFlags) is 0, meaning no shared CTE has been added yet.
        var joinsToInclude = default(JoinFlags);
        // The callback receives the subquery that collects this group's WHERE conditions, the
        // group's filter, and the root query that CTEs and joins are attached to. It returns the
        // extended subquery.
        return query.AddAdvancedFilter(baseFilter, (subQuery, filter, rootQuery) =>
        {
            // The description filter is applied first, then the simple column filters, then the
            // UDF groups in a fixed order, and finally the asset filter.
            subQuery = subQuery
                .When(filter.Description.HasFilter(), q =>
                {
                    // Each description filter gets its own CTE, and a CTE alias cannot repeat
                    // within one statement, so the alias carries a fresh GUID suffix.
                    var filteredAlias = GenerateRandomCteAlias("FilteredNotes");

                    // SqlKata builder calls change the query they are called on, so the root query
                    // gains the CTEs even though this chain's return value is discarded.
                    rootQuery
                        .When(!joinsToInclude.HasFlag(JoinFlags.Description), qDes =>
                        {
                            // The flag is set before the notes base query is applied, so a later
                            // description filter in the same call skips this setup.
                            joinsToInclude |= JoinFlags.Description;
                            // This runs at most once per AddAdvancedFilters call because of the
                            // flag check above.
                            return IssueNotesQueryBuilder.GetNotesBaseQuery(qDes, [], true);
                        })
                        .With(filteredAlias, new Query("FinalNotes")
                            .Select(["IssueNbr"])
                            .DefaultStringFilter(filter.Description, "finalNotes.NoteText",
                                LegacyEncoding.StringAsDoubledApostropheHtml.Encode))
                    ;

                    // The left join keeps every issue. The NOT NULL test then keeps only issues
                    // that have at least one note matching the text filter. Under IsOr the test is
                    // OR-ed with this group's other conditions instead of AND-ed.
                    return q
                        .LeftJoin(filteredAlias, "Issues.IssueNbr", filteredAlias + ".IssueNbr")
                        .When(filter.IsOr,
                            qOr => qOr.OrWhereNotNull(filteredAlias + ".IssueNbr"),
                            qAnd => qAnd.WhereNotNull(filteredAlias + ".IssueNbr")
                        );
                })
                .AddSimpleIssueFilter(filter, featureState);

            // Each call passes the current subquery in and takes the extended one back. A null
            // Udfs object or a null group leaves the subquery unchanged.
            subQuery = AddStringUdfFilters(subQuery, filter.Udfs?.Text, filter.IsOr);
            subQuery = AddStringUdfFilters(subQuery, filter.Udfs?.LargeText, filter.IsOr);
            subQuery = AddListUdfFilters(subQuery, filter.Udfs?.List, filter.IsOr);
            // Hyperlink UDFs are stored as text, so they reuse the string handler on ValueString.
            subQuery = AddStringUdfFilters(subQuery, filter.Udfs?.Hyperlink, filter.IsOr);
            subQuery = AddDateUdfFilters(subQuery, filter.Udfs?.Date, filter.IsOr);
            subQuery = AddDecimalUdfFilters(subQuery, filter.Udfs?.Decimal, filter.IsOr);
            subQuery = AddNumberUdfFilters(subQuery, filter.Udfs?.Number, filter.IsOr);
            subQuery = AddYesNoUdfFilters(subQuery, filter.Udfs?.YesNo, filter.IsOr);
            // Associated-issue and multi-select filters also receive the root query, because they
            // register their counting CTEs and joins there rather than on the subquery.
            subQuery = AddAssociatedIssueUdfFilters(subQuery, rootQuery, filter.Udfs?.AssociatedIssue, filter.IsOr);
            subQuery = AddMultiSelectUdfFilters(subQuery, rootQuery, filter.Udfs?.MultiSelect, filter.IsOr);

            // The CTEs go on the root query and the conditions go on the subquery. The return
            // value is ignored because the subquery is changed in place.
            rootQuery.AddReferencedAssetSetFilter(subQuery, filter.Assets, filter.IsOr);

            return subQuery;
        });

        // Each typed local function pairs one UDF value type with the IssueUdfs column it
        // compares: ValueString, UDListID, ValueDate, ValueDecimal, ValueNumber or ValueYesNo. The
        // BuildSubQueryForUdf factory scopes the comparison to this issue and this UDF id.
        Query AddStringUdfFilters(Query subQuery, IEnumerable<UserDefinedFilter<StringFilter>>? filterGroup, bool isOr)
        {
            return AddUdfFilterGroup(subQuery, filterGroup, f => f.HasFilter(),
                (q, udfId, filter) => q.SubQueryStringFilter(filter, "IssueUdfs.ValueString",
                    () => BuildSubQueryForUdf(udfId), LegacyEncoding.StringAsDoubledApostropheHtml.Encode, isOr));
        }

        // List UDFs compare the UDListID that the UDF base query takes from the left-joined
        // UDListData row.
        Query AddListUdfFilters(Query subQuery, IEnumerable<UserDefinedFilter<IntFilter>>? filterGroup, bool isOr)
        {
            return AddUdfFilterGroup(subQuery, filterGroup, f => f.HasFilter(),
                (q, udfId, filter) => q.SubQueryIntFilter(filter, "IssueUdfs.UDListID",
                    () => BuildSubQueryForUdf(udfId), isOr));
        }

        Query AddDateUdfFilters(Query subQuery, IEnumerable<UserDefinedFilter<DateFilter>>? filterGroup, bool isOr)
        {
            return AddUdfFilterGroup(subQuery, filterGroup, f => f.HasFilter(),
                (q, udfId, filter) => q.SubQueryDateFilter(filter, "IssueUdfs.ValueDate",
                    () => BuildSubQueryForUdf(udfId), isOr));
        }

        Query AddDecimalUdfFilters(Query subQuery, IEnumerable<UserDefinedFilter<FloatFilter>>? filterGroup, bool isOr)
        {
            return AddUdfFilterGroup(subQuery, filterGroup, f => f.HasFilter(),
                (q, udfId, filter) => q.SubQueryFloatFilter(filter, "IssueUdfs.ValueDecimal",
                    () => BuildSubQueryForUdf(udfId), isOr));
        }

        // Number and list UDFs share the int filter helper but compare different columns,
        // ValueNumber and UDListID.
        Query AddNumberUdfFilters(Query subQuery, IEnumerable<UserDefinedFilter<IntFilter>>? filterGroup, bool isOr)
        {
            return AddUdfFilterGroup(subQuery, filterGroup, f => f.HasFilter(),
                (q, udfId, filter) => q.SubQueryIntFilter(filter, "IssueUdfs.ValueNumber",
                    () => BuildSubQueryForUdf(udfId), isOr));
        }

        Query AddYesNoUdfFilters(Query subQuery, IEnumerable<UserDefinedFilter<BooleanFilter>>? filterGroup, bool isOr)
        {
            return AddUdfFilterGroup(subQuery, filterGroup, f => f.HasFilter(),
                (q, udfId, filter) => q.SubQueryBooleanFilter(filter, "IssueUdfs.ValueYesNo",
                    () => BuildSubQueryForUdf(udfId), isOr));
        }

        // A filter counts as set only when its Iid part has a filter. It is wrapped in its own
        // Where or OrWhere group, so the several conditions it adds combine with the rest of the
        // query as one unit.
        Query AddAssociatedIssueUdfFilters(Query subQuery, Query cteBaseQuery,
            IEnumerable<UserDefinedFilter<ReferencedEntityIntIdCollectionFilter>>? filterGroup, bool isOr)
        {
            return AddUdfFilterGroup(subQuery, filterGroup, f => f.Iid.HasFilter(),
                (q, udfId, filter) => isOr
                    ? q.OrWhere(q1 => q1.AddSingleAssociatedIssueFilter(cteBaseQuery, udfId, filter, isOr))
                    : q.Where(q1 => q1.AddSingleAssociatedIssueFilter(cteBaseQuery, udfId, filter, isOr)));
        }

        // Same grouping as associated issues, but it counts the list items selected in a
        // multi-select UDF instead of linked issues.
        Query AddMultiSelectUdfFilters(Query subQuery, Query cteBaseQuery,
            IEnumerable<UserDefinedFilter<ReferencedEntityIntIdCollectionFilter>>? filterGroup, bool isOr)
        {
            return AddUdfFilterGroup(subQuery, filterGroup, f => f.Iid.HasFilter(),
                (q, udfId, filter) => isOr
                    ? q.OrWhere(q1 => q1.AddSingleMultiSelectUdfFilter(cteBaseQuery, udfId, filter, isOr))
                    : q.Where(q1 => q1.AddSingleMultiSelectUdfFilter(cteBaseQuery, udfId, filter, isOr)));
        }

        // Folds the filters onto the subquery one at a time. A null group returns the subquery
        // unchanged, and so does an empty one, because Aggregate then returns its seed. Filters
        // without a value are skipped.
        Query AddUdfFilterGroup<TFilter>(Query subQuery, IEnumerable<UserDefinedFilter<TFilter>>? filterGroup,
            Func<TFilter, bool> hasValue, Func<Query, int, TFilter, Query> singleFilter)
        {
            // The outer When returns the current query untouched when hasValue is false, so a
            // skipped filter adds neither the CTE nor a condition.
            return filterGroup?.Aggregate(subQuery, (current, filter) => current.When(hasValue(filter.Filter), q =>
            {
                // The IssueUdfs CTE is attached to the query being filtered, and the flag stops a
                // second copy being added by later UDF filters in the same call. The result is
                // discarded because With changes q in place.
                q.When(!joinsToInclude.HasFlag(JoinFlags.Udfs), qUdf =>
                {
                    joinsToInclude |= JoinFlags.Udfs;
                    // GetIssueUdfBaseQuery supplies the IssueUdfs columns (UdfId, IssueNbr,
                    // ValueString and the rest) that BuildSubQueryForUdf and the typed handlers
                    // refer to.
                    return qUdf.With("IssueUdfs", _ => GetIssueUdfBaseQuery());
                });
                // The UDF's id and its typed filter are handed to the type-specific builder chosen
                // by the calling local function.
                return singleFilter(q, filter.Id, filter.Filter);
            })) ?? subQuery;
        }
    }

    /// <summary>
    /// Counts, per issue, the associated issues recorded for one UDF. That count and a filtered
    /// count become the two inputs to the shared collection comparison.
    /// </summary>
    private static Query AddSingleAssociatedIssueFilter(this Query query, Query cteBaseQuery, int udfId,
        ReferencedEntityIntIdCollectionFilter filter, bool isOr)
    {
        // This query gives one row per IssueNbr for this UDF, with the number of associated-issue
        // rows. For example, issue 10 linked to issues 3, 5 and 7 gives count 3.
        var udfListCheck = new Query("UDAssociatedIssues")
            .GroupBy(["IssueNbr"])
            .SelectRaw("[IssueNbr], Count([IssueNbr]) AS [count]")
            .Where("UDFieldsId", udfId);
        // Clone is needed because SqlKata builder calls change the query they are called on.
        // Without it the Iid filter would also narrow the unfiltered total. With filter values {3,
        // 5}, issue 10 above gets a matching count of 2.
        var listMatchingCountQuery = udfListCheck
            .Clone()
            .DefaultIntFilter(filter.Iid, "AssociatedIssueNbr");

        // The unfiltered count is passed as the list-count query used only by the OnlyMatching
        // comparison.
        return query.AddReferencedEntityIntIdCollectionFilter(cteBaseQuery, listMatchingCountQuery, udfListCheck,
            filter, isOr);
    }

    /// <summary>
    /// Same counting scheme as associated issues, applied to the list items chosen in a
    /// multi-select UDF.
    /// </summary>
    private static Query AddSingleMultiSelectUdfFilter(this Query query, Query cteBaseQuery, int udfId,
        ReferencedEntityIntIdCollectionFilter filter, bool isOr)
    {
        // The multi-select rows have no issue number or field id of their own, so UDIssueData is
        // inner-joined to supply both. Rows with no matching UDIssueData row are dropped.
        var udfListCheck = new Query("UDIssueData_MultiSelect as udms")
            .GroupBy(["ud.IssueNbr"])
            .Join("UDIssueData as ud", "ud.IssueDataId", "udms.IssueDataId", "=", "inner join")
            .SelectRaw("[ud].[IssueNbr], Count([ud].[IssueNbr]) AS [count]")
            .Where("ud.UDFieldsId", udfId);
        // The clone keeps the unfiltered total intact while the copy is narrowed to the selected
        // list item ids.
        var listMatchingCountQuery = udfListCheck
            .Clone()
            .DefaultIntFilter(filter.Iid, "udms.UdListItemId");

        // Both CTEs end up on cteBaseQuery, and the WHERE conditions land on the query passed in.
        return query.AddReferencedEntityIntIdCollectionFilter(cteBaseQuery, listMatchingCountQuery, udfListCheck,
            filter, isOr);
    }

    /// <summary>
    /// Common logic to add CTE join + where logic for list filters.
    /// </summary>
    /// <param name="query">The query to add join to.</param>
    /// <param name="cteBaseQuery">The query to add the CTE to.</param>
    /// <param name="listMatchingCountQuery">Should always be the same as listCountQuery combined with a filter</param>
    /// <param name="listCountQuery">Groups a list by issue number with a count.</param>
    /// <param name="filter">The collection filter to apply.</param>
    /// <param name="isOr">If the where filters will use "orWhere" instead of just "where".</param>
    /// <returns>The query with a join and where statement added.</returns>
    private static Query AddReferencedEntityIntIdCollectionFilter(this Query query, Query cteBaseQuery,
        Query listMatchingCountQuery, Query listCountQuery, ReferencedEntityIntIdCollectionFilter filter,
        bool isOr)
    {
        // Need to randomise the CTE aliases as the same alias cannot be reused within the same query.
        var listCountCteName = GenerateRandomCteAlias("listCount");
        // Each call gets fresh aliases, so two collection filters in one statement never produce
        // colliding CTE names.
        var listMatchingCountCteName = GenerateRandomCteAlias("listMatchingCount");

        // Subquery for the 'And' where filters which will be using initialised the CTE logic.
        var allMatchingSub = new Query(listMatchingCountCteName)
            .Select(["Count"])
            .WhereColumns($"{listMatchingCountCteName}.IssueNbr", "=", "Issues.IssueNbr");

        // Any value outside the three match types throws. Issues with no rows in the counting CTEs
        // produce NULL counts, and SQL comparisons with NULL are not true, so such issues fail
        // every mode.
        switch (filter.Type)
        {
            // Requires the matching count to be at least the number of requested ids. With filter
            // {3, 5}, an issue holding 3, 5 and 7 gives 2 >= 2 and passes. An issue holding 3 and
            // 7 gives 1 >= 2 and fails.
            case CollectionMatchType.AllMatching:
                // Only the matching-count CTE is needed here. The correlated allMatchingSub reads
                // it for the current issue.
                cteBaseQuery.With(listMatchingCountCteName, listMatchingCountQuery);
                // Under isOr the condition is OR-ed with its neighbours, otherwise AND-ed. The
                // threshold is the count of Iid.Values taken when the query is built.
                query.When(isOr,
                    qOr => qOr.OrWhereSub(allMatchingSub, ">=", filter.Iid.Values.Count),
                    qAnd => qAnd.WhereSub(allMatchingSub, ">=", filter.Iid.Values.Count));
                break;

            // Passes when at least one held item matches. With filter {3, 5}, an issue holding 5
            // and 8 has a matching count of 1 > 0 and passes.
            case CollectionMatchType.AtLeastOneMatching:
                cteBaseQuery.With(listMatchingCountCteName, listMatchingCountQuery);
                query.When(isOr,
                    qOr => qOr.OrWhereSub(allMatchingSub, ">", 0),
                    qAnd => qAnd.WhereSub(allMatchingSub, ">", 0)
                );
                break;

            // Passes when every item the issue holds is matched, that is, when its total and
            // matching counts are equal. With filter {3, 5, 9}, an issue holding 3 and 5 gives 2 =
            // 2 and passes. An issue holding 3 and 7 gives 2 vs 1 and fails.
            case CollectionMatchType.OnlyMatching:
                // So both lists have the same number of items, then this checks that both lists contain the
                // same matches.
                // First, we need a sub query that returns every issue number which has the same number of items as
                // our selected list, then we add that subquery twice to join on issue, to both list count and 
                // matching list counts (whichever criteria is chosen) to ensure we are comparing the same issues
                cteBaseQuery.With(listCountCteName, listCountQuery);
                // Both CTEs are registered here because this mode reads the total and the matching
                // count side by side.
                cteBaseQuery.With(listMatchingCountCteName, listMatchingCountQuery);
                // These joins go on the root query so that the CTE columns compared below can be
                // referenced from the WHERE conditions. An issue with no items gets NULLs from
                // both joins, and NULL = NULL is not true, so it is excluded.
                cteBaseQuery.LeftJoin(listCountCteName, $"{listCountCteName}.IssueNbr", "Issues.IssueNbr")
                    .LeftJoin(listMatchingCountCteName, $"{listMatchingCountCteName}.IssueNbr", "Issues.IssueNbr");

                // This compares columns from the two joined CTEs rather than using a correlated
                // subquery.
                query.When(isOr,
                    qOr => qOr.OrWhereColumns($"{listCountCteName}.Count", "=", listMatchingCountCteName + ".Count"),
                    qAnd => qAnd.WhereColumns($"{listCountCteName}.Count", "=", listMatchingCountCteName + ".Count")
                );
                break;

            default:
                // The exception carries no parameter name or message.
                throw new ArgumentOutOfRangeException();
        }

        // The same instance is returned after being changed in place, which lets callers keep
        // chaining.
        return query;
    }

    /// <summary>
    /// A correlated subquery selecting the IssueUdfs rows for the current outer Issues row and one
    /// UDF id. The Sub*Filter helpers receive it as a factory.
    /// </summary>
    private static Query BuildSubQueryForUdf(int udfId)
    {
        // Issues.IssueNbr refers to the outer query's Issues table. The subquery is only valid
        // inside a query where Issues is in scope.
        return new Query("IssueUdfs")
            .Select(["IssueUdfs.UdfId"])
            .WhereColumns("IssueUdfs.IssueNbr", "=", "Issues.IssueNbr")
            .Where("IssueUdfs.UdfId", udfId);
    }

    /// <summary>
    /// Maps each plain filter property to its column and passes filter.IsOr to every helper, so all
    /// conditions of a group are either AND-ed or OR-ed together. Feature-gated filters use the
    /// same flags as GetIssueBaseQuery, because their aliases (sls, sl, sli, globalIssue,
    /// NextActionUser, configItem and others) exist only when that block was joined. The encoder
    /// delegate differs by column: user display names use
    /// HtmlEncoderExcludingApostropheAndIncludingBrackets, Locations uses
    /// GreaterThanLessThanSymbols, Organizations uses StringAsHtml, and most others use
    /// StringAsDoubledApostropheHtml. Changing a column's encoder changes the text it is compared
    /// against.
    /// </summary>
    private static Query AddSimpleIssueFilter(this Query subQuery, AdvancedIssueFilter filter, FeatureState featureState)
    {
        // Values
        return subQuery
            .DefaultIntFilter(filter.IssueNumber, "Issues.IssueNbr", filter.IsOr)
            .DefaultIntFilter(filter.Iid, "Issues.IssueNbr", filter.IsOr)
            .DefaultBooleanFilter(filter.IsOpen, "Issues.IsOpen", filter.IsOr)
            .DefaultStringFilter(filter.Subject, "Issues.IssueDescription", LegacyEncoding.StringAsDoubledApostropheHtml.Encode, filter.IsOr)
            .DefaultIntFilter(filter.LaborHours, "Issues.Hours", filter.IsOr)
            .DefaultStringFilter(filter.AutoAssignType, "Issues.AutoAssignType", LegacyEncoding.StringAsDoubledApostropheHtml.Encode, filter.IsOr)
            .DefaultBooleanFilter(filter.ShouldSuppressEmailNotifications, "Issues.NoEmail", filter.IsOr)

            // Dates
            .DefaultDateFilter(filter.SubmittedDate, "Issues.SubmittedDate", filter.IsOr)
            .DefaultDateFilter(filter.EnteredDate, "Issues.EnteredDate", filter.IsOr)
            .DefaultDateFilter(filter.ClosedDate, "Issues.ClosedDate", filter.IsOr)
            .DefaultDateFilter(filter.AssignedDate, "Issues.AssignedDate", filter.IsOr)
            .DefaultDateFilter(filter.ReopenedDate, "Issues.ReopenedDate", filter.IsOr)

            .DefaultStringFilter(filter.Solution, "Issues.IssueSolution", LegacyEncoding.StringAsDoubledApostropheHtml.Encode, filter.IsOr)

            // FeatureFlag
            .When(featureState.IsCustomRecordTableEnabled, q => q
                .DefaultStringFilter(filter.CustomRecordField1, "Issues.SpecFunc1", LegacyEncoding.StringAsDoubledApostropheHtml.Encode, filter.IsOr)
                .DefaultStringFilter(filter.CustomRecordField2, "Issues.SpecFunc2", LegacyEncoding.StringAsDoubledApostropheHtml.Encode, filter.IsOr)
                .DefaultStringFilter(filter.CustomRecordField3, "Issues.SpecFunc3", LegacyEncoding.StringAsDoubledApostropheHtml.Encode, filter.IsOr)
                .DefaultStringFilter(filter.CustomRecordField4, "Issues.SpecFunc4", LegacyEncoding.StringAsDoubledApostropheHtml.Encode, filter.IsOr)
                .DefaultStringFilter(filter.CustomRecordField5, "Issues.SpecFunc5", LegacyEncoding.StringAsDoubledApostropheHtml.Encode, filter.IsOr))
            .When(featureState.IsTargetDateEnabled, q =>
                q.DefaultDateFilter(filter.TargetDate, "Issues.TargetDate", filter.IsOr))
            .When(featureState.IsRequiredByDateEnabled, q =>
                q.DefaultDateFilter(filter.RequiredByDate, "Issues.RequiredByDate", filter.IsOr))
            .When(featureState.UseNextActionBy, q => q
                .DefaultDateFilter(filter.NextActionByDate, "Issues.NextActionByDate", filter.IsOr)
                .AddReferencedEntityStringFilter(filter.NextActionUser, "NextActionUser.UserId", "NextActionUser.UserNbr",
                    "NextActionUser.DisplayName", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Encode, filter.IsOr)
            )
            .When(featureState.IsGlobalIssuesEnabled, q => q
                .DefaultBooleanFilterRaw(filter.IsGlobalIssue, "IIF(ISNULL([Issues].[GlobalViewID], 0) = 0, 0, 1) = ?", filter.IsOr)
                .DefaultBooleanFilterRaw(filter.IsChildIssue, "IIF(ISNULL([globalIssueLinks].[ChildIssueNbr], 0) = 0, 0, 1) = ?", filter.IsOr)
                .AddReferencedEntityIntFilter(filter.ParentIssue, "globalIssue.IssueNbr", "globalIssue.IssueDescription",
                    LegacyEncoding.StringAsDoubledApostropheHtml.Encode, filter.IsOr)
            )
            .When(featureState.UseSla, q => q
                .AddReferencedEntityIntFilter(filter.Severity, "sls.SeverityID", "sls.Severity",
                    LegacyEncoding.StringAsDoubledApostropheHtml.Encode, filter.IsOr)
                .AddReferencedEntityIntFilter(filter.ServiceLevel, "sl.SLID", "sl.ServiceLevel",
                    LegacyEncoding.StringAsDoubledApostropheHtml.Encode, filter.IsOr)
                .DefaultDateFilter(filter.FirstResponseTime, "sli.ResponseTime", filter.IsOr)
                .DefaultBooleanFilter(filter.IsFirstCallResolution, "sli.FirstCallResolution", filter.IsOr)
            )
            .When(featureState.IsCausesEnabled, q =>
                q.AddReferencedEntityIntFilter(filter.Cause, "Causes.CauseId", "Causes.Cause",
                    LegacyEncoding.StringAsDoubledApostropheHtml.Encode, filter.IsOr))
            .When(featureState.IsClassesEnabled, q =>
                q.AddReferencedEntityIntFilter(filter.Class, "Classes.ClassId", "Classes.Class",
                    LegacyEncoding.StringAsDoubledApostropheHtml.Encode, filter.IsOr))
            .When(featureState.IsConfigItemsEnabled, q =>
                q.AddReferencedEntityIntFilter(filter.ConfigItem, "configItem.CIID", "configItem.CICode",
                    LegacyEncoding.StringAsDoubledApostropheHtml.Encode, filter.IsOr))
            .When(featureState.UseLocations, q =>
                q.AddReferencedEntityStringFilter(filter.Location, "Locations.LocationId", "Locations.IID", "Locations.LocationName",
                    LegacyEncoding.GreaterThanLessThanSymbols.Encode, filter.IsOr))
            .When(featureState.UseProjects, q =>
                q.AddReferencedEntityIntFilter(filter.Project, "Projects.ProjectId", "Projects.ProjectTitle",
                    LegacyEncoding.StringAsDoubledApostropheHtml.Encode, filter.IsOr))
            .When(featureState.IsDepartmentsEnabled, q =>
                q.AddReferencedEntityIntFilter(filter.ResponsibleDepartment, "ResponsibleDepartments.DepartmentId", "ResponsibleDepartments.DepartmentName",
                    LegacyEncoding.StringAsDoubledApostropheHtml.Encode, filter.IsOr))
            .When(featureState.IsSubStatusEnabled, q =>
                q.AddReferencedEntityIntFilter(filter.SubStatus, "SubStatuses.SubStatusId", "SubStatuses.SubStatus",
                    LegacyEncoding.StringAsDoubledApostropheHtml.Encode, filter.IsOr))
            .When(featureState.UseIssueSubTypes, q =>
                q.AddReferencedEntityIntFilter(filter.SubType1, "SubTypes1.IssueSubTypeID", "SubTypes1.IssueSubType",
                    LegacyEncoding.StringAsDoubledApostropheHtml.Encode, filter.IsOr))
            .When(featureState.UseIssueSubType2, q =>
                q.AddReferencedEntityIntFilter(filter.SubType2, "SubTypes2.IssueSubType2ID", "SubTypes2.IssueSubType2",
                    LegacyEncoding.StringAsDoubledApostropheHtml.Encode, filter.IsOr))
            .When(featureState.UseIssueSubType3, q =>
                q.AddReferencedEntityIntFilter(filter.SubType3, "SubTypes3.IssueSubType3ID", "SubTypes3.IssueSubType3",
                    LegacyEncoding.StringAsDoubledApostropheHtml.Encode, filter.IsOr))
            .When(featureState.UseIssueSubType4, q =>
                q.AddReferencedEntityIntFilter(filter.SubType4, "SubTypes4.IssueSubType4ID", "SubTypes4.IssueSubType4",
                    LegacyEncoding.StringAsDoubledApostropheHtml.Encode, filter.IsOr))

            .DefaultDateFilter(filter.LastActivityDate, "Issues.ActivityDate", filter.IsOr)
            .DefaultDateFilter(filter.EscalateDate, "Issues.EscalateDate", filter.IsOr)

            // Enums
            .DefaultEnumFilter(filter.SubmissionMethod, "Issues.IssueMethod", filter.IsOr)

            // Referenced entities
            .AddReferencedEntityStringFilter(filter.AssignedToUser, "AssignedToUser.UserId", "AssignedToUser.UserNbr",
                "AssignedToUser.DisplayName", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Encode, filter.IsOr)
            .AddReferencedEntityStringFilter(filter.EnteredByUser, "EnteredByUser.UserId", "EnteredByUser.UserNbr",
                "EnteredByUser.DisplayName", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Encode, filter.IsOr)
            .AddReferencedEntityStringFilter(filter.SubmittedByUser, "SubmittedByUser.UserId", "SubmittedByUser.UserNbr",
                "SubmittedByUser.DisplayName", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Encode, filter.IsOr)
            .AddReferencedEntityStringFilter(filter.ClosedBy, "ClosedBy.UserId", "ClosedBy.UserNbr",
                "ClosedBy.DisplayName", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Encode, filter.IsOr)
            .AddReferencedEntityStringFilter(filter.ReopenedBy, "ReopenedBy.UserId", "ReopenedBy.UserNbr",
                "ReopenedBy.DisplayName", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Encode, filter.IsOr)
            .AddReferencedEntityStringFilter(filter.LastActivityBy, "ActivityBy.UserId", "ActivityBy.UserNbr",
                "ActivityBy.DisplayName", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Encode, filter.IsOr)
            .AddReferencedEntityIntFilter(filter.IssueType, "IssueTypes.IssueTypeId", "IssueTypes.IssueType",
                LegacyEncoding.StringAsDoubledApostropheHtml.Encode, filter.IsOr)
            .AddReferencedEntityIntFilter(filter.IssueForm, "CustomScreens.CustomScreenID", "CustomScreens.CustomScreen",
                LegacyEncoding.StringAsDoubledApostropheHtml.Encode, filter.IsOr)
            .AddReferencedEntityIntFilter(filter.Organization, "Organizations.OrganizationId", "Organizations.OrganizationName",
                LegacyEncoding.StringAsHtml.Encode, filter.IsOr)
            .AddReferencedEntityIntFilter(filter.Priority, "Priorities.PriorityId", "Priorities.Priority",
                LegacyEncoding.StringAsDoubledApostropheHtml.Encode, filter.IsOr)
            .AddReferencedEntityIntFilter(filter.IssueTemplate, "QuickPicks.QuickPickId", "QuickPicks.QuickPickName",
                LegacyEncoding.StringAsDoubledApostropheHtml.Encode, filter.IsOr);
    }

    /// <summary>
    /// The CTEs and joins go on queryForWithsAndJoins and the conditions go on queryForWheres. A
    /// null filter returns queryForWheres unchanged and adds nothing to either query.
    /// </summary>
    private static Query AddReferencedAssetSetFilter(this Query queryForWithsAndJoins, Query queryForWheres,
        ReferencedAssetCollectionFilter? filter, bool isOr = false)
    {
        if (filter is null)
        {
            return queryForWheres;
        }

        // Counts assets per issue. The inner join to InvItems drops asset links whose item is
        // missing, so those links count toward no issue. IssueNumber is aliased to IssueNbr
        // because the shared comparison joins on that name.
        var listCountQuery = new Query("IssueAssets")
            .GroupBy(["IssueAssets.IssueNumber"])
            .Join("InvItems", "IssueAssets.AssetId", "InvItems.InvItemID", "=", "inner join")
            .SelectRaw("[IssueAssets].[IssueNumber] as [IssueNbr], Count([IssueAssets].[IssueNumber]) AS [count]");

        // isOr is also passed into this CTE, so under OR the id and name conditions match an asset
        // when either one holds. Under AND both must hold.
        var listMatchingCountQuery = listCountQuery
            .Clone()
            .DefaultIntFilter(filter.Iid, "InvItems.InvItemId", isOr)
            .DefaultStringFilter(filter.Name, "InvItems.Item", LegacyEncoding.StringAsDoubledApostropheHtml.Encode, isOr);

        // The asset filter is handed on as the collection filter, so its Type and Iid values
        // choose the match mode and threshold exactly as for the UDF collection filters.
        return queryForWheres.AddReferencedEntityIntIdCollectionFilter(queryForWithsAndJoins, listMatchingCountQuery, listCountQuery, filter, isOr);
    }

    private static string GenerateRandomCteAlias(string aliasPrefix)
    {
        // The "N" format gives 32 hex digits without hyphens, so the alias stays a plain
        // identifier, for example listCount followed by 32 hex characters.
        return aliasPrefix + Guid.NewGuid().ToString("N");
    }

    /// <summary>
    /// Gives one row per stored UDF value together with its field metadata. The inner join drops
    /// field definitions that have no data. The left join keeps non-list values, whose UDFListName
    /// and UDListID come back NULL. Used as the IssueUdfs CTE, so its column aliases must match the
    /// names referenced by BuildSubQueryForUdf and the typed UDF handlers.
    /// </summary>
    public static Query GetIssueUdfBaseQuery()
    {
        return new Query("UDFields as udf")
            .Select([
                "udid.IssueNbr",
                "udf.UDFieldsID as UdfId",
                "udid.IssueDataId as Id",
                "udf.Private as IsPrivate",
                "udf.UDFKeyID as Type",
                "udf.DisplayName",
                "udid.ValueString",
                "udid.ValueDate",
                "udid.ValueNumber",
                "udid.ValueDecimal",
                "udid.ValueYesNo",
                "udld.DisplayName AS UDFListName",
                "udld.UDListID"
            ])
            .Join("UDIssueData as udid", "udid.UDFieldsID", "udf.UDFieldsID", "=", "inner join")
            .LeftJoin("UDListData as udld", "udld.UDListID", "udid.ValueList");
    }

    /// <summary>
    /// Adds a join to a given bridge table to SQL kata query, by adding the join to the given table alias on the
    /// joinField = Issues.issueFieldName.
    /// </summary>
    /// <param name="query">The SqlKata query to add the join and select ot.</param>
    /// <param name="table">The table to join on.</param>
    /// <param name="tableAlias">The alias of the table being joined on.</param>
    /// <param name="joinField">The field on the table to compare against Issue.issueFieldName.</param>
    /// <param name="issueFieldName">The name of the field from Issues used on the comparison. Can either be a foreign
    /// id, or the id of the bridge table depending on the direction of the reference</param>
    /// <returns>The same {@link Query} passed in with an added JOIN statement.</returns>
    private static Query ReferencedEntityJoin(this Query query, string table, string tableAlias, string joinField, string issueFieldName)
    {
        // Fixes the source table of the join to Issues, so calls in this class give only the
        // joined table, its alias and the two join columns.
        return query.ReferencedEntityJoin(table, tableAlias, joinField, "Issues", issueFieldName);
    }

    private static Query JoinUser(this Query query, string userTableAlias, string issueFieldName, string outputName)
    {
        // Fixes the source table to Issues, so the user alias and output name are all that callers
        // supply.
        return query.JoinUser(userTableAlias, "Issues", issueFieldName, outputName);
    }

    private static Query JoinUserByUserNumber(this Query query, string userTableAlias, string issueFieldName, string outputName)
    {
        // Same as JoinUser above, except that it forwards to the user-number variant of the join
        // helper.
        return query.JoinUserByUserNumber(userTableAlias, "Issues", issueFieldName, outputName);
    }
}
