using Microsoft.Extensions.Logging.Abstractions;
using Obverel.Domain.Business.Attachments;
using Xunit;

namespace Obverel.Domain.Business.Tests.Imports;

/// <summary>Uploaded files are judged by their extension and by their leading bytes, whatever they are called.</summary>
public class AttachmentInspectorTests
{
    private readonly AttachmentInspector _inspector = new(NullLogger<AttachmentInspector>.Instance);

    /// <summary>
    /// "photo.jpg" holds executable bytes, so the content outranks a harmless-looking extension.
    /// The png is the only case that must pass.
    /// </summary>
    public static TheoryData<string, byte[], bool> Files => new()
    {
        { "report.dat", [0x7F, 0x45, 0x4C, 0x46, 0x02, 0x01, 0x01, 0x00], true },  // ELF executable, format declared by the business code
        { "photo.jpg", [0x4D, 0x5A, 0x90, 0x00, 0x03, 0x00, 0x00, 0x00], true },   // Windows executable
        { "setup.ps1", "Write-Host hi"u8.ToArray(), true },                          // script extension
        { "image.png", [0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A], false },
    };

    [Theory]
    [MemberData(nameof(Files))]
    public void High_risk_files_are_recognised(string fileName, byte[] content, bool highRisk)
    {
        // The inspector gets the stream at position 0, as an upload would arrive.
        var attachment = new FileAttachment { FileName = fileName, Content = new MemoryStream(content), FileSize = content.Length };

        Assert.Equal(highRisk, _inspector.IsHighRiskFile(attachment));
        Assert.Equal(0, attachment.Content.Position); // the upload can still be saved whole
    }
}
