/*
 * Request holding a site id, an application URL, a token string and an expiration time.
 */
using System;

namespace Obverel.Domain.Business.Licensing.LicenseServer.Models
{
    public class LicenseServerSupportUserRequest
    {
        public string SiteId { get; set; }
        public string ApplicationUrl { get; set; }
        public string Token { get; set; }
        public DateTime ExpirationDateUtc { get; set; }
    }
}
