namespace Obverel.Domain.Business.EntityImports.Exporting.Models;

public class InstructionRow
{
    public InstructionRow()
    {
    }

    /// <summary>One line of a column table: field, required, options, default, example and notes, empty parts left out.</summary>
    public InstructionRow(string? field, string? required, string? options, string? defaultValue, string? example, string? notes = null)
    {
        // Null and empty parts are dropped, so no blank cells or doubled separators appear. For
        // example ("Name", "Yes", null, "", "Text") gives "Name | Yes | Text".
        var parts = new[] { field, required, options, defaultValue, example, notes }.Where(p => !string.IsNullOrEmpty(p));
        // A row with no field name is treated as a table heading: bold text and a background, like
        // Header.
        Segments = [new InstructionSegment { Text = string.Join(" | ", parts), IsBold = field == null }];
        HasBackground = field == null;
    }

    /// <summary>
    /// The constructors and factories always set this. An object created with the parameterless
    /// constructor holds null until an initializer sets it.
    /// </summary>
    public List<InstructionSegment> Segments { get; init; } = null!;
    /// <summary>True when the row has a background color (header rows). Controls text color rendering.</summary>
    public bool HasBackground { get; init; }

    /// <summary>Header row: bold text, filled with the theme background color.</summary>
    public static InstructionRow Header(string text) => new()
    {
        HasBackground = true,
        Segments = [new InstructionSegment { Text = text, IsBold = true }]
    };

    /// <summary>Plain instruction paragraph.</summary>
    public static InstructionRow Plain(string text) => new()
    {
        Segments = [new InstructionSegment { Text = text }]
    };

    /// <summary>Instruction line containing a single required-in-red portion.</summary>
    public static InstructionRow Required(string text) => new()
    {
        Segments = [new InstructionSegment { Text = text, IsBold = true, IsRed = true }]
    };

    /// <summary>Empty spacer row.</summary>
    public static InstructionRow Spacer() => new()
    {
        Segments = [new InstructionSegment { Text = "" }]
    };

    /// <summary>Multi-segment instruction row with multiple styled parts.</summary>
    public static InstructionRow Rich(params InstructionSegment[] segments) => new()
    {
        Segments = [.. segments]
    };
}
