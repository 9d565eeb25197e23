/*
 * Collects per-field criteria for querying quick note attachments, built on UnpagedFilterBase and
 * keyed to the attachment sort options.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.QuickNote;

public class QuickNoteAttachmentFilter : UnpagedFilterBase<QuickNoteAttachmentSortOptions>
{
    public IntFilter Id { get; set; }
    public IntFilter QuickNoteId { get; set; }
    /// <summary>
    /// Matching is on OrigFileName; the stored FileName has no criterion in this filter.
    /// </summary>
    public StringFilter OrigFileName { get; set; }
    public StringFilter CreatedBy { get; set; }
    public DateFilter CreatedDate { get; set; }
    public BooleanFilter IsPrivate { get; set; }
}
