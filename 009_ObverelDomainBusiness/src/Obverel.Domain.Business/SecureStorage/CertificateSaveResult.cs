/*
 * Carries the storage Guids and the UTC expiry returned after a certificate is imported or
 * created.
 */
using System;

namespace Obverel.Domain.Business.SecureStorage;

public class CertificateSaveResult
{
    public Guid CertificateId { get; set; }
    public Guid? PasswordId { get; set; }
    public DateTime? ExpirationUtc { get; set; }
}
