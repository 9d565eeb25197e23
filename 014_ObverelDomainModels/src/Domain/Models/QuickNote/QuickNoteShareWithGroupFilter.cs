/*
 * Criteria for listing groups against a quick note's sharing, built on BaseGroupFilter and keyed
 * to its sort options.
 */
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Group;

namespace Obverel.Domain.Models.QuickNote;

public class QuickNoteShareWithGroupFilter : BaseGroupFilter<QuickNoteShareWithGroupSortOptions>
{
    public IntFilter QuickNoteId { get; set; }
    public IntFilter ShareId { get; set; }
    public StringFilter GroupId { get; set; }
    public StringFilter GroupDisplayName { get; set; }
    /// <summary>
    /// Takes one text criterion aimed at either the group id or its display name.
    /// </summary>
    public StringFilter GroupIdOrDisplayName { get; set; }
    public BooleanFilter IsShared { get; set; }
}
