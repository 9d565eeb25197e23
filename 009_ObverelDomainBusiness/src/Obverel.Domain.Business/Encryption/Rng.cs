/*
 * Supplies random bytes from Inferno's CryptoRandom, one instance per Rng, reused by every
 * NextBytes call.
 */
using SecurityDriven.Inferno;
using System.Text;


namespace Obverel.Domain.Business.Encryption
{
    public class Rng : IRng
    {
        private readonly CryptoRandom _cryptoRandom;
        public Rng() { _cryptoRandom = new CryptoRandom(); }
        public byte[] NextBytes(int count) => _cryptoRandom.NextBytes(count);
    }
}
