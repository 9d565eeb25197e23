/*
 * Holds a site id, an optional last-modified date, an install flag, license details and a request
 * id.
 */
using System;

namespace Obverel.Domain.Business.Licensing.LicenseServer.Models
{
    public class DetailsResponseDetails
    {
        public ulong SiteId { get; set; }
        public DateTime? LastModifiedDate { get; set; }
        public bool CanInstall { get; set; }
        public LicensingServiceLicenseDetails LicenseDetails { get; set; }
        public Guid RequestId { get; set; }
    }
}
