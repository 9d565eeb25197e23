/*
 * Criteria for listing users against a quick note's sharing, built on BaseUserFilter and keyed to
 * its sort options.
 */
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.User;

namespace Obverel.Domain.Models.QuickNote;

public class QuickNoteShareWithUserFilter : BaseUserFilter<QuickNoteShareWithUserSortOptions>
{
    public IntFilter QuickNoteId { get; set; }
    public IntFilter ShareId { get; set; }
    /// <summary>
    /// A user can be matched by the text UserId or by the integer UserIid, mirroring both keys on
    /// ShareWithUser.
    /// </summary>
    public StringFilter UserId { get; set; }
    public IntFilter UserIid { get; set; }
    public StringFilter UserDisplayName { get; set; }
    public StringFilter UserIdOrDisplayName { get; set; }
    public BooleanFilter IsShared { get; set; }
}
