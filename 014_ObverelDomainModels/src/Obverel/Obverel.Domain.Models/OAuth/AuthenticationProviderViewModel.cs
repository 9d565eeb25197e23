/*
 * Defines the shapes of an authentication provider. These are a view for display, an internal view
 * that adds Guid references to secret and certificate material, create and update requests, and a
 * save row. Only the create and update requests carry the client secret as a plain value; the view
 * types hold references or nothing. The update request adds Id and declares the button and domain
 * strings non-nullable, whereas the create request marks them nullable.
 */
using Obverel.Domain.Models.Microsoft;

namespace Obverel.Domain.Models.OAuth;

/// <summary>
/// Adds the secret and certificate reference ids here, which keeps them off the base view type.
/// </summary>
public class ViewAuthenticationProviderInternal : ViewAuthenticationProvider
{
    public Guid? ClientSecretId { get; set; }
    public Guid? CertificateId { get; set; }
    public Guid? CertificatePasswordId { get; set; }
}

public class ViewAuthenticationProvider
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    public bool IsActive { get; set; }
    public string ButtonName { get; set; }
    public string ButtonBackgroundColor { get; set; }
    public string ButtonHoverBackgroundColor { get; set; }
    public string ButtonBorderColor { get; set; }
    public string ButtonTextColor { get; set; }
    public string Domain { get; set; }
    public AuthenticationProvider.ProviderType ProviderType { get; set; }
    public string ClientId { get; set; }
    public Guid ApplicationId { get; set; }
    /// <summary>
    /// Audit users are referenced entities with string ids; ModifiedBy and ModifiedDate are not
    /// nullable here.
    /// </summary>
    public ReferencedEntityStringId CreatedBy { get; set; }
    public DateTime CreatedDate { get; set; }
    public ReferencedEntityStringId ModifiedBy { get; set; }
    public DateTime ModifiedDate { get; set; }
    
    /// <summary>
    /// The endpoint, scope and tenant strings from here on are nullable, unlike the identity and
    /// styling fields above.
    /// </summary>
    public string? ProviderUrl { get; set; }
    public string? DiscoveryUrl { get; set; }
    public string? TokenUrl { get; set; }
    public string? Scopes { get; set; }
    public string? TenantId { get; set; }
    public int AzureInstanceType { get; set; }
    public MicrosoftApplicationAuthMethod O365AuthMethod { get; set; }
}

public class CreateAuthenticationProviderRequest
{
    public bool IsActive { get; set; }
    public string? ButtonName { get; set; }
    public string? ButtonBackgroundColor { get; set; }
    public string? ButtonHoverBackgroundColor { get; set; }
    public string? ButtonBorderColor { get; set; }
    public string? ButtonTextColor { get; set; }
    public string? Domain { get; set; }
    public AuthenticationProvider.ProviderType ProviderType { get; set; }
    public string Name { get; set; }
    public string ClientId { get; set; }
    /// <summary>
    /// The client secret as entered; neither view type returns it.
    /// </summary>
    public string ClientSecret { get; set; }
    public string ProviderUrl { get; set; }
    public string DiscoveryUrl { get; set; }
    public string TokenUrl { get; set; }
    public string Scopes { get; set; }
    /// <summary>
    /// Nullable here, while both view types expose a non-nullable ApplicationId.
    /// </summary>
    public Guid? ApplicationId { get; set; }
}

/// <summary>
/// Has the same fields as the create request plus Id.
/// </summary>
public class UpdateAuthenticationProviderRequest
{
    public Guid Id { get; set; }
    public bool IsActive { get; set; }
    public string ButtonName { get; set; }
    public string ButtonBackgroundColor { get; set; }
    public string ButtonHoverBackgroundColor { get; set; }
    public string ButtonBorderColor { get; set; }
    public string ButtonTextColor { get; set; }
    public string Domain { get; set; }
    public AuthenticationProvider.ProviderType ProviderType { get; set; }
    public string Name { get; set; }
    public string ClientId { get; set; }
    public string ClientSecret { get; set; }
    public string ProviderUrl { get; set; }
    public string DiscoveryUrl { get; set; }
    public string TokenUrl { get; set; }
    public string Scopes { get; set; }
    public Guid? ApplicationId { get; set; }
}

/// <summary>
/// Carries the id, activation flag, button styling, domain, provider type and application id, but
/// no name, client id, secret or endpoint fields.
/// </summary>
public class SaveAuthenticationProviderRow
{
    public Guid Id { get; set; }
    public bool IsActive { get; set; }
    public string ButtonName { get; set; }
    public string ButtonBackgroundColor { get; set; }
    public string ButtonHoverBackgroundColor { get; set; }
    public string ButtonBorderColor { get; set; }
    public string ButtonTextColor { get; set; }
    public string Domain { get; set; }
    public AuthenticationProvider.ProviderType ProviderType { get; set; }
    public Guid? ApplicationId { get; set; }
}
