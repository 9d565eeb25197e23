/*
 * Wraps a single signed authorization string.
 */
namespace Obverel.Domain.Business.Licensing.LicenseServer.Models
{
    public class LicenseServerAuthorizationResponse
    {
        public string SignedAuthorization { get; set; }
    }
}
