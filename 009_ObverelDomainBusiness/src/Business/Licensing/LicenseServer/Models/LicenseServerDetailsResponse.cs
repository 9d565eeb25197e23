/*
 * Wraps a single signed details string.
 */
namespace Obverel.Domain.Business.Licensing.LicenseServer.Models
{
    public class LicenseServerDetailsResponse
    {
        public string SignedDetails { get; set; }
    }
}
