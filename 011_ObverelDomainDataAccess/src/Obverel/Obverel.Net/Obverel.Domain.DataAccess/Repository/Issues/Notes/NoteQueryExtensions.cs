/*
 * Adds the standard note filter criteria to a SqlKata query, some on notes columns under alias n
 * and some on columns under alias ntq, which the caller's query must define.
 */
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.Models.Notes;
using SqlKata;

namespace Obverel.Domain.DataAccess.Repository.Issues.Notes;

internal static class NoteQueryExtensions
{
    /// <summary>
    /// No IsOr flag is passed, so each criterion uses the helpers' default combining.
    /// </summary>
    public static Query AddBaseNoteFilters(this Query query, NoteFilter filter)
        => query
            .DefaultIntFilter(filter.Id, "n.NoteID")
            .DefaultIntFilter(filter.IssueNumber, "n.IssueNbr")
            .DefaultBooleanFilter(filter.IsPrivate, "n.NotePrivate")
            .DefaultBooleanFilter(filter.IsDescription, "n.FirstNote")
            .DefaultBooleanFilter(filter.IsRichText, "n.IsRichText")
            .DefaultDateFilter(filter.CreatedDate, "n.NoteCreatedDate")
            .DefaultStringFilter(filter.CreatedBy, "n.CreatedBy")
            .DefaultDateFilter(filter.ModifiedDate, "n.NoteModifiedDate")
            .DefaultStringFilter(filter.ModifiedBy, "n.ModifiedBy")
            .DefaultFloatFilter(filter.NoteTime, "n.NoteTime");

    /// <summary>
    /// Valid only on queries that expose StartDate, StopDate and NoteText through the ntq alias.
    /// </summary>
    public static Query AddCompiledNoteFilters(this Query query, NoteFilter filter)
        => query
            .DefaultDateFilter(filter.StartDate, "ntq.StartDate")
            .DefaultDateFilter(filter.StopDate, "ntq.StopDate")
            .DefaultStringFilter(filter.NoteText, "ntq.NoteText");
}
