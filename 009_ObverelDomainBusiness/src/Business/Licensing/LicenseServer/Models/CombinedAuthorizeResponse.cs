/*
 * Pairs a parsed AuthorizeResponseDetails with a raw token string.
 */
namespace Obverel.Domain.Business.Licensing.LicenseServer.Models
{
    public class CombinedAuthorizeResponse
    {
        public AuthorizeResponseDetails Parsed { get; set; }
        public string RawToken { get; set; }
    }
}
