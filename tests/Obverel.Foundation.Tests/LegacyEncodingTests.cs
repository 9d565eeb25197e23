/*
 * Round-trip tests for the named Encoder fields of LegacyEncoding. Each case gives a public static
 * field name, an input and the exact encoded output. The test fetches the field by reflection,
 * checks Encode against the expected text, then checks that Decode turns it back into the input.
 * Together the cases pin down which characters each encoder changes.
 */
using Obverel.Domain.Encoding;
using Xunit;

namespace Obverel.Foundation.Tests;

public class LegacyEncodingTests
{
    /// <summary>
    /// The text holds an apostrophe, angle brackets, an ampersand, double quotes and a tilde, so
    /// each case shows which of these an encoder rewrites. For example, StringAsHtmlForNotes keeps
    /// the quotes but turns ~ into &amp;#126;.
    /// </summary>
    private const string Text = "O'Brien <b> & \"q\" ~";

    [Theory]
    [InlineData(nameof(LegacyEncoding.StringAsHtml), Text, "O'Brien &lt;b&gt; &amp; &quot;q&quot; ~")]
    [InlineData(nameof(LegacyEncoding.StringAsHtmlForNotes), Text, "O'Brien &lt;b&gt; &amp; \"q\" &#126;")]
    [InlineData(nameof(LegacyEncoding.StringAsDoubledApostropheHtml), Text, "O''Brien &lt;b&gt; &amp; &quot;q&quot; ~")]
    [InlineData(nameof(LegacyEncoding.StrangeEncoderForAssetLocationName), Text, "O''Brien &lt;b&gt; &amp; &quot;q&quot; ~")]
    [InlineData(nameof(LegacyEncoding.StringAsQuadrupledApostropheHtml), Text, "O''''Brien &lt;b&gt; &amp; &quot;q&quot; ~")]
    [InlineData(nameof(LegacyEncoding.UserIdAsUrlParameter), "abc", "a%7BYWJj%7Dx")]
    [InlineData(nameof(LegacyEncoding.DoubleApostropheAndGreaterThanLessThanSymbols), Text, "O''Brien &lt;b&gt; & \"q\" ~")]
    [InlineData(nameof(LegacyEncoding.HtmlOnlyEncoder), Text, "O&#39;Brien &lt;b&gt; &amp; &quot;q&quot; ~")]
    [InlineData(nameof(LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets), Text, "O'Brien &amp;lt;b&amp;gt; &amp; &quot;q&quot; ~")]
    [InlineData(nameof(LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe), Text, "O''Brien &lt;b&gt; &amp; &quot;q&quot; ~")]
    [InlineData(nameof(LegacyEncoding.GreaterThanLessThanSymbols), Text, "O'Brien &lt;b&gt; & \"q\" ~")]
    [InlineData(nameof(LegacyEncoding.None), Text, Text)]
    public void EncodesOnlyItsCharactersAndDecodesBack(string encoderName, string text, string encoded)
    {
        // GetField finds a public static field by name, and GetValue(null) reads it without an
        // instance. A renamed field makes GetField return null, and the test then fails with a
        // NullReferenceException.
        var encoder = (Encoder)typeof(LegacyEncoding).GetField(encoderName).GetValue(null);

        Assert.Equal(encoded, encoder.Encode(text));
        Assert.Equal(text, encoder.Decode(encoded));
    }
}
