/*
 * Request listing numeric site ids with a version string, request id and timestamp.
 */
using System;
using System.Collections.Generic;

namespace Obverel.Domain.Business.Licensing.LicenseServer.Models
{
    public class LicenseServerDetailsRequest
    {
        public IEnumerable<ulong> SiteIds { get; set; }
        public string NewVersion { get; set; }
        public Guid RequestId { get; set; }
        public DateTimeOffset RequestedAt { get; set; }
    }
}
