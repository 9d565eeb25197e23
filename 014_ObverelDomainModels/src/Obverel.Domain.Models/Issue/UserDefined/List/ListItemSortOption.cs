using System.Collections.Generic;

namespace Obverel.Domain.Models.Issue.UserDefined.List
{
    public enum ListItemSortOption
    {
        /// <summary>
        /// UDFieldsID is 0 and the default. Hierarchy, below the note, takes its own value, 10.
        /// </summary>
        UDFieldsID,
        FieldId,
        DisplayName,
        DisplayOrder,
        Active,
        ReferenceNumber,
        CreatedBy,
        CreatedDate,
        ModifiedBy,
        ModifiedDate,

        // Names the other parts use for this enum.
        Hierarchy,
    }
}
