/*
 * Authentication provider fields available for sorting, numbered from 0 in declaration order.
 * These include the four button styling fields, values 4 to 7, and audit fields for creator and
 * modifier by Id, name and date.
 */
namespace Obverel.Domain.Models.OAuth
{
    public enum AuthenticationProviderSortOptions
    {
        Id,
        Name,
        IsActive,
        Domain,
        ButtonName,
        ButtonBackgroundColor,
        ButtonHoverBackgroundColor,
        ButtonBorderColor,
        ButtonTextColor,
        ClientId,
        ProviderType,
        CreatedByUserId,
        CreatedByUserName,
        CreatedDate,
        ModifiedByUserId,
        ModifiedByUserName,
        ModifiedDate
    }
}
