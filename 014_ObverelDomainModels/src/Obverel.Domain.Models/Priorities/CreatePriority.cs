namespace Obverel.Domain.Models.Priorities;

/// <summary>
/// A <see cref="CreatePriority"></see> is used to create a priority.
/// </summary>
public class CreatePriority
{
    /// <summary>
    /// Priority Name. The name for this priority.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Display Order. The preferred order when being listed in the application as determined by ascending value.
    /// </summary>
    public double? DisplayOrder { get; set; }

    /// <summary>
    /// Edit Popup Message. The editpopup message displayed in Role Client.
    /// </summary>
    public string Message { get; set; }

    /// <summary>
    /// Color. Defines the color for the record on drag and drop boards.
    /// </summary>
    public string Color { get; set; }
}
