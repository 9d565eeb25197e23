/*
 * Twelve members are numbered 0 to 11, with Type at 3, and Iid at 0 is the default.
 */
using System;

namespace Obverel.ApiV2.Site.Models.DTO.Tasks
{
    public enum TaskSortOptionsDTO
    {
        Iid,
        Id,
        Name,
        Type,
        DisplayOrder,
        IsActive,
        CreatedBy,
        CreatedByUserIid,
        CreatedDate,
        ModifiedBy,
        ModifiedByUserIid,
        ModifiedDate,
    }
}
