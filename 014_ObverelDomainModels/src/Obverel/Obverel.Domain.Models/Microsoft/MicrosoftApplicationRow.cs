/*
 * Mirrors a stored Microsoft application. The client secret, the certificate and the certificate
 * password appear only as optional Guid references, alongside the certificate expiration and audit
 * data for creation and modification.
 */
namespace Obverel.Domain.Models.Microsoft;

public class MicrosoftApplicationRow
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    public int AzureInstanceType { get; set; }
    public string TenantId { get; set; }
    public string ClientId { get; set; }
    public MicrosoftApplicationAuthMethod AuthMethod { get; set; }
    public Guid? ClientSecretId { get; set; }
    public Guid? CertificateId { get; set; }
    public Guid? CertificatePasswordId { get; set; }
    public DateTime? CertificateExpirationUtc { get; set; }
    public ReferencedEntity<string, int> CreatedByUser { get; set; }
    public DateTime CreatedDate { get; set; }
    /// <summary>
    /// ModifiedByUser and ModifiedDate are nullable, while the creation pair is not.
    /// </summary>
    public ReferencedEntity<string, int>? ModifiedByUser { get; set; }
    public DateTime? ModifiedDate { get; set; }
}
