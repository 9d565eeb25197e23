/*
 * Settable data for an OAuth client: provider name, client id, and Guid ids for its secret and
 * optional refresh token.
 */
using System;

namespace Obverel.Services.Email.Incoming.Common.Models
{
  public class OAuthProvider
  {
    public OAuthProvider() { }

    public string Name { get; set; }
    public string ClientId { get; set; }
    public Guid ClientSecretId { get; set; }
    public Guid? RefreshTokenId { get; set; }
  }
}
