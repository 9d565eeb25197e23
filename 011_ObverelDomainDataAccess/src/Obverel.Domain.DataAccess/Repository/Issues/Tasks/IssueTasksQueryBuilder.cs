/*
 * Builds SqlKata queries that read issue tasks. A base query selects IssuesTasks columns under
 * model-friendly aliases and joins the user, task group and sub-status tables.
 * AddFiltersAndOptionalJoins then applies an issue-task filter through AddAdvancedFilter, which
 * calls back into a local function for each filter level. That function adds the Notes join only
 * when the time-note text is filtered, then the plain column filters. The filters refer to the
 * join aliases set up in the base query, so they expect a query built from
 * GetIssuesTasksBaseQuery.
 */
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.Encoding;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Issue.Tasks;
using SqlKata;

// ReSharper disable ReplaceWithStringIsNullOrEmpty

namespace Obverel.Domain.DataAccess.Repository.Issues.Tasks;

public static class IssueTasksQueryBuilder
{
    /// <summary>
    /// Each Yes/No/NA task-group and sub-status column is joined to its own aliased copy of
    /// TaskGroups or SubStatus, so the three references can be selected and filtered on their own.
    /// AssignedToIid is joined by user number, while AssignedBy and CompletedBy use JoinUser. The
    /// aliases given here, such as "TaskGroupOnYes" and "AssignedByUser", are the names
    /// AddSimpleFilter uses in its conditions.
    /// </summary>
    public static Query GetIssuesTasksBaseQuery(IssueTaskRootFilter filter)
    {
        return new Query("IssuesTasks AS IT")
            .Select("IT.IssuesTasksID AS Iid", "IT.IssueNbr AS IssueNumber", "IT.TaskId AS PredefinedTaskIid",
                "IT.AssignedDate",
                "IT.CompletedDate", "IT.TextTask AS Text", "IT.Note", "IT.DueDate", "IT.DisplayOrder",
                "IT.DependencyOrder",
                "IT.TimeNoteID AS TimeNoteIid", "IT.TaskType", "IT.Response", "IT.CancelOnYes", "IT.CancelOnNo",
                "IT.CancelOnNA", "IT.CloseOnYes", "IT.CloseOnNo", "IT.CloseOnNA")
            .ReferencedEntitySelect("TaskGroupOnYes", "TaskGroupDesc", "TaskGroupID", "TaskGroupOnYes")
            .ReferencedEntitySelect("TaskGroupOnNo", "TaskGroupDesc", "TaskGroupID", "TaskGroupOnNo")
            .ReferencedEntitySelect("TaskGroupOnNA", "TaskGroupDesc", "TaskGroupID", "TaskGroupOnNA")
            .ReferencedEntitySelect("SubStatusOnYes", "SubStatus", "SubStatusID", "SubStatusOnYes")
            .ReferencedEntitySelect("SubStatusOnNo", "SubStatus", "SubStatusID", "SubStatusOnNo")
            .ReferencedEntitySelect("SubStatusOnNA", "SubStatus", "SubStatusID", "SubStatusOnNA")
            .JoinUser("AssignedByUser", "IT", "AssignedBy", "AssignedByUser")
            .JoinUserByUserNumber("AssignedToUser", "IT", "AssignedToIid", "AssignedToUser")
            .JoinUser("CompletedByUser", "IT", "CompletedBy", "CompletedByUser")
            .ReferencedEntityJoin("TaskGroups", "TaskGroupOnYes", "TaskGroupID", "IT", "TaskGroupOnYes")
            .ReferencedEntityJoin("TaskGroups", "TaskGroupOnNo", "TaskGroupID", "IT", "TaskGroupOnNo")
            .ReferencedEntityJoin("TaskGroups", "TaskGroupOnNA", "TaskGroupID", "IT", "TaskGroupOnNA")
            .ReferencedEntityJoin("SubStatus", "SubStatusOnYes", "SubStatusID", "IT", "SubStatusOnYes")
            .ReferencedEntityJoin("SubStatus", "SubStatusOnNo", "SubStatusID", "IT", "SubStatusOnNo")
            .ReferencedEntityJoin("SubStatus", "SubStatusOnNA", "SubStatusID", "IT", "SubStatusOnNA");
    }

    // These 'Join Flags' are used to prevent duplicate inner/left joins in the query.
    [Flags]
    private enum JoinFlags
    {
        /// <summary>
        /// Its value is used both as a bit tested in joinsToInclude and as the key into
        /// _joinInformation.
        /// </summary>
        TimeNoteText = 1 << 1
    }

    /// <summary>
    /// Describes one optional left join: the aliased table, the two fields compared in the ON
    /// clause, and the extra columns to add to the select once the join is in place.
    /// </summary>
    private class JoinInfo(
        string table,
        string leftField,
        string rightField,
        string[] additionalColumns)
    {
        public string Table { get; set; } = table;

        public string LeftField { get; set; } = leftField;

        public string RightField { get; set; } = rightField;

        public string[] AdditionalColumns { get; set; } = additionalColumns;
    }

    /// <summary>
    /// The only entry left-joins Notes as TimeNote on IT.TimeNoteID = TimeNote.NoteID and exposes
    /// NoteText as TimeNoteText; a flag with no entry here adds no join.
    /// </summary>
    private static readonly Dictionary<JoinFlags, JoinInfo> _joinInformation = new()
    {
        {
            JoinFlags.TimeNoteText, new JoinInfo("Notes AS TimeNote", "IT.TimeNoteID", "TimeNote.NoteID",
                ["TimeNote.NoteText AS TimeNoteText"])
        }
    };

    /// <summary>
    /// The real work is done by the local functions below, which AddAdvancedFilter calls for
    /// baseFilter.
    /// </summary>
    public static Query AddFiltersAndOptionalJoins(this Query query, ICollection<Sort<IssueTaskSortOptions>>? sorts,
        IssueTaskFilter? baseFilter)
    {
        // Captured by both local functions, so every filter level sees the same set of joins,
        // which IncludeJoinIfNeeded checks before joining.
        JoinFlags joinsToInclude = 0;

        return query
            .AddAdvancedFilter(baseFilter, AddSubFilterAndOptionalJoins);

        // For one filter level, a TimeNoteText condition first makes sure the Notes join exists,
        // so TimeNote.NoteText can be resolved. It then matches that column, using the
        // doubled-apostrophe HTML encoder, before the plain column filters are added.
        Query AddSubFilterAndOptionalJoins(Query subQuery, IssueTaskFilter? filter, Query rootQuery)
        {
            // The join and the TimeNote.NoteText condition are both added to subQuery itself, so
            // the column is joined in on the same query that filters on it.
            subQuery = subQuery
                .When(filter.TimeNoteText != null, q => IncludeJoinIfNeeded(q, JoinFlags.TimeNoteText)
                    .DefaultStringFilter(filter.TimeNoteText, "TimeNote.NoteText", LegacyEncoding.StringAsDoubledApostropheHtml.Encode, filter.IsOr))
                .AddSimpleFilter(filter);

            return subQuery;
        }

        // Adds the left join and its extra select columns for joinFlag when _joinInformation has
        // an entry for it; otherwise subQuery is returned unchanged.
        Query IncludeJoinIfNeeded(Query subQuery, JoinFlags joinFlag)
        {
            if (joinsToInclude.HasFlag(joinFlag))
                return query;

            if (_joinInformation.TryGetValue(joinFlag, out var joinInfo))
                return subQuery
                    .LeftJoin(joinInfo.Table, joinInfo.LeftField, joinInfo.RightField)
                    .Select(joinInfo.AdditionalColumns);

            return subQuery;
        }
    }

    /// <summary>
    ///     Adds the simple filters, filters that simply map a database field to a value
    /// </summary>
    /// <param name="subQuery">The Query</param>
    /// <param name="filter">The Filters</param>
    /// <returns>The Query with the added filters</returns>
    private static Query AddSimpleFilter(
        this Query subQuery,
        IssueTaskFilter? filter)
    {
        // The Default* filters map one filter property to one IT column, joined with AND or OR
        // according to filter.IsOr. Text and Note pass no encoder, unlike TimeNoteText. User
        // filters match on UserID, UserNbr or DisplayName through the joined user aliases, with an
        // HTML encoder that leaves apostrophes alone and encodes brackets. Task-group and
        // sub-status filters match the joined ID or description columns.
        return subQuery
            .DefaultIntFilter(filter.Iid, "IT.IssuesTasksID", filter.IsOr)
            .DefaultIntFilter(filter.IssueNumber, "IT.IssueNbr", filter.IsOr)
            .DefaultIntFilter(filter.PredefinedTaskIid, "IT.TaskID", filter.IsOr)
            .DefaultIntFilter(filter.TimeNoteIid, "IT.TimeNoteID", filter.IsOr)
            .DefaultIntFilter(filter.DisplayOrder, "IT.DisplayOrder", filter.IsOr)
            .DefaultDateFilter(filter.AssignedDate, "IT.AssignedDate", filter.IsOr)
            .DefaultDateFilter(filter.CompletedDate, "IT.CompletedDate", filter.IsOr)
            .DefaultDateFilter(filter.DueDate, "IT.DueDate", filter.IsOr)
            .DefaultStringFilter(filter.Text, "IT.TextTask", isOr: filter.IsOr)
            .DefaultStringFilter(filter.Note, "IT.Note", isOr: filter.IsOr)
            .DefaultFloatFilter(filter.DependencyOrder, "IT.DependencyOrder", filter.IsOr)
            .DefaultEnumTextFilter(filter.TaskType, "IT.TaskType", filter.IsOr)
            .DefaultEnumTextFilter(filter.Response, "IT.Response", filter.IsOr)
            .DefaultBooleanFilter(filter.CancelOnYes, "IT.CancelOnYes", filter.IsOr)
            .DefaultBooleanFilter(filter.CancelOnNo, "IT.CancelOnNo", filter.IsOr)
            .DefaultBooleanFilter(filter.CancelOnNA, "IT.CancelOnNA", filter.IsOr)
            .DefaultBooleanFilter(filter.CloseOnYes, "IT.CloseOnYes", filter.IsOr)
            .DefaultBooleanFilter(filter.CloseOnNo, "IT.CloseOnNo", filter.IsOr)
            .DefaultBooleanFilter(filter.CloseOnNA, "IT.CloseOnNA", filter.IsOr)
            .AddReferencedEntityStringFilter(filter.AssignedByUser, "AssignedByUser.UserID", "AssignedByUser.UserNbr",
                "AssignedByUser.DisplayName", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Encode,
                filter.IsOr)
            .AddReferencedEntityStringFilter(filter.AssignedToUser, "AssignedToUser.UserID", "AssignedToUser.UserNbr",
                "AssignedToUser.DisplayName", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Encode,
                filter.IsOr)
            .AddReferencedEntityStringFilter(filter.CompletedByUser, "CompletedByUser.UserID", "CompletedByUser.UserNbr",
                "CompletedByUser.DisplayName", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Encode,
                filter.IsOr)
            .AddReferencedEntityIntFilter(filter.TaskGroupOnYes, "TaskGroupOnYes.TaskGroupID", "TaskGroupOnYes.TaskGroupDesc",
                LegacyEncoding.StringAsDoubledApostropheHtml.Encode, filter.IsOr)
            .AddReferencedEntityIntFilter(filter.TaskGroupOnNo, "TaskGroupOnNo.TaskGroupID", "TaskGroupOnNo.TaskGroupDesc",
                LegacyEncoding.StringAsDoubledApostropheHtml.Encode, filter.IsOr)
            .AddReferencedEntityIntFilter(filter.TaskGroupOnNA, "TaskGroupOnNA.TaskGroupID", "TaskGroupOnNA.TaskGroupDesc",
                LegacyEncoding.StringAsDoubledApostropheHtml.Encode, filter.IsOr)
            .AddReferencedEntityIntFilter(filter.SubStatusOnYes, "SubStatusOnYes.SubStatusID", "SubStatusOnYes.SubStatus",
                LegacyEncoding.StringAsDoubledApostropheHtml.Encode, filter.IsOr)
            .AddReferencedEntityIntFilter(filter.SubStatusOnNo, "SubStatusOnNo.SubStatusID", "SubStatusOnNo.SubStatus",
                LegacyEncoding.StringAsDoubledApostropheHtml.Encode, filter.IsOr)
            .AddReferencedEntityIntFilter(filter.SubStatusOnNA, "SubStatusOnNA.SubStatusID", "SubStatusOnNA.SubStatus",
                LegacyEncoding.StringAsDoubledApostropheHtml.Encode, filter.IsOr);
    }
}
