using System;
using System.Collections.Generic;
using System.IO;

namespace Obverel.Services.Email.Incoming.Common
{
  /// <summary>
  /// Interaction with the server's file system to safely save, load, and remove attachments
  /// </summary>
  public interface IFileSystemInteractor
  {
    /// <summary>
    /// Associate an Attachment's Guid with an Issue Number (if available)
    /// </summary>
    /// <param name="issueNbr">Issue Number (if available)</param>
    /// <param name="userId">User Id</param>
    /// <param name="attachment">Associated Attachment</param>
    /// <param name="filename">Name of File</param>
    void MapAttachmentsToIssue(int? issueNbr, string userId, Attachment attachment, Guid filename);

    /// <summary>
    /// Save a Guid Attachment File in the attachments directory under the queueItemId guid.
    /// The filename is always a Guid, to remove any chance of collision. Saves file from Attachment 
    /// InfoObject
    /// </summary>
    /// <param name="queueItemId">directory name of queued email Guid </param>
    /// <param name="attachments">Associated Attachment</param>
    void SaveAttachments(Guid queueItemId, IEnumerable<Attachment> attachments);

    /// <summary>
    /// Removes all files and the directory associated with a given attachment's queueItemId
    /// </summary>
    /// <param name="queueItemId">directory name of queued email Guid</param>
    void RemoveAttachmentFilesFolder(Guid queueItemId);

    /// <summary>
    /// Fetch a Filestream Stream using a specified Filename
    /// </summary>
    /// <param name="queueItemId">directory name of queued email Guid </param>
    /// <param name="attachmentId">Guid of the attachment file</param>
    Stream GetAttachmentDataStream(Guid queueItemId, Guid attachmentId);

    /// <summary>
    /// HashAttachment using a specified Filename
    /// </summary>
    /// <param name="attachmentId">Guid of the attachment file</param>
    string HashAttachment(Guid attachmentId);
  }

}
