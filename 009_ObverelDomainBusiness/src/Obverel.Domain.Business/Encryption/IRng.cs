/*
 * Returns an array holding the requested count of random bytes.
 */
namespace Obverel.Domain.Business.Encryption;

public interface IRng
{
    byte[] NextBytes(int count);
}
