/*
 * Request holding several sites, a new version string, a request id and a request timestamp with
 * offset.
 */
using System;
using System.Collections.Generic;

namespace Obverel.Domain.Business.Licensing.LicenseServer.Models
{
    public class LicenseServerAuthorizationRequest
    {
        public IEnumerable<LicenseServerAuthorizeSite> Sites { get; set; }
        public string NewVersion { get; set; }
        public Guid RequestId { get; set; }
        public DateTimeOffset RequestedAt { get; set; }
    }
}
