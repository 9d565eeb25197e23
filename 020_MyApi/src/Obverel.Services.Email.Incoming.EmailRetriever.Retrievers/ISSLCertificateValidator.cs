/*
 * Supplies the callback that validates server TLS certificates and a flag that skips the
 * revocation-list check.
 */
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace Obverel.Services.Email.Incoming.EmailRetriever.Retrievers
{
    public interface ISSLCertificateValidator
    {
        bool IsSSLRevocationListCheckDisabled { get; }

        bool CertificateValidationCallBack(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors);
    }
}
