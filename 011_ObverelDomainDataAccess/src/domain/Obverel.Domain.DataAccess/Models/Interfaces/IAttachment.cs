namespace Obverel.Domain.DataAccess.Models.Interfaces;

/// <summary>
/// Implementers must expose AttachmentID with this exact casing; a property with different casing
/// does not satisfy it.
/// </summary>
public interface IAttachment
{
    int AttachmentID { get; set; } // Corresponds to AttachmentId
    string? FileName { get; set; } // Shared supporting file name
    string? OrigFileName { get; set; } // Friendly name for downloading
    string? CreatedBy { get; set; } // Who created the attachment
    DateTime? CreatedDate { get; set; } // When the attachment was created
    long FileSize { get; set; } // Size of the file

}
