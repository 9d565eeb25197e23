/*
 * LDAP connection settings: server, domain, account ids, search order, SSL options and a
 * PasswordId Guid, plus the modifier and an active flag.
 */
namespace Obverel.Domain.Models.IdentityManagement.Ldap;

public class LdapSettings
{
    /// <summary>
    /// Read-only alias that always returns Id.
    /// </summary>
    public int Iid => Id;
    public int Id { get; set; }
    public string? Server { get; set; }
    public string? Domain { get; set; }
    public string? AdminId { get; set; }
    public string? UserId { get; set; }
    public double? SearchOrder { get; set; }
    public bool? UseSsl { get; set; }
    public int? SslPort { get; set; }
    public int? GcsslPort { get; set; }
    public Guid? PasswordId { get; set; }
    public ReferencedEntityStringId ModifiedBy { get; set; }
    public bool IsActive { get; set; }
}
