/*
 * Builds error notices about unprocessed incoming mail or failing mailboxes and queues one
 * outgoing email for each address on record for a given user. Both public methods fill one of two
 * fixed templates through SendMailboxNotification, which does nothing unless the parameters
 * repository reports that outgoing email is enabled. The template and every parameter are reshaped
 * to the site's HTML setting, and the template is then formatted. If the body would exceed 7500
 * characters, the fourth parameter is shortened. Finally, SendEmailsToNotifyOnErrorUsers adds the
 * queue entries. UseHtmlEmail is queried once for the template and once for each parameter on
 * every notice.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Obverel.Services.Email.Common.ExtensionMethods;
using Obverel.Services.Email.Common.Interactors.Interfaces;
using Microsoft.Extensions.Logging;
using Obverel.Domain.DataAccess.Repository.Legacy.Email.Interfaces;

namespace Obverel.Services.Email.Common.Interactors
{
    public class ErrorNotificationProcessor : IErrorNotificationProcessor
    {
        private readonly IParametersRepository _parametersRepository;
        private readonly IUserRepository _userRepository;
        private readonly IOutgoingEmailQueueRepository _outgoingEmailRepository;
        private readonly ILogger<ErrorNotificationProcessor> _logger;

        /// <summary>
        /// Matches a single carriage return or line feed, so each character of a CRLF pair is
        /// matched on its own.
        /// </summary>
        private const string _individualCarriageReturnOrNewLinePattern = @"[\r\n]";

        private const string _breakTag = @"<br>";
        private const string _carriageReturnAndNewLine = "\r\n";

        /// <summary>
        /// Doubled braces survive interpolation as format placeholders: {0} sender, {1} error, {2}
        /// subject, {3} body. Line breaks are written as &lt;br&gt; and converted later when the
        /// notice is plain text.
        /// </summary>
        private readonly string _templateBodyEmail = $"The following email received from {{0}} was not processed." +
                                                     $" {_breakTag}Error message was:{_breakTag}{{1}}{_breakTag}{_breakTag}Email Data: {_breakTag}" +
                                                     "*************************************************" +
                                                     $"{_breakTag}Subject:{_breakTag}{{2}} {_breakTag}{_breakTag}Body:{_breakTag}{{3}} {_breakTag}" +
                                                     "*************************************************" +
                                                     $"{_breakTag}";

        /// <summary>
        /// Placeholders here are {0} mailbox id, {1} error, {2} mail server and {3} account id,
        /// filled in that order by SendMailboxErrorNotification.
        /// </summary>
        private readonly string _templateBodyMailserver = $"The following error was encountered when trying to process mailbox {{0}}: " +
                                                          $"{_breakTag}{{1}}{_breakTag}{_breakTag}" +
                                                          "Mailbox Data:" +
                                                          $"{_breakTag}" +
                                                          "*************************************************" +
                                                          $"{_breakTag}Mail Server: {{2}}{_breakTag}" +
                                                          $"Account ID: {{3}}{_breakTag}" +
                                                          "*************************************************" +
                                                          $"{_breakTag}";
        
        public ErrorNotificationProcessor(
                    IParametersRepository parametersRepository,
                    IUserRepository userRepository,
                    IOutgoingEmailQueueRepository outgoingEmailRepository,
                    ILogger<ErrorNotificationProcessor> logger)
        {
            // The logger is checked and assigned first so that LogEntry can run before the other
            // arguments are validated.
            this._logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _logger.LogEntry();
            
            this._parametersRepository = parametersRepository ?? throw new ArgumentNullException(nameof(parametersRepository));
            this._userRepository = userRepository ?? throw new ArgumentNullException(nameof(userRepository));
            this._outgoingEmailRepository = outgoingEmailRepository ?? throw new ArgumentNullException(nameof(outgoingEmailRepository));
            
            _logger.LogExit();
        }

        public async Task SendEmailErrorNotification(string userId,
                                                     string error,
                                                     string fromAddress = "*Unknown*",
                                                     string subject = "*Subject Unknown*",
                                                     string message = "*Message Unknown*",
                                                     bool isMessageHtml = false)
        {
            _logger.LogEntry();
            _logger.LogIncomingValues(new {userId, error, fromAddress, subject, message, isMessageHtml});
            
            // Passes the values in template order, so the message lands in {3}, the slot that is
            // shortened when the notice is too long.
            await SendMailboxNotification(userId,
                                          _templateBodyEmail,
                                          isMessageHtml,
                                          fromAddress, error, subject, message);
            
            _logger.LogExit();

        }

        public async Task SendMailboxErrorNotification(string userId,
                                                       string mailboxAccountId,
                                                       string mailboxServer,
                                                       int mailboxId,
                                                       string errorMessage,
                                                       bool isErrorMessageHtml = false)
        {
            _logger.LogEntry();
            _logger.LogIncomingValues(new {userId, mailboxAccountId, mailboxServer, mailboxId, errorMessage, isErrorMessageHtml});
            
            // The account id is passed fourth, so it is the value shortened if this notice exceeds
            // the length limit.
            await SendMailboxNotification(userId,
                                          _templateBodyMailserver,
                                          isErrorMessageHtml,
                                          mailboxId.ToString(), errorMessage, mailboxServer, mailboxAccountId);
            
            _logger.LogExit();
        }

        private async Task SendMailboxNotification(string userId,
                                                   string messageTemplate,
                                                   bool isMessageHtml,
                                                   params string[] parameters)
        {
            // When outgoing email is disabled, the notice is dropped without logging or queuing
            // anything.
            if (await _parametersRepository.IsOutgoingEmailEnabled())
            {
                // For a template flagged as not HTML, <br> becomes CRLF here; FormatBody then
                // turns it back into <br> if the site uses HTML mail, so the final template
                // follows the site setting whatever the flag says.
                var template = ConvertTemplateNewLinesToMatchHtmlStatus(messageTemplate, isMessageHtml);

                template = await FormatBody(template, isMessageHtml);

                // Format the parameters to fit in a html or text email.
                parameters = (await parameters.SelectAsync(async p => await FormatBody(p, isMessageHtml))).ToArray();

                var completeEmail = parameters.ToArray();

                // The parameters are format arguments, not part of the format string, so any
                // braces they contain are kept as plain text.
                var message = string.Format(template, completeEmail);

                // Receives the same array and template so that the body can be rebuilt with a
                // shortened fourth value.
                message = RemoveMessageBodyIfItWouldCauseTruncation(completeEmail, message, template);

                await SendEmailsToNotifyOnErrorUsers(userId, message);
            }
        }
        
        private static string RemoveMessageBodyIfItWouldCauseTruncation(object[] parameters, string body, string template)
        {
            // Example: an 8000-character body gives 8000 - 7500 + 65 (the length of the note) =
            // 565 to remove. The fourth value loses 568 characters and gains "...", so the rebuilt
            // body plus the note comes to 8000 - 565 + 65 = 7500.
            const int _emailBodyMaximumLength = 7500;
            var originalBodyLength = body.Length;
            if (originalBodyLength > _emailBodyMaximumLength)
            {
                // Truncate if more than what SEND_DATA field will allow in database.
                const string _infoString = "Please note that the email body has been truncated due to length.";
                var amountToRemoveFromBody = originalBodyLength - _emailBodyMaximumLength + _infoString.Length;

                // Only the fourth value is cut. If it is shorter than the amount plus three, it
                // becomes just "..." and the body keeps whatever length the rest of the template
                // and values give it.
                parameters[3] = TrimEmailBodyToFitSizeLimitationsOnOutgoingEmailTable(parameters, amountToRemoveFromBody);
                body = string.Format(template, parameters) + _infoString;
            }

            return body;
        }

        private static string TrimEmailBodyToFitSizeLimitationsOnOutgoingEmailTable(object[] parameters, int amountToRemoveFromBody)
        {
            // Keeps the first Length - (amount + 3) characters, never fewer than zero, which
            // leaves room for the three-character ellipsis.
            return parameters[3].ToString().Substring(0, Math.Max(0, parameters[3].ToString().Length - (amountToRemoveFromBody + 3))) + "...";
        }

        private static string ConvertTemplateNewLinesToMatchHtmlStatus(string template, bool shouldTemplateBeHtml)
        {
            if (shouldTemplateBeHtml)
            {
                return template;
            }

            return template.Replace(_breakTag, _carriageReturnAndNewLine);
        }
        
        private async Task SendEmailsToNotifyOnErrorUsers(string userId, string body)
        {
            // Creates one queue entry per returned record, each with the same fixed subject and
            // body; an empty result queues nothing.
            var records = await _userRepository.GetEmailRecordsForUser(userId);

            foreach (var record in records)
            {
                await _outgoingEmailRepository.AddQueueNotification(record.UserId, record.Email, "Unable to process incoming email.", body);
            }
        }

        private async Task<string> FormatBody(string body, bool isBodyHtml)
        {
            // Four cases: an HTML site with HTML text turns line breaks into spaces; an HTML site
            // with plain text turns them into <br>; a plain site with HTML text turns <br> into
            // CRLF; a plain site with plain text is returned unchanged.
            if (await _parametersRepository.UseHtmlEmail())
            {
                return isBodyHtml ? ReplaceNewLinesWithSpace(body) : ReplaceNewLinesWithBreakTags(body);
            }

            return isBodyHtml ? ReplaceBreakTagsWithNewLines(body) : body;
        }

        private static string ReplaceNewLinesWithSpace(string message)
        {
            return Regex.Replace(message, _individualCarriageReturnOrNewLinePattern, " ");
        }

        private static string ReplaceNewLinesWithBreakTags(string message)
        {
            // CRLF pairs are replaced first so that each pair yields one <br> rather than two; the
            // regex then catches any lone CR or LF.
            var newLinesAreMatched = message.Replace(_carriageReturnAndNewLine, _breakTag);
            return Regex.Replace(newLinesAreMatched, _individualCarriageReturnOrNewLinePattern, _breakTag);
        }

        private static string ReplaceBreakTagsWithNewLines(string message)
        {
            return message.Replace(_breakTag, _carriageReturnAndNewLine);
        }
    }
}
