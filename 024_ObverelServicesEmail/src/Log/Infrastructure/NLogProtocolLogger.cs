using System;
using System.Text;
using MailKit;
using Microsoft.Extensions.Logging;

namespace Obverel.Services.Email.Outgoing.Business.Infrastructure.Loggers
{
    /// <summary>
    /// This class represents an <see cref="IProtocolLogger"/> implementation that allows for
    /// leveraging the NLog mail tracing library
    /// </summary>
    public class NLogProtocolLogger : IProtocolLogger
    {
        private readonly ILogger<NLogProtocolLogger> _logger;

        /// <summary>
        /// Initializes an instance of the <see cref="NLogProtocolLogger"/> class.
        /// </summary>
        /// <param name="logger">
        /// The <see cref="ILogger{TCategoryName}"/> implementation instance
        /// to use for tracing
        /// </param>
        public NLogProtocolLogger(
            ILogger<NLogProtocolLogger> logger)
        {
            _logger = logger;
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // intentional noop.
        }

        /// <inheritdoc />
        public void LogConnect(Uri uri)
        {
            // Only the host is written, so the path and query of the URI never reach the trace.
            _logger.LogTrace("Connected to {0}", uri.Host);
        }

        /// <inheritdoc />
        public void LogClient(byte[] buffer, int offset, int count)
        {
            // Client traffic can carry credentials, so it is masked first. Server responses are
            // decoded as they are.
            _logger.LogTrace("Client:\n{0}", GetTextWithSecretsMasked(buffer, offset, count));
        }

        /// <inheritdoc />
        public void LogServer(byte[] buffer, int offset, int count)
        {
            _logger.LogTrace("Server:\n{0}", Encoding.UTF8.GetString(buffer, offset, count));
        }

        /// <inheritdoc />
        public IAuthenticationSecretDetector AuthenticationSecretDetector { get; set; }

        /// <summary>
        /// Decodes the passed client data, masking any authentication secrets reported by the
        /// <see cref="AuthenticationSecretDetector"/>
        /// </summary>
        private string GetTextWithSecretsMasked(byte[] buffer, int offset, int count)
        {
            // With no detector assigned, secrets is null and the client text is logged without
            // masking.
            var secrets = AuthenticationSecretDetector?.DetectSecrets(buffer, offset, count);

            if (secrets == null || secrets.Count == 0)
                return Encoding.UTF8.GetString(buffer, offset, count);

            // Masking works on a copy, so the caller's buffer is never modified.
            var masked = new byte[count];
            Buffer.BlockCopy(buffer, offset, masked, 0, count);

            foreach (var secret in secrets)
            {
                // StartIndex is treated as an index into the whole buffer. For example, offset 10
                // and a secret at 12 of length 3 mask masked[2] to masked[4].
                for (var index = secret.StartIndex; index < secret.StartIndex + secret.Length; index++)
                {
                    // Any part of a secret outside offset..offset+count-1 is skipped, so it cannot
                    // write past the copy.
                    if (index - offset >= 0 && index - offset < count)
                        masked[index - offset] = (byte)'*';
                }
            }

            // Each masked byte becomes an ASCII '*'. A multi-byte UTF-8 character cut by a secret
            // boundary can decode as a replacement character.
            return Encoding.UTF8.GetString(masked);
        }
    }
}
