using Microsoft.AspNetCore.Http;
using Swashbuckle.AspNetCore.Annotations;
using System;
using System.ComponentModel.DataAnnotations;

namespace Obverel.ApiV2.Site.Models.DTO.Attachments
{
    /// <summary>
    /// The scheme for a _Create_Model.
    /// </summary>
    [SwaggerSchema(Description = "__Create_Model", Required = new string[] { "File" })]
    public class CreateAttachmentDTO
    {
        /// <summary>
        /// Whether the file is private.
        /// </summary>
        [SwaggerSchema(Description = "Defaults to 'False'.", Nullable = true)]
        public bool IsPrivate { get; set; } = false;

        /// <summary>
        /// The file to upload.
        /// </summary>
        [SwaggerSchema(Nullable = false)]
        public IFormFile[] File { get; set; }
    }
}
