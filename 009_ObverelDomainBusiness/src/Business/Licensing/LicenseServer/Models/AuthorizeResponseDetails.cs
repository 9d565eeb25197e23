/*
 * Holds a license key, a token and a request id as plain settable properties.
 */
using System;

namespace Obverel.Domain.Business.Licensing.LicenseServer.Models
{
    public class AuthorizeResponseDetails
    {
        public string LicenseKey { get; set; }
        public Guid Token { get; set; }
        public Guid RequestId { get; set; }
    }
}
