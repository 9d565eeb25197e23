/*
 * LDAP settings sortable columns numbered 0 to 11 in declaration order; Id is 0.
 */
namespace Obverel.Domain.Models.IdentityManagement.Ldap
{
    public enum LdapSettingsSortOptions
    {
        Id,
        Server,
        Domain,
        AdminId,
        UserId,
        SearchOrder,
        UseSsl,
        SslPort,
        GcsslPort,
        PasswordId,
        ModifiedBy,
        IsActive,
    }
}
