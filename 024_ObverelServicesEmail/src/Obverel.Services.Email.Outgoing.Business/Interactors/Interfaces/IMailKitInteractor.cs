/*
 * Declares the MailKit side of sending: building a MimeKit message from an outgoing message and
 * its server, and asynchronously producing a configured SMTP client, where OAuth provider settings
 * and a process id may be null.
 */
using Obverel.Domain.Business.OutgoingEmail.Models;
using Obverel.Services.Email.Common.Models;
using Obverel.Services.Email.Incoming.EmailRetriever.Retrievers;
using MailKit.Net.Smtp;
using MimeKit;

namespace Obverel.Services.Email.Outgoing.Business.Interactors.Interfaces;

public interface IMailKitInteractor
{
    MimeMessage GenerateMessageForSending(OutgoingEmailServer mailServer, OutgoingEmailMessage outgoingEmailMessage);
    Task<ISmtpClient> ConfigureClient(OutgoingEmailServer mailServer, OAuthProviderSettings? providerSettings, Guid? processId, CancellationToken cancellationToken);
}
