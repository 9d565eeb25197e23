/*
 * Cuts the quoted reply history off an incoming email body, so that only the new text written
 * above it is kept. The public method logs its input and output around a static helper. That
 * helper finds where each of three fixed case-insensitive patterns first matches, picks the
 * earliest match, and truncates the text there.
 */
using System.Text.RegularExpressions;
using Obverel.Services.Email.Common.ExtensionMethods;
using Microsoft.Extensions.Logging;

namespace Obverel.Services.Email.Incoming.MessageProcessor
{
    public class ReplySeparatorParser : IReplySeparatorParser
    {
        private readonly ILogger<ReplySeparatorParser> _logger;

        /// <summary>
        /// Shared by every pattern below; Compiled suits these regexes because they are static and
        /// reused for every message.
        /// </summary>
        private static RegexOptions _defaultRegexOptions = RegexOptions.IgnoreCase | RegexOptions.Compiled;

        /// <summary>
        /// Whichever of these matches earliest in the text wins, not the one listed first.
        /// </summary>
        private static readonly IEnumerable<Regex> _replySeparators =
        [
            new(@"Please\s*reply\s*above\s*this\s*line", _defaultRegexOptions),
            new(@"\*===\*", _defaultRegexOptions),
            new(@"-----Original\s*Message-----", _defaultRegexOptions)
        ];

        public ReplySeparatorParser(ILogger<ReplySeparatorParser> logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _logger.LogEntry();
            _logger.LogExit();
        }

        public string RemoveSeparatorAndAnyTextAfter(string text)
        {
            _logger.LogEntry("RemoveSeparatorAndAnyTextAfter");
            _logger.LogIncomingValues(new { text });

            var response = GetTextBeforeFirstSeparator(text);

            _logger.LogOutgoingValues(new { strippedOfSeparator = response });
            _logger.LogExit("RemoveSeparatorAndAnyTextAfter");

            return response;
        }

        private static string GetTextBeforeFirstSeparator(string text)
        {
            // A null body gives an empty string rather than an exception.
            if (text == null)
            {
                return string.Empty;
            }

            int separatorIndex = GetIndexOfFirstSeparator(text);

            // The separator itself is dropped too; a separator at index 0 gives an empty string.
            return separatorIndex > -1 ?
                text[..separatorIndex]
                : text;
        }

        /// <summary>
        /// Example: "*===*" found at 40 and "-----Original Message-----" at 3 gives [40, 3], sorted
        /// to 3; no matches gives [] then -1.
        /// </summary>
        private static int GetIndexOfFirstSeparator(string text) =>
            _replySeparators.Select(s => IndexOfMatch(text, s))
                            .Where(i => i >= 0)
                            .DefaultIfEmpty(-1)
                            .OrderBy(i => i)
                            .First();

        private static int IndexOfMatch(string text, Regex pattern)
        {
            var match = pattern.Match(text);
            return match.Success ? match.Index : -1;
        }
    }
}
