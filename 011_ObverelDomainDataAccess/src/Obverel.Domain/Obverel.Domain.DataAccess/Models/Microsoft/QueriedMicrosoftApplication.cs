/*
 * Carries one Microsoft application registration as queried: tenant and client ids, optional
 * secret and certificate references, audit fields and the auth method.
 */
using System;
using Obverel.Domain.Models.Microsoft;

namespace Obverel.Domain.DataAccess.Models.Microsoft;

public class QueriedMicrosoftApplication
{
    public Guid Id { get; set; }

    public string Name { get; set; }

    public int AzureInstanceType { get; set; }

    public string TenantId { get; set; }

    public string ClientId { get; set; }

    /// <summary>
    /// These are nullable Guids, so an application may reference a secret, a certificate, both or
    /// neither.
    /// </summary>
    public Guid? ClientSecretId { get; set; }

    public Guid? CertificateId { get; set; }

    public Guid? CertificatePasswordId { get; set; }

    public DateTime? CertificateExpirationUtc { get; set; }

    public string CreatedBy { get; set; }

    public DateTime CreatedDate { get; set; }

    public string ModifiedBy { get; set; }

    public DateTime? ModifiedDate { get; set; }

    public MicrosoftApplicationAuthMethod AuthMethod { get; set; }

    /// <summary>
    /// Each audit user comes as a string id, a nullable integer Iid and a name.
    /// </summary>
    public string CreatedByUserId { get; set; }

    public int? CreatedByUserIid { get; set; }

    public string CreatedByUserName { get; set; }

    public string ModifiedByUserId { get; set; }

    public int? ModifiedByUserIid { get; set; }

    public string ModifiedByUserName { get; set; }
}
