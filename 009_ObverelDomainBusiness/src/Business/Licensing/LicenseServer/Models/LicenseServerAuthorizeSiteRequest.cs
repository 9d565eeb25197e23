/*
 * Same request shape as the multi-site authorization request, but for one site.
 */
using System;

namespace Obverel.Domain.Business.Licensing.LicenseServer.Models
{
    public class LicenseServerAuthorizeSiteRequest
    {
        public LicenseServerAuthorizeSite Site { get; set; }
        public string NewVersion { get; set; }
        public Guid RequestId { get; set; }
        public DateTimeOffset RequestedAt { get; set; }
    }
}
