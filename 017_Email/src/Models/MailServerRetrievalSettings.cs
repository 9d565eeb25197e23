/*
 * Carries the server address, SSL choice and port, login id and password id, loop limits, deletion
 * choice, Exchange discovery settings and sign-in provider ids of one mailbox. Values are copied
 * in and read as plain properties, with no checks of their own.
 */
using System;
using Obverel.Domain.Models.Email.Outgoing;

namespace Obverel.Services.Email.Common.Models;

/// <summary>
/// Connection and processing settings of one incoming mailbox (a row of IEM_MailboxParameters).
/// </summary>
public class MailServerRetrievalSettings
{
    public int MailboxId { get; set; }
    public string MailServer { get; set; }
    public bool UseSsl { get; set; }
    /// <summary>
    /// Nullable, so a mailbox can have no SSL port.
    /// </summary>
    public int? SSLPort { get; set; }
    public string UserId { get; set; }
    /// <summary>
    /// A Guid that identifies the password, whereas TestConnectionPassword holds text.
    /// </summary>
    public Guid PasswordID { get; set; }
    public string TestConnectionPassword { get; set; }
    public string ServerType { get; set; }
    public bool Inactive { get; set; }
    public int LoopViolationCount { get; set; }
    public int LoopViolationTimeInMinutes { get; set; }
    public bool DeleteAfterProcessing { get; set; }
    public string DomainAddress { get; set; }
    public string ExchangeVersion { get; set; }
    public string ExchangeDiscoveryUrl { get; set; }
    public bool IsExchangeAutoDiscoveryEnabled { get; set; }
    public string NotifyUser { get; set; }
    public string AssignTo { get; set; }
    public MailSenderIdentifierType MailSenderIdentifierType { get; set; }
    public string UserTemplate { get; set; }
    /// <summary>
    /// Stays null unless a migration date is stored.
    /// </summary>
    public DateTime? DateMigratedToPop { get; set; }
    /// <summary>
    /// Nullable ids of the OAuth provider and Microsoft application, either of which may be unset.
    /// </summary>
    public Guid? OAuthProviderId { get; set; }
    public Guid? Office365ApplicationId { get; set; }
    public bool TreatToAddressAsCc { get; set; }
    public string ReturnAddress { get; set; }
    public int? MaxAttachmentSize { get; set; }
}
