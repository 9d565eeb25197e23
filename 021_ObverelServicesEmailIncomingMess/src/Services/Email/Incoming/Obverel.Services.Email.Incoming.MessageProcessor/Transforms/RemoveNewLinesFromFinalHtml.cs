/*
 * Flattens the final HTML onto one line. Carriage returns and line feeds become spaces, then each
 * run of spaces collapses to one. Null gives an empty string, and tabs are left alone.
 */
using System.Text.RegularExpressions;

namespace Obverel.Services.Email.Incoming.MessageProcessor.Transforms;

internal static class RemoveNewLinesFromFinalHtml
{
    private static readonly Regex _consecutiveSpacesRegex = new(" +", RegexOptions.Compiled);
    private const string _carriageReturn = "\r";
    private const string _lineFeed = "\n";

    public static string Transform(string text)
    {
        var value = text ?? string.Empty;

        value = value.Replace(_carriageReturn, " ");
        value = value.Replace(_lineFeed, " ");

        value = _consecutiveSpacesRegex.Replace(value, " ");

        return value;
    }
}
