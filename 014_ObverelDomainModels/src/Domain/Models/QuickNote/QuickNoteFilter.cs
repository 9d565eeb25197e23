/*
 * Collects per-field criteria for querying quick notes, built on FilterBase and keyed to the quick
 * note sort options, with one criterion per readable note field.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.QuickNote;

public class QuickNoteFilter : FilterBase<QuickNoteSortOptions>
{
    public IntFilter Id { get; set; }
    public StringFilter Name { get; set; }
    public StringFilter Snippet { get; set; }
    /// <summary>
    /// Type is matched as text here even though the note models hold it as an enum.
    /// </summary>
    public StringFilter Type { get; set; }
    public StringFilter OwnerId { get; set; }
    public StringFilter OwnerName { get; set; }
    public StringFilter ModifiedBy { get; set; }
    public StringFilter ModifiedByName { get; set; }
    public DateFilter ModifiedDate { get; set; }
    public DateFilter CreatedDate { get; set; }
    public BooleanFilter IsShared { get; set; }
    /// <summary>
    /// IsSharedWithMe and IsMineOrSharedWithMe match no property of QuickNoteExisting; how they
    /// select notes rests with the code that reads this filter.
    /// </summary>
    public BooleanFilter IsSharedWithMe { get; set; }
    public BooleanFilter IsMineOrSharedWithMe { get; set; }
}
