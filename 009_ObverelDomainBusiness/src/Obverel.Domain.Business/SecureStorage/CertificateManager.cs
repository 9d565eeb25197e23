/*
 * Imports, generates and loads X.509 certificates, keeping the base64 certificate bytes and any
 * password as separate ISecureStorage entries identified by Guids. Import checks the byte count
 * and that the data parses before anything is stored. CreateNew makes a self-signed certificate
 * that needs no password entry. Load decrypts both entries and builds an X509Certificate2, and
 * GetPublicKey turns that into PEM text. Callers must keep the certificate Guid and password Guid
 * as a pair, because Load needs both to open a password-protected certificate.
 */
using Obverel.Domain.Business.SecureStorage.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.SecureStorage.Interfaces;
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.SecureStorage
{
    public class CertificateManager(ISecureStorage secureStorage, ILogger<CertificateManager> logger) : ICertificateManager
    {
        private readonly ISecureStorage _secureStorage = secureStorage;
        private readonly ILogger _logger = logger;

        public async Task<ServiceLayerResponse<string>> GetPublicKey(Guid certificateId, Guid? passwordId)
        {
            try
            {
                // Load has no catch of its own, so storage errors and invalid base64 surface as
                // exceptions and are caught below.
                var loadCertificateResponse = await Load(certificateId, passwordId);
                if (loadCertificateResponse.HasErrors)
                {
                    // Load's information entries are copied into a string-typed response, so the
                    // caller sees the original reason.
                    return new ServiceLayerResponse<string>().AddInfo(loadCertificateResponse.Information);
                }

                var certificate = loadCertificateResponse.Data;
                return new ServiceLayerResponse<string>().SetData(GetPublicKeyInBase64Format(certificate));
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error retrieving certificate {CertificateId}", certificateId);
                return new ServiceLayerResponse<string>().HandleException();
            }
        }

        /// <summary>
        /// Returns the new certificate Guid, the expiry in UTC, and a password Guid only when a
        /// non-blank password was given.
        /// </summary>
        public async Task<ServiceLayerResponse<CertificateSaveResult>> Import(Stream certificate, long fileLength, string password)
        {
            try
            {
                var certBytes = await ReadFully(certificate);

                // The byte count read must equal the length the caller declared. For example, 2048
                // bytes read against a declared 4096 is rejected before any storage write.
                if (certBytes.Length != fileLength)
                {
                    _logger.LogError("Error reading certificate. bytes read does not match expected");
                    return new ServiceLayerResponse<CertificateSaveResult>()
                        .AddInfo<ValidationError>("Error reading certificate");
                }

                // Parsing is tested before saving, so bytes that cannot be opened with this
                // password are never stored.
                if (TryLoad(certBytes, password).HasErrors)
                {
                    return new ServiceLayerResponse<CertificateSaveResult>().AddInfo<ValidationError>("Unable to parse certificate.");
                }

                var certId = await _secureStorage.SaveAsync(Convert.ToBase64String(certBytes));
                // The bytes are parsed a second time only to read NotAfter, which is converted to
                // UTC for the result.
                var expiration = TryLoad(certBytes, password).Data.NotAfter.ToUniversalTime();

                // With a null or whitespace password, no password entry is created, PasswordId
                // stays null, and Load later opens the certificate without a password.
                if (string.IsNullOrWhiteSpace(password))
                    return CreateResult(certId, expiration);

                var passwordId = await _secureStorage.SaveAsync(password);
                return CreateResult(certId, expiration, passwordId);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error importing certificate");
                return new ServiceLayerResponse<CertificateSaveResult>().AddInfo<Failure>("Error importing certificate");
            }
        }

        /// <summary>
        /// Copies from the stream's current position to its end, so a stream already partly read
        /// yields fewer bytes and fails the length check.
        /// </summary>
        private static async Task<byte[]> ReadFully(Stream input)
        {
            using var ms = new MemoryStream();
            await input.CopyToAsync(ms);

            return ms.ToArray();
        }

        /// <summary>
        /// Generates a 3072-bit RSA key and a self-signed certificate for subject "cn=" plus
        /// commonName, valid from now for three years and signed with SHA-256 and PKCS#1 padding.
        /// The PFX is exported without a password, so only a certificate Guid is returned and Load
        /// works with a null passwordId.
        /// </summary>
        public async Task<ServiceLayerResponse<CertificateSaveResult>> CreateNew(string commonName)
        {
            try
            {
                // Create 3-year certificate w/public key
                var expiration = DateTimeOffset.Now.AddYears(3);
                var rsa = RSA.Create(3072);
                var req = new CertificateRequest("cn=" + commonName, rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                var cert = req.CreateSelfSigned(DateTimeOffset.Now, expiration);

                // Write the certificate
                var certBytes = cert.Export(X509ContentType.Pfx);
                var certId = await _secureStorage.SaveAsync(Convert.ToBase64String(certBytes));

                _logger.LogDebug("Created new self signed certificate with id {certId}", certId);

                return new ServiceLayerResponse<CertificateSaveResult>()
                    .SetData(new CertificateSaveResult { CertificateId = certId, ExpirationUtc = expiration.UtcDateTime });
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error creating a new self signed certificate");
                return new ServiceLayerResponse<CertificateSaveResult>()
                    .AddInfo<Failure>("Error creating a new self signed certificate");
            }
        }

        /// <summary>
        /// Decrypts the certificate entry first. When passwordId is null it parses without a
        /// password; otherwise the password entry must also decrypt before parsing. A failed
        /// decryption at either step returns a Failure response instead of throwing.
        /// </summary>
        public async Task<ServiceLayerResponse<X509Certificate2>> Load(Guid certificateId, Guid? passwordId)
        {
            var retrievedCert = await _secureStorage.RetrieveAsStringAsync(certificateId);
            if (!retrievedCert.WasDecryptionSuccessful)
            {
                _logger.LogError("Error retrieving certificate");
                return new ServiceLayerResponse<X509Certificate2>().AddInfo<Failure>("Error retrieving certificate");
            }

            if (passwordId == null)
            {
                _logger.LogDebug("Loading certificate {certificateId} without password", certificateId);
                return TryLoad(Convert.FromBase64String(retrievedCert.Data));
            }

            var retrievedPassword = await _secureStorage.RetrieveAsStringAsync(passwordId.Value);
            if (retrievedPassword.WasDecryptionSuccessful)
            {
                _logger.LogDebug("Loading certificate {certificateId} with password {passwordId}", certificateId, passwordId);
                return TryLoad(Convert.FromBase64String(retrievedCert.Data), retrievedPassword.Data);
            }

            _logger.LogError("Error retrieving certificate password");
            return new ServiceLayerResponse<X509Certificate2>().AddInfo<Failure>("Error retrieving certificate password");
        }

        /// <summary>
        /// MachineKeySet with EphemeralKeySet keeps the private key in memory rather than
        /// persisting it to a key store. A CryptographicException, such as one from a wrong
        /// password, passes its message to the caller; any other error gets a generic message.
        /// </summary>
        private ServiceLayerResponse<X509Certificate2> TryLoad(byte[] certificate, string? password = null)
        {
            try
            {
                _logger.LogDebug("Loading certificate of size {size}", certificate.Length);
                return new ServiceLayerResponse<X509Certificate2>(
                    new X509Certificate2(certificate, password, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.EphemeralKeySet));
            }
            catch (CryptographicException ex)
            {
                _logger.LogError(ex, "Error loading certificate");
                return new ServiceLayerResponse<X509Certificate2>().AddInfo<Failure>(ex.Message);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error loading certificate");
                return new ServiceLayerResponse<X509Certificate2>().AddInfo<Failure>("Error loading certificate");         
            }
        }

        /// <summary>
        /// Exporting as Cert gives the DER public certificate without the private key.
        /// InsertLineBreaks wraps the base64 at 76 characters between the PEM BEGIN and END lines.
        /// </summary>
        internal static string GetPublicKeyInBase64Format(X509Certificate2 certificate)
        {
            var sb = new StringBuilder();
            sb.AppendLine("-----BEGIN CERTIFICATE-----");
            sb.AppendLine(Convert.ToBase64String(certificate.Export(X509ContentType.Cert), Base64FormattingOptions.InsertLineBreaks));
            sb.AppendLine("-----END CERTIFICATE-----");

            return sb.ToString();
        }

        /// <summary>
        /// The password Guid defaults to null for certificates stored without a password.
        /// </summary>
        internal static ServiceLayerResponse<CertificateSaveResult> CreateResult(Guid certId, DateTime expiration, Guid? passwordId = null)
        {
            return new ServiceLayerResponse<CertificateSaveResult>()
                .SetData(new CertificateSaveResult { CertificateId = certId, ExpirationUtc = expiration, PasswordId = passwordId });
        }
    }
}
