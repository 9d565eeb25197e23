namespace Obverel.ApiV2.Site.Models;

/// <summary>
/// One message (error, warning or notice) reported by the business layer.
/// </summary>
public class ApiResponseMessage
{
    /// <summary>Gets or sets the kind of message (the business layer's information type, e.g. NotFound).</summary>
    public string Type { get; set; }

    /// <summary>Gets or sets the property the message is about, for validation errors.</summary>
    public string PropertyName { get; set; }

    /// <summary>Gets or sets the text of the message.</summary>
    public string Description { get; set; }
}
