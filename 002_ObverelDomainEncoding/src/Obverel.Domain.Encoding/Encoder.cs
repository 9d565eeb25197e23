/*
 * Pairs an encode function with its matching decode function; because the constructor is internal,
 * only code in this assembly can create instances.
 */
using System;

namespace Obverel.Domain.Encoding {
    public sealed class Encoder {
        public Func<string, string> Encode { get; }
        public Func<string, string> Decode { get; }

        internal Encoder(Func<string, string> encode, Func<string, string> decode) {
            Encode = encode;
            Decode = decode;
        }
    }
}
