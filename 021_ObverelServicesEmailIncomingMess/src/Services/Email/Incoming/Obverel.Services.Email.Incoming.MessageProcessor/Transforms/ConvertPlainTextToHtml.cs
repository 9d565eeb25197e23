/*
 * Converts plain text into an HTML fragment: the text is encoded first, then each CRLF or LF line
 * ending becomes a break tag.
 */
using static Obverel.Domain.Encoding.LegacyEncoding;
using System;

namespace Obverel.Services.Email.Incoming.MessageProcessor.Transforms
{
    internal static class ConvertPlainTextToHtml
    {
        private const string _htmlBreakTag = "<br />";

        public static string Transform(string plainText)
        {
            plainText = plainText ?? throw new ArgumentNullException(nameof(plainText));
            // Encoding runs before the replacements so the inserted break tags are not encoded
            // themselves, and "\r\n" is replaced before "\n" so a CRLF gives one tag and no stray
            // "\r".
            plainText = StringAsHtml.Encode(plainText).Replace("\r\n", _htmlBreakTag).Replace("\n", _htmlBreakTag);
            return plainText;
        }
    }
}
