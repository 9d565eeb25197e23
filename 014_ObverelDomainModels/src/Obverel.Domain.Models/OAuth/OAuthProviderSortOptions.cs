/*
 * OAuth provider sort fields, numbered from 0; ModifiedDate is 5.
 */
namespace Obverel.Domain.Models.OAuth
{
    public enum OAuthProviderSortOptions
    {
        Id,
        Name,
        ClientId,
        AuthenticationProviderTypeId,
        ModifiedBy,
        ModifiedDate
    }
}
