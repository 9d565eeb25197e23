/*
 * Holds two enums, each numbered from 0 by position, and the client kinds Org, Asset and Group are
 * 0 to 2.
 */
namespace Obverel.ApiV2.Site.Models.DTO.ServiceLevelAgreements
{
    public enum ServiceLevelAgreementClientTypeDTO
    {
        Org,
        Asset,
        Group
    }

    /// <summary>
    /// Twelve members run from 0 to 11, with ClientType at 3 and EndDate at 11.
    /// </summary>
    public enum ServiceLevelAgreementSortOptionsDTO
    {
        Iid,
        Id,
        ServiceLevelIid,
        ClientType,
        ClientIid,
        SeverityIid,
        CreatedByUserIid,
        CreatedDate,
        ModifiedByUserIid,
        ModifiedDate,
        StartDate,
        EndDate
    }
}
