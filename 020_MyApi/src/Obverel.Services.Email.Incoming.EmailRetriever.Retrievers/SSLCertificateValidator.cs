/*
 * Certificate callback for the mail clients together with the revocation-check setting. A
 * certificate with no policy errors is accepted. Errors that do not involve the chain, such as a
 * name mismatch, are rejected. With chain errors, the certificate passes only if every chain
 * status is NoError, ignoring UntrustedRoot on a certificate whose subject equals its issuer.
 */
using System.Linq;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Obverel.Services.Email.Incoming.Common.Configuration;
using Microsoft.Extensions.Logging;

namespace Obverel.Services.Email.Incoming.EmailRetriever.Retrievers
{
    public class SSLCertificateValidator : ISSLCertificateValidator
    {
        private readonly ILogger<SSLCertificateValidator> _logger;

        public SSLCertificateValidator(ILogger<SSLCertificateValidator> logger, ServiceConfiguration serviceConfiguration)
        {
            _logger = logger;
            // A missing configuration leaves the revocation check enabled.
            IsSSLRevocationListCheckDisabled = serviceConfiguration?.IsSSLRevocationListCheckDisabled ?? false;
        }

        public bool IsSSLRevocationListCheckDisabled { get; }

        public bool CertificateValidationCallBack(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            if (sslPolicyErrors == SslPolicyErrors.None)
                return true;

            // Reached when there are errors but none in the chain, such as a name mismatch or
            // missing certificate; these are always rejected.
            if ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateChainErrors) == 0)
            {
                _logger.LogTrace("Invalid certificate due to policy errors: {@sslPolicyErrors}", sslPolicyErrors);
                _logger.LogTrace("Certificate: {@certificate}", certificate);
                _logger.LogTrace("Certificate Validation Sender: {@certificateValidationEvent}", sender);
                return false;
            }

            if (chain != null)
            {
                _logger.LogTrace("Certificate chain: {@certificateChain}", chain);
                _logger.LogTrace("certificate: {@certificate}", certificate);
                // Example: a self-signed certificate whose only status is UntrustedRoot is
                // filtered out, and All over the remaining empty set returns true.
                return chain.ChainStatus.Where(status => IsCertificateStatusNotSelfSigned(certificate, status)).All(status => status.Status == X509ChainStatusFlags.NoError);
            }

            // With chain errors reported but no chain object, the certificate is accepted.
            return true;
        }

        private static bool IsCertificateStatusNotSelfSigned(X509Certificate certificate, X509ChainStatus status)
        {
            // A status is skipped only when it is UntrustedRoot and the certificate's subject
            // equals its issuer.
            return certificate.Subject != certificate.Issuer || !(status.Status == X509ChainStatusFlags.UntrustedRoot);
        }
    }
}
