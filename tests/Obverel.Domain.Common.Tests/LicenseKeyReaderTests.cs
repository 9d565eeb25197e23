using Obverel.Domain.LicenseKey.Reader;
using Xunit;

namespace Obverel.Domain.Common.Tests;

public class LicenseKeyReaderTests
{
    [Theory]
    [InlineData(null)]
    [InlineData("")]
    [InlineData("   ")]
    public void EmptyKeyDecodesToNothing(string key)
    {
        // Blank input is not an error: Decode returns null, and TryDecode returns false with a
        // null model.
        Assert.Null(LicenseKeyReader.Decode(key));
        Assert.False(LicenseKeyReader.TryDecode(key, out var model));
        Assert.Null(model);
    }

    [Theory]
    [InlineData("not a licence key")] // the format digit is not a digit
    [InlineData("2AB")] // too short for its format
    [InlineData("9ABCDEFGHIJKLMNOPQRSTUVWXYZABCDEFGHIJKLMNOPQRSTUVWXYZABCDEF")] // unknown format
    public void MalformedKeyIsRefused(string key)
    {
        // Decode throws on malformed text, while TryDecode turns the same failure into false and a
        // null model.
        Assert.ThrowsAny<Exception>(() => LicenseKeyReader.Decode(key));
        Assert.False(LicenseKeyReader.TryDecode(key, out var model));
        Assert.Null(model);
    }

    [Fact]
    public void TamperedKeyIsRefused()
    {
        // Key-shaped text of format 2 whose content does not match its checksum.
        var key = "2" + new string('K', 56);

        // A key of the right length and format still fails when its checksum does not match.
        Assert.False(LicenseKeyReader.TryDecode(key, out var model));
        Assert.Null(model);
        Assert.ThrowsAny<Exception>(() => LicenseKeyReader.Decode(key));
    }
}
