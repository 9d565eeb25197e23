using Obverel.ApiV2.Site.Models.Interfaces;
using Swashbuckle.AspNetCore.Annotations;
using System;

namespace Obverel.ApiV2.Site.Models.DTO.Attachments
{
    /// <summary>
    /// The scheme for Attachment.
    /// </summary>
    public class AttachmentDTO : IModifiedAudit, ICreatedAudit
    {
        #region Required Columns

        /// <summary>
        /// Id of the attachment.
        /// </summary>
        [SwaggerSchema(Description = "__IID", Nullable = false, ReadOnly = true)]
        public int Iid { get; set; }

        /// <summary>
        /// Id of the issue the attachment belongs to.
        /// </summary>
        [SwaggerSchema(Nullable = false, ReadOnly = true)]
        public int IssueId { get; set; }

        #endregion
        #region Nullable Columns
        /// <summary>
        /// Physical file name on the server.
        /// </summary>
        [SwaggerSchema(Description = "Physical file name on the server.", Nullable = false, ReadOnly = true)]
        public string FileName { get; set; }

        /// <summary>
        /// The original file name at the time of upload.
        /// </summary>
        [SwaggerSchema(Description = "The original file name at the time of upload.", Nullable = false, ReadOnly = true)]
        public string OriginalFileName { get; set; }

        /// <summary>
        /// File size in bytes.
        /// </summary>
        [SwaggerSchema(Description = "File size in bytes.", Nullable = true, ReadOnly = true)]
        public int? FileSize { get; set; }

        /// <summary>
        /// Indicates whether the file is private.
        /// </summary>
        [SwaggerSchema(Nullable = true, ReadOnly = true)]
        public bool IsPrivate { get; set; } = false;

        /// <summary>
        /// SHA256 hash of the file contents.
        /// </summary>
        [SwaggerSchema(Description = "SHA256 hash of the file contents", Nullable = false, ReadOnly = true)]
        public string FileHash { get; set; }

        /// <summary>
        /// The hash version number. 1 = contents only, 2 = metadata + contents.
        /// </summary>
        [SwaggerSchema(Nullable = false, ReadOnly = true)]
        public int FileHashVersion { get; set; }

        /// <summary>
        /// ModifiedBy
        /// </summary>
        [SwaggerSchema(Description = "__modifiedByUserIid", Nullable = true, ReadOnly = true)]
        public int? ModifiedByUserIid { get; set; }

        /// <summary>
        /// ModifiedDate
        /// </summary>
        [SwaggerSchema(Description = "__modifiedDate", Nullable = true, ReadOnly = true)]
        public DateTimeOffset? ModifiedDate { get; set; }

        /// <summary>
        /// CreatedBy
        /// </summary>
        [SwaggerSchema(Description = "__createdByUserIid", Nullable = true, ReadOnly = true)]
        public int? CreatedByUserIid { get; set; }

        /// <summary>
        /// CreatedDate
        /// </summary>
        [SwaggerSchema(Description = "__createdDate", Nullable = false, ReadOnly = true)]
        public DateTimeOffset? CreatedDate { get; set; }
        #endregion
    }
}
