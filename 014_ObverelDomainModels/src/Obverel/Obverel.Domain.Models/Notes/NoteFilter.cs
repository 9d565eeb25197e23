/*
 * Lists the note columns that can be filtered, each by a nullable filter typed to match the
 * column, with sort options from FilterBase.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.Notes
{
    public class NoteFilter : FilterBase<NoteSortOptions>
    {
        /// <summary>
        /// Note itself has no Id; the Id is declared by its subclasses.
        /// </summary>
        public IntFilter? Id { get; set; }
        public IntFilter? IssueNumber { get; set; }
        public BooleanFilter? IsPrivate { get; set; }
        public BooleanFilter? IsDescription { get; set; }
        public BooleanFilter? IsRichText { get; set; }
        public StringFilter? CreatedBy { get; set; }
        public DateFilter? CreatedDate { get; set; }
        public StringFilter? ModifiedBy { get; set; }
        public DateFilter? ModifiedDate { get; set; }
        /// <summary>
        /// NoteTime is a double on Note and is filtered with a FloatFilter.
        /// </summary>
        public FloatFilter? NoteTime { get; set; }
        public DateFilter? StartDate { get; set; }
        public DateFilter? StopDate { get; set; }
        public StringFilter? NoteText { get; set; }
    }
}
