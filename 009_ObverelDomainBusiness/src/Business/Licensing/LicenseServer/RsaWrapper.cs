/*
 * Moves RSA keys between RSACryptoServiceProvider objects and text. Import wraps a Base64 body in
 * PEM headers, parses it with BouncyCastle and copies the modulus and exponent into a new
 * provider. Both exports build DER by hand. Each nested structure goes to its own MemoryStream
 * first so its length is known, then EncodeLength and EncodeIntegerBigEndian write the
 * tag-length-value bytes. The finished DER is Base64-encoded in 64-character lines, each ending in
 * a newline, with no PEM header or footer.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Crypto.Parameters;
using Obverel.Domain.Business.Licensing.LicenseServer.Interfaces;

namespace Obverel.Domain.Business.Licensing.LicenseServer
{
    public class RsaWrapper : IRsaWrapper
    {
        public RSACryptoServiceProvider ImportPublicKey(string publicKey)
        {
            return GenerateClientFromPublicKey(publicKey);
        }

        /// <summary>
        /// Exports a public-private key pair from the specified CSP object as Base64-encoded DER. 
        /// </summary>
        /// <param name="csp">The CSP containing the key pair to export.</param>
        public string ExportPrivateKey(RSACryptoServiceProvider csp)
        {
            StringWriter outputStream = new StringWriter();

            // ExportParameters(true) needs private key material, so a public-only provider is
            // rejected before any encoding.
            if (csp.PublicOnly)
                throw new ArgumentException("CSP does not contain a private key", "csp");

            var parameters = csp.ExportParameters(true);
            using (var stream = new MemoryStream())
            {
                var writer = new BinaryWriter(stream);
                writer.Write((byte)0x30); // SEQUENCE
                // The key fields go into a separate stream so the outer SEQUENCE length can be
                // written before them.
                using (var innerStream = new MemoryStream())
                {
                    var innerWriter = new BinaryWriter(innerStream);
                    // Fields follow the PKCS#1 RSAPrivateKey order: version, modulus, public
                    // exponent, private exponent, both primes, both CRT exponents and the
                    // coefficient. The single zero byte encodes as 02 01 00.
                    EncodeIntegerBigEndian(innerWriter, new byte[] { 0x00 }); // Version
                    EncodeIntegerBigEndian(innerWriter, parameters.Modulus, true);
                    EncodeIntegerBigEndian(innerWriter, parameters.Exponent, true);
                    EncodeIntegerBigEndian(innerWriter, parameters.D, true);
                    EncodeIntegerBigEndian(innerWriter, parameters.P, true);
                    EncodeIntegerBigEndian(innerWriter, parameters.Q, true);
                    EncodeIntegerBigEndian(innerWriter, parameters.DP, true);
                    EncodeIntegerBigEndian(innerWriter, parameters.DQ, true);
                    EncodeIntegerBigEndian(innerWriter, parameters.InverseQ, true);
                    var length = (int)innerStream.Length;
                    EncodeLength(writer, length);
                    // GetBuffer returns the whole internal buffer, which can be longer than the
                    // data, so the explicit length keeps unused capacity out of the output.
                    writer.Write(innerStream.GetBuffer(), 0, length);
                }

                var base64 = Convert.ToBase64String(stream.GetBuffer(), 0, (int)stream.Length).ToCharArray();
                // Example: 100 Base64 characters become a 64-character line and a 36-character
                // line, each followed by a newline.
                for (var i = 0; i < base64.Length; i += 64)
                {
                    outputStream.Write(base64, i, Math.Min(64, base64.Length - i));
                    outputStream.Write("\n");
                }
            }

            return outputStream.ToString();
        }

        /// <summary>
        /// Exports the public key from the specified CSP object as Base64-encoded DER.
        /// </summary>
        /// <param name="csp">The CSP containing the public key to export.</param>
        public string ExportPublicKey(RSACryptoServiceProvider csp)
        {
            StringWriter outputStream = new StringWriter();

            var parameters = csp.ExportParameters(false);   //  export the public key
            using (var stream = new MemoryStream())
            {
                var writer = new BinaryWriter(stream);
                writer.Write((byte)0x30); // SEQUENCE
                using (var innerStream = new MemoryStream())
                {
                    var bw = new BinaryWriter(innerStream);
                    bw.Write((byte)0x30); // SEQUENCE
                    // 13 is the size of the algorithm identifier's contents: the OID tag, its
                    // length byte and 9 bytes (11), plus the NULL tag and its zero length (2).
                    EncodeLength(bw, 13);
                    bw.Write((byte)0x06); // OBJECT IDENTIFIER
                    var rsaEncryptionOid = new byte[] { 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 0x01, 0x01, 0x01 };
                    EncodeLength(bw, rsaEncryptionOid.Length);
                    bw.Write(rsaEncryptionOid);
                    bw.Write((byte)0x05); // NULL
                    EncodeLength(bw, 0);
                    bw.Write((byte)0x03); // BIT STRING
                    // The BIT STRING content starts with an unused-bit count of zero, then holds
                    // the DER SEQUENCE of modulus and exponent.
                    using (var bitStringStream = new MemoryStream())
                    {
                        var bitStringWriter = new BinaryWriter(bitStringStream);
                        bitStringWriter.Write((byte)0x00); // # of unused bits
                        bitStringWriter.Write((byte)0x30); // SEQUENCE
                        using (var paramsStream = new MemoryStream())
                        {
                            var paramsWriter = new BinaryWriter(paramsStream);
                            EncodeIntegerBigEndian(paramsWriter, parameters.Modulus, true); // Modulus
                            EncodeIntegerBigEndian(paramsWriter, parameters.Exponent, true); // Exponent
                            var paramsLength = (int)paramsStream.Length;
                            EncodeLength(bitStringWriter, paramsLength);
                            bitStringWriter.Write(paramsStream.GetBuffer(), 0, paramsLength);
                        }
                        var bitStringLength = (int)bitStringStream.Length;
                        EncodeLength(bw, bitStringLength);
                        bw.Write(bitStringStream.GetBuffer(), 0, bitStringLength);
                    }
                    // The result has the SubjectPublicKeyInfo layout: a SEQUENCE holding the
                    // algorithm identifier and the BIT STRING.
                    var length = (int)innerStream.Length;
                    EncodeLength(writer, length);
                    writer.Write(innerStream.GetBuffer(), 0, length);
                }

                var base64 = Convert.ToBase64String(stream.GetBuffer(), 0, (int)stream.Length).ToCharArray();
                for (var i = 0; i < base64.Length; i += 64)
                {
                    outputStream.Write(base64, i, Math.Min(64, base64.Length - i));
                    outputStream.Write("\n");
                }
            }

            return outputStream.ToString();
        }

        private static void EncodeLength(BinaryWriter stream, int length)
        {
            if (length < 0) throw new ArgumentOutOfRangeException("length", "Length must be non-negative");
            // The short form covers lengths below 128. The long form writes 0x80 plus the number
            // of length bytes, then those bytes big-endian. Example: 300 is 0x012C, needing 2
            // bytes, so 0x82 0x01 0x2C is written.
            if (length < 0x80)
            {
                // Short form
                stream.Write((byte)length);
            }
            else
            {
                // Long form
                var temp = length;
                var bytesRequired = 0;
                // Counts the needed bytes by shifting right 8 bits until nothing is left.
                while (temp > 0)
                {
                    temp >>= 8;
                    bytesRequired++;
                }
                stream.Write((byte)(bytesRequired | 0x80));
                for (var i = bytesRequired - 1; i >= 0; i--)
                {
                    stream.Write((byte)(length >> (8 * i) & 0xff));
                }
            }
        }


        private static void EncodeIntegerBigEndian(BinaryWriter stream, byte[] value, bool forceUnsigned = true)
        {
            stream.Write((byte)0x02); // INTEGER
            // Leading zero bytes are skipped, because DER integers use the minimal encoding.
            int prefixZeros = 0;
            for (int i = 0; i < value.Length; i++)
            {
                if (value[i] != 0) break;
                prefixZeros++;
            }
            // All-zero or empty input encodes as a single zero byte, giving 02 01 00.
            if (value.Length - prefixZeros == 0)
            {
                EncodeLength(stream, 1);
                stream.Write((byte)0);
            }
            else
            {
                // Example: {0x00, 0x80, 0x01} skips one zero and sees 0x80 with its top bit set.
                // It then writes length 3 and the bytes 00 80 01, so the value stays positive.
                if (forceUnsigned && value[prefixZeros] > 0x7f)
                {
                    // Add a prefix zero to force unsigned if the MSB is 1
                    EncodeLength(stream, value.Length - prefixZeros + 1);
                    stream.Write((byte)0);
                }
                else
                {
                    EncodeLength(stream, value.Length - prefixZeros);
                }
                for (var i = prefixZeros; i < value.Length; i++)
                {
                    stream.Write(value[i]);
                }
            }
        }

        private static RSACryptoServiceProvider GenerateClientFromPublicKey(string publicKey)
        {
            // The input is treated as the Base64 body of a PKCS#1 RSA PUBLIC KEY. The headers are
            // added here, so callers pass only the body.
            var pemReader = new PemReader(new StringReader("-----BEGIN RSA PUBLIC KEY-----\r\n" + publicKey + "\r\n-----END RSA PUBLIC KEY-----"));

            // The cast throws InvalidCastException if the PEM content parses to another object
            // type.
            var key = (RsaKeyParameters)pemReader.ReadObject();

            var parameters = new RSAParameters
            {
                Modulus = key.Modulus.ToByteArrayUnsigned(),
                Exponent = key.Exponent.ToByteArrayUnsigned()
            };

            // The caller gets a new provider holding only the public key and is responsible for
            // disposing it.
            var rsa = new RSACryptoServiceProvider();

            rsa.ImportParameters(parameters);

            return rsa;
        }
    }
}
