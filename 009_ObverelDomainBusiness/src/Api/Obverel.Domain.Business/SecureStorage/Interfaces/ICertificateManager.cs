/*
 * Declares certificate operations: reading a public key as a string or loading an X509Certificate2
 * by certificate id and optional password id, importing from a stream with its length and
 * password, or creating one from a common name.
 */
using Obverel.Domain.Models;
using Obverel.Domain.SecureStorage.Interfaces;
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.SecureStorage.Interfaces
{
    public interface ICertificateManager
    {
        Task<ServiceLayerResponse<string>> GetPublicKey(Guid certificateId, Guid? passwordId);
        Task<ServiceLayerResponse<CertificateSaveResult>> Import(Stream certificate, long fileLength, string password);
        Task<ServiceLayerResponse<CertificateSaveResult>> CreateNew(string commonName);
        Task<ServiceLayerResponse<X509Certificate2>> Load(Guid certificateId, Guid? passwordId);
    }
}
