/*
 * Id is 0 here, not Iid, and ContractName is last at 3.
 */
namespace Obverel.ApiV2.Site.Models.DTO.Organizations.Contracts
{
    public enum OrganizationContractSortOptionsDTO
    {
        Id,
        OrganizationId,
        BeginDate,
        ContractName
    }
}
