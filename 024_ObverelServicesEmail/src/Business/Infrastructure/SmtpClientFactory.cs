using MailKit;
using MailKit.Net.Smtp;
using Obverel.Services.Email.Outgoing.Business.Infrastructure.Interfaces;

namespace Obverel.Services.Email.Outgoing.Business.Infrastructure
{
    /// <summary>
    /// This class is used as an injectable object that will allow 
    /// the creation of <see cref="SmtpClient"/> objects, and will also 
    /// inject a logger instance during instance creation.    
    /// </summary>
    public class SmtpClientFactory : ISmtpClientFactory
    {
        /// <summary>
        /// Set once at construction. Every client created without an explicit logger uses it.
        /// </summary>
        private readonly IProtocolLogger _protocolLogger;

        /// <summary>
        /// Creates the factory, handing the registered protocol logger (if any) to the clients it creates.
        /// </summary>
        public SmtpClientFactory(IProtocolLogger protocolLogger = null)
        {
            _protocolLogger = protocolLogger;
        }

        /// <inheritdoc />
        public ISmtpClient CreateClient(IProtocolLogger protocolLogger = null)
        {
            // A logger passed in the call wins over the injected one. With neither set, the client
            // has no protocol logging.
            protocolLogger ??= _protocolLogger;
            return protocolLogger == null ? new SmtpClient() : new SmtpClient(protocolLogger);
        }
    }
}
