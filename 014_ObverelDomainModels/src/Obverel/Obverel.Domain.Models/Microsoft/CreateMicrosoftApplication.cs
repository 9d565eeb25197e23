/*
 * Carries the input for creating a Microsoft application: name, Azure instance type, tenant and
 * client ids, an auth method, and either an optional client secret or optional certificate
 * details, including a certificate stream.
 */
namespace Obverel.Domain.Models.Microsoft;

public class CreateMicrosoftApplication
{
    public string Name { get; set; }
    public int AzureInstanceType { get; set; }
    public string TenantId { get; set; }
    public string ClientId { get; set; }
    public string? ClientSecret { get; set; }
    public string? CertificatePassword { get; set; }
    public MicrosoftApplicationAuthMethod AuthMethod { get; set; }
    public bool ShouldCreateCertificate { get; set; }
    public string? CertificateFileName { get; set; }
    public int CertificateSize { get; set; }
    public Stream? Certificate { get; set; }    
}
