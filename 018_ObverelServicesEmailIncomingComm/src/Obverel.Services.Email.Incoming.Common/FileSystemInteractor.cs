/*
 * Manages attachment files under the configured attachment directory, in two areas. One is a
 * temporary area at IEM/<queue item id>/<attachment id>; the other is a flat area with one file
 * per issue attachment, named by a GUID. SaveAttachments writes incoming bytes to the temporary
 * area. MapAttachmentsToIssue then copies each file into the issue area, and
 * RemoveAttachmentFilesFolder deletes a queue item's whole temporary folder. Write and copy
 * failures are wrapped in SaveAttachmentException, which carries the attachment name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Obverel.Services.Email.Incoming.Common.Configuration;

namespace Obverel.Services.Email.Incoming.Common
{
    public class FileSystemInteractor : IFileSystemInteractor
    {
        private readonly ServiceConfiguration _serviceConfiguration;

        // ReSharper disable once SuggestBaseTypeForParameter
        public FileSystemInteractor(ServiceConfiguration serviceConfiguration)
        {
            _serviceConfiguration = serviceConfiguration;
        }

        public void SaveAttachments(Guid queueItemId, IEnumerable<Attachment> attachments)
        {
            // Only DataAttachment items carry bytes, so other attachments are skipped.
            foreach (var attachment in attachments.OfType<DataAttachment>())
            {
                SaveAttachmentToTemporaryDirectory(queueItemId, attachment);
            }
        }

        public void RemoveAttachmentFilesFolder(Guid queueItemId)
        {
            var path = GetTemporaryFolderPathForQueueItemAttachments(queueItemId);

            // Deletes recursively; Directory.Delete throws if the folder does not exist.
            Directory.Delete(path, true);
        }

        public Stream GetAttachmentDataStream(Guid queueItemId, Guid attachmentId)
        {
            var attachmentPath = GetTemporaryPathForAttachment(queueItemId, attachmentId);

            // A missing file yields an empty stream instead of an exception.
            if (!File.Exists(attachmentPath)) return Stream.Null;
            
            return File.OpenRead(attachmentPath);
        }

        public string HashAttachment(Guid attachmentId)
        {
            // Hashes the file in the issue area, not the temporary one; a missing file gives an
            // empty string.
            var path = GetPathForIssueAttachment(attachmentId);

            if (!File.Exists(path)) return string.Empty;

            var attachmentBytes = File.ReadAllBytes(path);

            return GetFileHash(attachmentBytes);
        }

        static string GetFileHash(byte[] attachmentBytes)
        {
            using (var sha256 = SHA256.Create())
            {
                var hash = sha256.ComputeHash(attachmentBytes);

                // Produces uppercase hex with no separators, so 32 hash bytes become 64
                // characters.
                return BitConverter.ToString(hash).Replace("-", String.Empty);
            }
        }


        private void SaveAttachmentToTemporaryDirectory(Guid queueItemId, DataAttachment attachment)
        {
            if (attachment == null) return;

            try
            {
                var path = GetTemporaryPathForAttachment(queueItemId, attachment.Id);

                // Creates the IEM/<queue item id> folder, or does nothing if it already exists.
                Directory.CreateDirectory(Path.GetDirectoryName(path));

                File.WriteAllBytes(path, attachment.Data);
            }
            catch (Exception exception)
            {
                throw new SaveAttachmentException(
                    $"A failure occurred when trying to save the attachment ({attachment.Name}) to the temporary directory.",
                    exception);
            }
        }
        public void MapAttachmentsToIssue(int? issueNbr, string userId, Attachment attachment, Guid filename)
        {
            // An attachment with no queue item id has no temporary file, so nothing is copied.
            if (!attachment.IncomingMessageQueueId.HasValue) return;
            try
            {
                var source = GetTemporaryPathForAttachment(attachment.IncomingMessageQueueId.Value, attachment.Id);
                var destination = GetPathForIssueAttachment(filename);

                // Without the overwrite flag, File.Copy throws if the destination exists, and that
                // error surfaces as SaveAttachmentException.
                File.Copy(source, destination);
            }
            catch (Exception exception)
            {
                throw new SaveAttachmentException(
                    $"A failure occurred when trying to copy the attachment {attachment.Name} for Issue #{issueNbr}.", exception);
            }
        }

        private string GetPathForIssueAttachment(Guid attachmentId)
        {
            return Path.Combine(_serviceConfiguration.PathToAttachmentDirectory, attachmentId.ToString("D"));
        }

        string GetTemporaryPathForAttachment(Guid queueItemId, Guid attachmentId)
        {
            return Path.Combine(_serviceConfiguration.PathToAttachmentDirectory, "IEM", queueItemId.ToString("D"), attachmentId.ToString("D"));
        }

        string GetTemporaryFolderPathForQueueItemAttachments(Guid queueItemId)
        {
            return Path.Combine(_serviceConfiguration.PathToAttachmentDirectory, "IEM", queueItemId.ToString("D"));
        }


    }
}
