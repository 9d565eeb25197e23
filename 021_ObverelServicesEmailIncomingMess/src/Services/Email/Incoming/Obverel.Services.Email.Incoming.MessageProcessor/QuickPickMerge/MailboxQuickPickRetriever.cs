/*
 * Picks the QuickPick for an incoming mail from the mailbox settings and the subject.
 * RetrieveQuickPick first tries the mailbox's default QuickPick by id. Only if no default is
 * configured, or the repository does not find it, does it encode the subject and match names:
 * either by an exact name lookup or by a whole-word scan. The whole-word scan loads only ids and
 * names, then fetches the full QuickPick for the one chosen id.
 */
using Obverel.Domain.Encoding;
using Obverel.Services.Email.Common.ExtensionMethods;
using Obverel.Services.Email.Incoming.Common;
using Obverel.Services.Email.Incoming.MessageProcessor.Repositories;
using Obverel.Services.Email.Incoming.MessageProcessor.Repositories.Interfaces;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Obverel.Services.Email.Incoming.MessageProcessor.QuickPickMerge
{
    public class MailboxQuickPickRetriever : IMailboxQuickPickRetriever
    {
        private readonly IQuickPickRepository _quickPickRepository;
        private readonly ILogger<MailboxQuickPickRetriever> _logger;

        public MailboxQuickPickRetriever(IQuickPickRepository quickPickRepository, ILogger<MailboxQuickPickRetriever> logger)
        {
            // Only the logger is null-checked; quickPickRepository is stored as given.
            _logger = logger ?? throw new ArgumentNullException("logger");
            _logger.LogEntry();
            _quickPickRepository = quickPickRepository;
            _logger.LogExit();
        }

        /// <exception cref="ArgumentNullException">mailboxSettings is null.</exception>
        public async Task<QuickPick> RetrieveQuickPick(string subject, MailboxSettings mailboxSettings)
        {
            _logger.LogEntry();
            _logger.LogIncomingValues(new { subject, mailboxSettings });
            if (mailboxSettings == null) throw new ArgumentNullException(nameof(mailboxSettings));

            // A configured default wins over any subject match. If DefaultQuickPickId is set but
            // the repository returns null, this yields null and subject matching still runs.
            QuickPick quickPick = await RetrieveDefaultQuickPickIfConfigured(mailboxSettings);

            if (quickPick == null)
            {
                // Names are compared against the encoded subject, so stored names must be in the
                // same LegacyEncoding form. Exact matching is checked first, and if neither flag
                // is set the result stays null.
                string subjectHtmlEncoded = LegacyEncoding.StringAsDoubledApostropheHtml.Encode(subject);
                if (mailboxSettings.ShouldMatchQuickPickNameByExactSubject)
                {
                    quickPick = await _quickPickRepository.GetByName(subjectHtmlEncoded);
                }
                else if (mailboxSettings.ShouldMatchQuickPickNameContainedAsWholeWordInSubject)
                {
                    quickPick = await RetrieveQuickPickByNameContainedInSubjectAsWholeWordMatch(subjectHtmlEncoded);
                }
            }

            _logger.LogOutgoingValues(new { quickPick });
            _logger.LogExit();
            return quickPick;
        }

        private async Task<QuickPick> RetrieveQuickPickByNameContainedInSubjectAsWholeWordMatch(string subject)
        {
            // LastOrDefault takes the last matching name in the order the repository returns them.
            // A null list or no match yields null without a second query.
            int? matchedQuickPickId = (await _quickPickRepository.GetAllIdsAndNames())?
                .LastOrDefault(q => IsQuickPickNameFoundInSubjectAsWholeWord(q.Name, subject))?
                .Id;

            return matchedQuickPickId != null ? await _quickPickRepository.GetById(matchedQuickPickId.Value) : null;
        }

        private static bool IsQuickPickNameFoundInSubjectAsWholeWord(string quickPickName, string subject)
        {
            // Regex.Escape makes characters such as '.' or '+' in a name match literally. The
            // lookarounds need a non-word character or the string's end on each side, ignoring
            // case, so the name "net" matches "Net down" but not "Network".
            return new Regex(@"(?<!\w)" + Regex.Escape(quickPickName) + @"(?!\w)", RegexOptions.IgnoreCase).IsMatch(subject);
        }

        private async Task<QuickPick> RetrieveDefaultQuickPickIfConfigured(MailboxSettings mailboxSettings)
        {
            if (mailboxSettings.DefaultQuickPickId != null)
            {
                QuickPick defaultQuickPick = await _quickPickRepository.GetById(mailboxSettings.DefaultQuickPickId.Value);
                if (defaultQuickPick != null)
                {
                    return defaultQuickPick;
                }
            }
            return null;
        }
    }
}
