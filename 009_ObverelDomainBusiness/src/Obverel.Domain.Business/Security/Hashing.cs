/*
 * Turns text into a Base64 digest, either keyed (HMAC) or plain, with algorithm objects supplied
 * by factory delegates such as the public static fields here. Each call builds one algorithm
 * instance, hashes once and disposes it.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Obverel.Domain.Business.Security
{
    using Encoding = System.Text.Encoding;

    public static class Hashing
    {
        /// <summary>
        /// Assignable field: the delegate receives the already-encoded key bytes and must return a
        /// new instance, because the caller disposes it.
        /// </summary>
        public static Func<byte[], HMACSHA256> HMAC256HashGenerator = (byte[] bytesToBeHashed) =>
        {
            return new HMACSHA256 ( bytesToBeHashed );
        };

        public static Func<byte[], HMACSHA512> HMAC512HashGenerator = (byte[] bytesToBeHashed) =>
        {
            return new HMACSHA512 ( bytesToBeHashed );
        };

        public static Func<SHA256Managed> SHA256HashGenerator = () =>
        {
            return new SHA256Managed();
        };

        public static Func<SHA512Managed> SHA512HashGenerator = () =>
        {
            return new SHA512Managed();
        };

        public static string ComputeHMACHash<THashGenerator>( string hashKey, string messageToBeHashed, Func<byte[], THashGenerator> hashGenerator, Encoding encoding = null ) where THashGenerator : HMAC
        {
            // The same encoding is applied to both key and message, so they must agree on it.
            if ( encoding == null )
            {
                encoding = Encoding.UTF8;
            }

            byte[] computedHash;

            // The using block disposes the generator's instance after this single hash, so a
            // generator handing out a shared instance would fail on reuse.
            using ( var hashIt = hashGenerator( encoding.GetBytes( hashKey ) ) )
            {
                computedHash = hashIt.ComputeHash( encoding.GetBytes( messageToBeHashed ) );
            }

            // A 32-byte SHA-256 digest becomes 44 Base64 characters; a 64-byte SHA-512 digest
            // becomes 88.
            return Convert.ToBase64String( computedHash );
        }

        public static string ComputeHash<THashGenerator>( string textToBeHashed, Func<THashGenerator> hashGenerator, Encoding encoding = null ) where THashGenerator : HashAlgorithm
        {
            if ( encoding == null )
            {
                encoding = Encoding.UTF8;
            }

            byte[] computedHash;

            using ( var hashIt = hashGenerator() )
            {
                computedHash = hashIt.ComputeHash( encoding.GetBytes( textToBeHashed ) );
            }

            return Convert.ToBase64String( computedHash );
        }
    }
}
