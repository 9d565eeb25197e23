/*
 * Stores a password hash together with its salt, work factor and the id of the hasher, which are
 * the values needed to hash a candidate the same way and compare the results.
 */
using System.Text.Json.Serialization;

namespace Obverel.Domain.Models.Mfa;

public class HashedPassword
{
    public HashedPassword(byte[] hash, byte[] salt, int workFactor, int hasherId)
    {
        Hash = hash;
        Salt = salt;
        WorkFactor = workFactor;
        HasherId = hasherId;
    }

    /// <summary>
    /// A parameterless constructor lets a serializer create the object and then fill its settable
    /// properties.
    /// </summary>
    public HashedPassword()
    {
    }

    public byte[] Hash { get; set; }

    public byte[] Salt { get; set; }

    public int WorkFactor { get; set; }

    public int HasherId { get; set; }
}
