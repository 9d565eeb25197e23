/*
 * Mirrors the creation audit fields as integer and date-time filter criteria, so queries can match
 * on them.
 */
using Obverel.ApiV2.Site.Models.DTO.FieldFilters;

namespace Obverel.ApiV2.Site.Models.Interfaces
{
    public interface ICreatedAuditFilter
    {
        IntCriteriaDTO CreatedByUserIid { get; set; }

        DateTimeCriteriaDTO CreatedDate { get; set; }
    }
}
