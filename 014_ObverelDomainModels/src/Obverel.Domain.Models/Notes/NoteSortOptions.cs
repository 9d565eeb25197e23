/*
 * Note fields available for sorting, numbered from 0 in declaration order. NoteTime, StartDate and
 * StopDate are 9 to 11.
 */
namespace Obverel.Domain.Models.Notes
{
    public enum NoteSortOptions
    {
        Id,
        IssueNumber,
        IsPrivate,
        IsDescription,
        IsRichText,
        CreatedBy,
        CreatedDate,
        ModifiedBy,
        ModifiedDate,
        NoteTime,
        StartDate,
        StopDate
    }
}
