/*
 * Generic envelope pairing a data payload of type T with a list of Information entries.
 */
using System.Collections.Generic;

namespace Obverel.Domain.Business.Licensing.LicenseServer.Models
{
    public class LicensingServiceResponse<T>
    {
        public T Data { get; set; }
        public IList<Information> Information { get; set; }
    }
}
