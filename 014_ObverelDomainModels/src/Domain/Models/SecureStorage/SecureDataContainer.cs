/*
 * An immutable counterpart to ProtectedData with the same five values, each set once through the
 * constructor and then read-only.
 */
using System;

namespace Obverel.Domain.Models.SecureStorage
{
    public class SecureDataContainer
    {
        /// <summary>
        /// Stores the arrays it is given without copying them, so later changes to a caller's array
        /// show through Data and Salt.
        /// </summary>
        public SecureDataContainer(Guid id, byte[] data, byte[] salt, int method, DateTime createdDate)
        {
            Id = id;
            Data = data;
            Salt = salt;
            Method = method;
            CreatedDate = createdDate;
        }

        public Guid Id { get; }
        public byte[] Data { get; }
        public byte[] Salt { get; }
        public int Method { get; }
        public DateTime CreatedDate { get; }
    }
}
