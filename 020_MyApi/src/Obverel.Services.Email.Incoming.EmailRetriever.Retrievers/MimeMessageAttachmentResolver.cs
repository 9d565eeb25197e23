/*
 * Finds the attachments of a parsed message and turns them into EmailAttachment models. Candidates
 * are the message's leaf body parts plus the files unpacked from any TNEF (winmail.dat) parts.
 * Each candidate is filtered by IsValidAttachment and then converted by ConvertToAttachment.
 * Ordinary parts are decoded to raw bytes, and embedded messages are serialised as .eml files.
 * File names longer than the limit are cut so that their end is kept.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Obverel.Services.Email.Common.ExtensionMethods;
using Microsoft.Extensions.Logging;
using MimeKit;
using MimeKit.Tnef;

namespace Obverel.Services.Email.Incoming.EmailRetriever.Retrievers
{
    /// <summary>
    /// Resolves various MimeMessage attachments into a common model
    /// </summary>
    public class MimeMessageAttachmentResolver : IMimeMessageAttachmentResolver
    {
        /// <summary>
        /// Assigned once in the constructor and used by every filtering and truncation step for
        /// trace logging.
        /// </summary>
        private ILogger<MimeMessageAttachmentResolver> _logger;

        public MimeMessageAttachmentResolver(ILogger<MimeMessageAttachmentResolver> _logger)
        {
            this._logger = _logger;
        }

        public IList<EmailAttachment> GetAttachments(MimeMessage mimeMessage)
        {
            // A TNEF part stays in the first sequence as well, so it goes through the same filter
            // as the attachments extracted from it.
            return mimeMessage
                .BodyParts
                .Concat(mimeMessage.BodyParts.OfType<TnefPart>().SelectMany(m => m.ExtractAttachments()))
                .Where(IsValidAttachment)
                .Select(ConvertToAttachment).ToList();
        }

        /// <summary>
        /// Checks if the given mimeEntity is a valid attachment
        /// </summary>
        /// <remarks>
        /// Checks against multiple sources as TNEF attachments are not designated as attachments, rather they are designated through ContentType[x-ms-exchange-conversation-clutter]
        /// </remarks>
        /// <param name="mimeEntity"></param>
        /// <returns></returns>
        private bool IsValidAttachment(MimeEntity mimeEntity)
        {
            _logger.LogEntry();
            // The logged name falls back from the content-type name to the disposition file name
            // and then to a fixed placeholder.
            _logger.LogIncomingValues(new { contentTypeName = mimeEntity?.ContentType?.Name ?? mimeEntity?.ContentDisposition?.FileName ?? "Untitled Attachment" });
            var contentType = mimeEntity?.ContentType;
            LogFactorsThatDetermineAttachmentValidity(mimeEntity, contentType);
            // A part needs a content type plus any one of: a name, attachment disposition, any
            // disposition, or message/rfc822 type. Example: an inline image with
            // "Content-Disposition: inline" passes through the disposition test, while a plain
            // text body part with no name and no disposition is rejected.
            var isValid = contentType != null 
                && (contentType.Name != null || mimeEntity.IsAttachment || mimeEntity.ContentDisposition != null || IsEmbeddedMessageMimeType(contentType));
            _logger.LogOutgoingValues(new { isValid });
            _logger.LogExit();
            return isValid;
        }

        /// <summary>
        /// Is the Mime Content an email that is embedded in the current email as an attachment
        /// </summary>
        /// <param name="contentType">The MIME Content Type for the current mail part</param>
        /// <returns>True if the content type is an embedded email</returns>
        private static bool IsEmbeddedMessageMimeType(ContentType contentType)
        {
            return contentType.MimeType == "message/rfc822";
        }

        private void LogFactorsThatDetermineAttachmentValidity(MimeEntity mimeEntity, ContentType contentType)
        {
            this._logger.Log(LogLevel.Trace, "contentType != null: {B}", contentType != null);
            this._logger.Log(LogLevel.Trace, "contentType.Name != null: {B}", contentType?.Name != null);
            this._logger.Log(LogLevel.Trace, "mimeEntity.IsAttachment: {MIMEEntityIsAttachment}", mimeEntity?.IsAttachment);
        }

        private EmailAttachment ConvertToAttachment(MimeEntity mimeEntity)
        {
            // The name prefers ContentType.Name over the disposition file name. DecodeTo removes
            // the transfer encoding, such as base64, so Data holds the raw file bytes.
            if (mimeEntity is MimePart mimeContentEntity && (mimeEntity.ContentDisposition != null || mimeEntity.ContentType?.Name != null))
                return new EmailAttachment() { FileName = EnsureFileIsUnder450Characters(mimeEntity.ContentType?.Name ?? mimeContentEntity.ContentDisposition?.FileName), Data = GetAttachmentData(mimeContentEntity.Content) };
            // An embedded message is named from its subject plus ".eml". A null subject gives just
            // ".eml", because concatenating null yields an empty string.
            if (mimeEntity is MessagePart mimeEmailEntity && mimeEmailEntity.Message != null)
            {
                return new EmailAttachment
                {
                    FileName = EnsureFileIsUnder450Characters(mimeEmailEntity.Message.Subject + ".eml"),
                    Data = GetMessageData(mimeEmailEntity)
                };
            }

            return null;
        }

        private byte[] GetMessageData(MessagePart messagePart)
        {
            using var stream = new MemoryStream();
            // WriteTo serialises the MIME entity itself instead of decoding content, which keeps
            // the embedded message's own formatting intact.
            messagePart.WriteTo(stream);
            return stream.ToArray();
        }

        private byte[] GetAttachmentData(IMimeContent mimeContent)
        {
            using var stream = new MemoryStream();
            mimeContent.DecodeTo(stream);
            return stream.ToArray();
        }

        private string EnsureFileIsUnder450Characters(string originalFileName)
        {
            // Names shorter than 450 characters, and null, are returned unchanged.
            if ((originalFileName?.Length ?? 0) < 450) return originalFileName;
            // The last 450 characters are kept, so the extension survives. Example: a
            // 500-character name gives Substring(50), which leaves 450 characters ending in the
            // original extension.
            var transformedFileName = originalFileName.Substring(originalFileName.Length - 450);
            this._logger.Log(LogLevel.Trace, "The Attachment {OriginalFileName} was truncated to {Last450CharactersOfFileName}", originalFileName, transformedFileName);
            return transformedFileName;
        }
    }
}
