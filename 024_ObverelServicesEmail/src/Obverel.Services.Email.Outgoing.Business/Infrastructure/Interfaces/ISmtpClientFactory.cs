/*
 * Declares a factory that yields MailKit SMTP clients, optionally attaching a protocol logger.
 */
using MailKit;
using MailKit.Net.Smtp;

namespace Obverel.Services.Email.Outgoing.Business.Infrastructure.Interfaces;

public interface ISmtpClientFactory
{
    ISmtpClient CreateClient(IProtocolLogger? protocolLogger = null);
}
