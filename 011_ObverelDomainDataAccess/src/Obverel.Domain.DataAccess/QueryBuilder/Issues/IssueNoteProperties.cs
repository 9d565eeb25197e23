namespace Obverel.Domain.DataAccess.QueryBuilder.Issues;

/// <summary>
/// Columns of the issue notes ([Notes] / [NotesMore]) that <see cref="IssueNotesQueryBuilder"/> selects and orders by.
/// </summary>
internal static class IssueNoteProperties
{
    /// <summary>
    /// Each value is its member name through nameof, so renaming a member also renames the column
    /// used in the SQL.
    /// </summary>
    public const string IssueNbr = nameof(IssueNbr);
    public const string NoteId = nameof(NoteId);
    public const string NoteText = nameof(NoteText);
    public const string FirstNote = nameof(FirstNote);
    public const string DisplayOrder = nameof(DisplayOrder);
    public const string NoteMoreDisplayOrder = nameof(NoteMoreDisplayOrder);
}
