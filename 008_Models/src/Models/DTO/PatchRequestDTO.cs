using Obverel.Domain.Models;

namespace Obverel.ApiV2.Site.Models.DTO;

/// <summary>
/// One operation of a PATCH request (RFC 6902): the operation, the path of the field and the value.
/// </summary>
public class PatchRequestDTO
{
    /// <summary>Gets or sets the operation.</summary>
    public PatchOperation Op { get; set; }

    /// <summary>Gets or sets the path of the field.</summary>
    public string Path { get; set; }

    /// <summary>Gets or sets the value.</summary>
    public object Value { get; set; }
}
