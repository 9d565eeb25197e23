/*
 * Builds SqlKata queries that return issue notes from three chained common table expressions:
 * allNotes takes the head row of each note, allNotesMore adds its continuation rows, and
 * finalNotes unions the two. GetDescriptionQuery and GetAllNotesQuery only fix arguments for
 * GetNotesQuery, which selects from finalNotes and orders by NoteMoreDisplayOrder.
 */
using Obverel.Domain.DataAccess.ExtensionMethods;
using SqlKata;

namespace Obverel.Domain.DataAccess.QueryBuilder.Issues;

public static class IssueNotesQueryBuilder
{
    public static Query GetDescriptionQuery(ICollection<int> issueNumbers)
    {
        // Passing true keeps only notes whose FirstNote column is true; an empty issueNumbers list
        // adds no issue restriction.
        return GetNotesQuery(issueNumbers, true);
    }

    public static Query GetAllNotesQuery(bool isFirstNote = false)
    {
        // The empty list makes the When step skip its WhereIn, so notes of every issue are
        // returned.
        return GetNotesQuery([], isFirstNote);
    }

    public static Query GetNotesQuery(ICollection<int> issueNumbers, bool isFirstNote = false)
    {
        return new Query("finalNotes")
            .Select("*")
            .OrderBy(nameof(IssueNoteProperties.NoteMoreDisplayOrder))
            .GetNotesBaseQuery(issueNumbers, isFirstNote);
    }

    public static Query GetNotesBaseQuery(this Query query, ICollection<int> issueNumbers, bool isFirstNote = false)
    {
        // The CTEs must be added in this order, since allNotesMore joins allNotes and finalNotes
        // reads both. Head rows get display order 0 and continuation rows keep their own
        // DisplayOrder; Union compiles to UNION, which drops duplicate rows. Example: issueNumbers
        // [5, 9] adds IssueNbr IN (5, 9) to allNotes.
        return query.With(
                "allNotes",
                q =>
                    q.From("Notes")
                        .Select("IssueNbr", "NoteId", "NoteText")
                        .Where(nameof(IssueNoteProperties.FirstNote), isFirstNote)
                        .When(issueNumbers.Any(), qi => qi.WhereIn(nameof(IssueNoteProperties.IssueNbr), issueNumbers))
            )
            .With(
                "allNotesMore",
                q =>
                    q.From("NotesMore AS nm")
                        .Select("nm.{NoteId,NoteText,DisplayOrder}", "an.IssueNbr")
                        .Join("allNotes AS an", "an.NoteId", "nm.NoteId", type: "inner join")
            )
            .With(
                "finalNotes",
                q =>
                    q.From("allNotes AS an")
                        .Select("an.{IssueNbr, NoteId, NoteText}")
                        .SelectRaw($"0 AS {nameof(IssueNoteProperties.NoteMoreDisplayOrder)}")
                        .Union(
                            q2 =>
                                q2.From("allNotesMore AS anm")
                                    .Select($"anm.{{{nameof(IssueNoteProperties.IssueNbr)}, {nameof(IssueNoteProperties.NoteId)}, {nameof(IssueNoteProperties.NoteText)}}}", $"anm.{nameof(IssueNoteProperties.DisplayOrder)} AS {nameof(IssueNoteProperties.NoteMoreDisplayOrder)}")
                        )
            );
    }
}
