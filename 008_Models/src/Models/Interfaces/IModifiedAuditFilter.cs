/*
 * Mirrors the modification audit fields as integer and date-time filter criteria, so queries can
 * match on them.
 */
using Obverel.ApiV2.Site.Models.DTO.FieldFilters;

namespace Obverel.ApiV2.Site.Models.Interfaces
{
    public interface IModifiedAuditFilter
    {
        IntCriteriaDTO ModifiedByUserIid { get; set; }

        DateTimeCriteriaDTO ModifiedDate { get; set; }
    }
}
