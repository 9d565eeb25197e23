/*
 * Holds a fixed set of shared Encoder pairs built from WebUtility HTML and URL encoding plus plain
 * string replacements. WebUtility.HtmlEncode turns an apostrophe into &#39;, and most variants
 * rewrite that into a plain, doubled or quadrupled apostrophe. Their decoders undo those
 * replacements around HtmlDecode. Most functions turn null input into an empty string.
 */
using System;
using System.Net;
using System.Text;

namespace Obverel.Domain.Encoding {
    public static class LegacyEncoding {
        /// <summary>
        /// HtmlEncode and HtmlDecode return null for null input, so the null-conditional and ??
        /// make both directions give "".
        /// </summary>
        public static readonly Encoder StringAsHtml = new Encoder(input => WebUtility.HtmlEncode(input)?.Replace("&#39;", "'") ?? "", input => WebUtility.HtmlDecode(input) ?? "");
        /// <summary>
        /// The tilde is replaced after HtmlEncode, so its ampersand is not encoded again: "a~b"
        /// becomes "a&amp;#126;b".
        /// </summary>
        public static readonly Encoder StringAsHtmlForNotes = new Encoder(
            input => WebUtility.HtmlEncode(input ?? "").Replace("&#39;", "'").Replace("&quot;", "\"").Replace("~", "&#126;") ?? "",
            input => WebUtility.HtmlDecode(input ?? "").Replace("&#126;", "~"));
        /// <summary>
        /// Decoding collapses doubled apostrophes before HtmlDecode, so "it''s" becomes "it's".
        /// </summary>
        public static readonly Encoder StringAsDoubledApostropheHtml = new Encoder(input => WebUtility.HtmlEncode(input ?? "").Replace("&#39;", "''"), input => WebUtility.HtmlDecode((input ?? "").Replace("''", "'")));
        /// <summary>
        /// The decoder runs HtmlDecode twice, so "&amp;amp;lt;" comes back as "&lt;".
        /// </summary>
        public static readonly Encoder StrangeEncoderForAssetLocationName = new Encoder(input => WebUtility.HtmlEncode(input ?? "").Replace("&#39;", "''"), input => WebUtility.HtmlDecode(WebUtility.HtmlDecode(input ?? "")).Replace("''", "'").Replace("''", "'"));
        public static readonly Encoder StringAsQuadrupledApostropheHtml = new Encoder(input => WebUtility.HtmlEncode(input ?? "").Replace("&#39;", "''''"), input => WebUtility.HtmlDecode((input ?? "").Replace("''''", "'")));
        /// <summary>
        /// "bob" becomes Base64 "Ym9i", then "a{Ym9i}x", then that string is URL-encoded. Decoding
        /// URL-decodes and drops the two wrapper characters at each end; a decoded value shorter
        /// than four characters makes Substring throw.
        /// </summary>
        public static readonly Encoder UserIdAsUrlParameter = new Encoder(input => WebUtility.UrlEncode("a{" + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(input ?? "")) + "}x"), input => { var value = WebUtility.UrlDecode(input); return System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(value?.Substring(2, value.Length - 4) ?? "")); });
        public static readonly Encoder DoubleApostropheAndGreaterThanLessThanSymbols = new Encoder(input => (input ?? "").Replace("'", "''").Replace(">", "&gt;").Replace("<", "&lt;"), input => (input ?? "").Replace("''", "'").Replace("&gt;", ">").Replace("&lt;", "<"));
        public static readonly Encoder HtmlOnlyEncoder = new Encoder(input => WebUtility.HtmlEncode(input ?? ""), input => WebUtility.HtmlDecode(input ?? ""));
        /// <summary>
        /// Brackets are escaped before HtmlEncode, so their ampersand is encoded too: "&lt;"
        /// becomes "&amp;amp;lt;". The decoder's HtmlDecode yields "&amp;lt;", and the Replace then
        /// restores "&lt;".
        /// </summary>
        public static readonly Encoder HtmlEncoderExcludingApostropheAndIncludingBrackets = new Encoder(input => WebUtility.HtmlEncode((input ?? "").Replace(">", "&gt;").Replace("<", "&lt;")).Replace("&#39;", "'"), input => WebUtility.HtmlDecode(input ?? "").Replace("&gt;", ">").Replace("&lt;", "<"));
        /// <summary>
        /// &amp;#39; is turned back into an apostrophe first, so doubling then gives "it''s".
        /// </summary>
        public static readonly Encoder HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe = new Encoder(input => WebUtility.HtmlEncode(input ?? "").Replace("&#39;", "'").Replace("'", "''"), input => WebUtility.HtmlDecode(input ?? "").Replace("''", "'"));
        public static readonly Encoder GreaterThanLessThanSymbols = new Encoder(input => (input ?? "").Replace(">", "&gt;").Replace("<", "&lt;"), input => (input ?? "").Replace("&gt;", ">").Replace("&lt;", "<"));
        /// <summary>
        /// Passes text through unchanged, except that null becomes "".
        /// </summary>
        public static readonly Encoder None = new Encoder(input => input ?? "", input => input ?? "");
    }
}
