/*
 * Multi-select list item sortable columns numbered 0 to 5; Id is the default.
 */
using System.Collections.Generic;

namespace Obverel.Domain.Models.Issue.UserDefined.List
{
    public enum MultiSelectListItemSortOption
    {
        Id,
        FieldId,
        DisplayName,
        DisplayOrder,
        EntityId,
        IsSelected
    }
}
