/*
 * Collects per-field criteria for querying quick note shares, built on FilterBase and keyed to the
 * share sort options.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.QuickNote;

public class QuickNoteShareFilter : FilterBase<QuickNoteShareSortOptions>
{
    public IntFilter Id { get; set; }
    public IntFilter QuickNoteId { get; set; }
    /// <summary>
    /// QuickNoteOwnerId has no counterpart on QuickNoteShareExisting; it matches on the shared
    /// note's owner.
    /// </summary>
    public StringFilter QuickNoteOwnerId { get; set; }
    public StringFilter QuickNoteName { get; set; }
    public IntFilter ShareWithIid { get; set; }
    public StringFilter ShareWithName { get; set; }
    public StringFilter SharedBy { get; set; }
    public StringFilter SharedByName { get; set; }
    public DateFilter SharedDate { get; set; }
    /// <summary>
    /// EntityType is an enum on the share models but an integer filter here, so criteria use the
    /// enum's numeric values.
    /// </summary>
    public IntFilter EntityType { get; set; }
}
