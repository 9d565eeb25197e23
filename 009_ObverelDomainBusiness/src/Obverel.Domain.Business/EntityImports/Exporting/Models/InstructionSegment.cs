namespace Obverel.Domain.Business.EntityImports.Exporting.Models;

/// <summary>
/// One run of instruction text. IsBold and IsRed default to false, so plain text needs only Text.
/// </summary>
public class InstructionSegment
{
    public required string Text { get; init; }

    /// <summary>
    /// Whether the text should be formatted bold.
    /// 
    /// ⚠️ Do not remove. Bold text is used when writing instructions for the importer.
    /// </summary>
    public bool IsBold { get; init; }

    /// <summary>
    /// Whether the text should be formatted red-colored.
    /// 
    /// ⚠️ Do not remove. Red color is used for the entire instructions for the importer.
    /// </summary>
    public bool IsRed { get; init; }
}
