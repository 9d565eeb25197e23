using Dapper;
using Obverel.Domain.DataAccess.Models.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Filters;

namespace Obverel.Domain.DataAccess.Models.Attachments;

/// <summary>
/// Represents what we query out of the database to then pass to the attachment builder to create a view attachment
/// </summary>
public class PrivateableQueriedAttachment
    : IAttachment
{
    #region SQL Mapped Properties
    public int AttachmentId { get; set; } // Corresponds to AttachmentId
    /// <summary>
    /// AttachmentID is the member IAttachment requires; AttachmentId is a separate property, since
    /// C# names are case-sensitive.
    /// </summary>
    public int AttachmentID { get; set; } // Corresponds to AttachmentId
    public int EntityId { get; set; } // Corresponds to EntityId
    public int XOrgId { get; set; } // Corresponds to XOrgId
    public bool IsPrivate { get; set; } // Corresponds to IsPrivate
    public string? FileName { get; set; } // Shared supporting file name
    public string? OrigFileName { get; set; } // Friendly name for downloading
    /// <summary>
    /// Read-only alias of OrigFileName, so downloads get the friendly name, not the stored file
    /// name.
    /// </summary>
    public string? DownloadedFileName { get { return OrigFileName; } }
    public string? CreatedBy { get; set; } // Who created the attachment
    public DateTime? CreatedDate { get; set; } // When the attachment was created
    public long FileSize { get; set; }

    public string? FileHash { get; set; }
    public int? FileHashVersion { get; set; }
    public Guid? UnauthenticatedAccessId { get; set; }
    #endregion
}

/// <summary>
/// Represents the filter used in the query to the database
/// </summary>
public class PrivateableAttachmentFilter
    : AdvancedRootFilter<AttachmentFilter, PrivateableAttachmentSortOptions>
{
}

/// <summary>
/// The sorting order options for searching against attachments that
/// can be private or not private.
/// </summary>
public enum PrivateableAttachmentSortOptions
{
    AttachmentId,
    EntityId,
    IsPrivate
}

/// <summary>
/// The properties necessary to create an attachment.
/// </summary>
public class CreatePrivateableAttachment
{
    public int EntityId { get; set; }
    /// <summary>
    /// Insert column values are passed as Dapper DynamicParameters rather than typed properties.
    /// </summary>
    public DynamicParameters? AttachmentParameters { get; set; }
}
