/*
 * Holds a stored record of raw data bytes with their salt, an integer method code, a creation time
 * and a Guid key; every property is settable.
 */
using System;

namespace Obverel.Domain.Models.ProtectedData
{
    public class ProtectedData
    {
        public Guid Id { get; set; }
        public byte[] Data { get; set; }
        public byte[] Salt { get; set; }
        public int Method { get; set; }
        public DateTime CreatedDate { get; set; }
    }
}
