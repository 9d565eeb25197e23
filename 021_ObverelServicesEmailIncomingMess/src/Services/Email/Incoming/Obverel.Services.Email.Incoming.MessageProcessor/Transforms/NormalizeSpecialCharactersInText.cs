namespace Obverel.Services.Email.Incoming.MessageProcessor.Transforms;

internal static class NormalizeSpecialCharactersInText
{
    /// <remarks>
    /// Do not apply the AsHtmlContent transform here (as other transforms do). We do not want to convert existing HTML content into new HTML content, as that may effect how this encoding (which will contain HTML)
    /// is decoded later.
    /// </remarks>
    private static readonly IEnumerable<(string, string)> _normalizations =
        [
        (System.Text.Encoding.UTF8.GetString(System.Text.Encoding.UTF8.GetPreamble()), string.Empty),
            ("–", "-"),
            ("—", "-"),
            ("‘", "'"),
            ("’", "'"),
            ("‚", "'"),
            ("“", "\""),
            ("”", "\""),
            ("„", "\""),
            ("…", "..."),
            ("‹", "<"),
            ("›", ">"),
            ("\u00A0", " "),
            ("˜", " "),
            ("ˆ", "^"),
            ("�", "")
        ];

    /// <summary>
    /// Replacements run in list order, each over the whole string. The first entry removes the
    /// UTF-8 byte order mark character.
    /// </summary>
    public static string Transform(string text)
    {
        var value = text;

        value = _normalizations.Aggregate(value, ApplySingleNormalization);

        return value;
    }

    /// <summary>
    /// Replaces every occurrence using ordinal comparison. The text must not be null.
    /// </summary>
    private static string ApplySingleNormalization(string text, (string, string) normalization)
    {
        return text.Replace(normalization.Item1, normalization.Item2);
    }
}
