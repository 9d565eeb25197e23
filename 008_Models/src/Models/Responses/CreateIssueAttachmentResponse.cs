using System.Collections.Generic;

namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of a response carrying IEnumerable&lt;AttachmentDTO&gt;.</summary>
public class CreateIssueAttachmentResponse : ApiResponse<IEnumerable<DTO.Attachments.AttachmentDTO>> { }
