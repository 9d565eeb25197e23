/*
 * OAuth application settings for an authentication provider: its endpoint URLs, scopes, client id,
 * and a ClientSecretId Guid in place of a secret string. The nullable URL properties start null,
 * and so do Name, Scopes and ClientId until they are assigned.
 */
using System;

namespace Obverel.Domain.Models.AuthenticationProvider;

public class AuthenticationOauthApplication
{
    public Guid? Id { get; set; }
    public string Name { get; set; } = null!;
    public string? ProviderUrl { get; set; } = null!;
    public string? DiscoveryUrl { get; set; } = null!;
    public string? TokenUrl { get; set; } = null!;
    public string Scopes { get; set; } = null!;
    public string ClientId { get; set; } = null!;
    public Guid ClientSecretId { get; set; }
}
