/*
 * Describes one site by string id, old version, license key and an optional token.
 */
using System;

namespace Obverel.Domain.Business.Licensing.LicenseServer.Models
{
    public class LicenseServerAuthorizeSite
    {
        public string SiteId { get; set; }
        public string OldVersion { get; set; }
        public string LicenseKey { get; set; }
        public Guid? Token { get; set; }
    }
}
