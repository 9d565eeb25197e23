/*
 * Fields that Microsoft application lists sort by, numbered from 0 in declaration order. The
 * creator and modifier each have Id, Iid and name variants, so inserting a member shifts every
 * later value.
 */
namespace Obverel.Domain.Models.Microsoft
{
    public enum MicrosoftApplicationSortOptions
    {
        Name,
        AzureInstanceTypeName,
        CertificateExpiration,
        AuthMethod,
        CreatedByUserId,
        CreatedByUserIid,
        CreatedByUserName,
        CreatedDate,
        ModifiedByUserId,
        ModifiedByUserName,
        ModifiedByUserIid,
        ModifiedDate
    }
}
