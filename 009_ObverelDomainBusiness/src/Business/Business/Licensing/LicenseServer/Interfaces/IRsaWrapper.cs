/*
 * Declares RSA key conversion between strings and RSACryptoServiceProvider: importing a public key
 * and exporting private or public keys.
 */
using System.Security.Cryptography;

namespace Obverel.Domain.Business.Licensing.LicenseServer.Interfaces;

public interface IRsaWrapper
{
    RSACryptoServiceProvider ImportPublicKey(string publicKey);
    string ExportPrivateKey(RSACryptoServiceProvider csp);
    string ExportPublicKey(RSACryptoServiceProvider csp);
}
