/*
 * Editable settings for one authentication provider: its name, sign-in button label and four
 * button colors, OAuth endpoints, scopes, client credentials, active flag and provider type.
 * SystemButtonColors carries colors as a ButtonColors object alongside the four separate color
 * strings. Properties marked null! start null until assigned.
 */
using System;
using System.Collections.Generic;

namespace Obverel.Domain.Models.AuthenticationProvider;

public class ProviderSettingsModel
{
    public Guid? Id { get; set; }
    public string Name { get; set; } = null!;
    public string? ButtonName { get; set; }
    public string ButtonBackgroundColor { get; set; } = null!;
    public string ButtonHoverBackgroundColor { get; set; } = null!;
    public string ButtonBorderColor { get; set; } = null!;
    public string ButtonTextColor { get; set; } = null!;
    public string? Domain { get; set; }
    public string? DiscoveryUrl { get; set; }
    public string? ProviderUrl { get; set; }
    public string? TokenUrl { get; set; }
    public string Scopes { get; set; } = null!;
    public string ClientId { get; set; } = null!;
    /// <summary>
    /// ClientSecret is a nullable plain string, while AuthenticationOauthApplication carries only a
    /// ClientSecretId Guid.
    /// </summary>
    public string? ClientSecret { get; set; }
    public bool Active { get; set; }
    public string ClientSecretLabel { get; set; } = null!;
    public string ClientSecretPlaceholder { get; set; } = null!;
    public ButtonColors? SystemButtonColors { get; set; }
    public ProviderType ProviderType { get; set; }
    public string? ProviderName { get; set; }

    /// <summary>
    /// Domains can hold several values next to the single Domain string; AzureInstanceType is
    /// stored as a plain int.
    /// </summary>
    public string? TenantId { get; set; }
    public int AzureInstanceType { get; set; }
    public IEnumerable<string>? Domains { get; set; }
}
