/*
 * Presents a Microsoft application for viewing without any secret or certificate references: only
 * the certificate expiration date and the audit data.
 */
using Obverel.Domain.Models.Metadata;
using Obverel.Domain.Models.Translation;

namespace Obverel.Domain.Models.Microsoft;

public class ViewMicrosoftApplication
{
    public string Name { get; set; }
    public int AzureInstanceType { get; set; }
    public string TenantId { get; set; }
    public string ClientId { get; set; }
    public MicrosoftApplicationAuthMethod AuthMethod { get; set; }
    public DateTime? CertificateExpirationDate { get; set; }
    public Guid Id { get; set; }
    /// <summary>
    /// null! only silences nullable warnings; the value stays null until a caller sets it.
    /// </summary>
    public ReferencedEntity<string, int> CreatedByUser { get; set; } = null!;
    public DateTime CreatedDate { get; set; }
    public ReferencedEntity<string, int>? ModifiedByUser { get; set; }
    public DateTime? ModifiedDate { get; set; }

}
