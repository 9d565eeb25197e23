/*
 * Validates, stores and previews uploaded attachments. Uploads are checked against a configurable
 * size limit and, when an application parameter enables it, a high-risk file block; the caller's
 * save callback then gets a sanitized file name. Embedded images go straight to attachment storage
 * and come back as a relative location or an error message. Previews ask storage for a thumbnail
 * and encode it as PNG bytes. The size limit is read once per instance, on first use, through a
 * Lazy value.
 */
using System.Text.RegularExpressions;
using Obverel.Domain.Business.Attachments.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Common.Globals;
using SixLabors.ImageSharp;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Attachments
{
    public class AttachmentInteractor : IAttachmentInteractor
    {
        private readonly ILogger<AttachmentInteractor> _logger;
        private readonly IAttachmentStorage _attachmentStorage;
        private readonly IApplicationParameterInteractor _applicationParameterInteractor;
        private readonly IAttachmentInspector _attachmentInspector;
        
        /// <summary>
        /// Matches every character outside digits, letters (either case, because of IgnoreCase),
        /// space and the listed punctuation, so ExtractBaseFileName can replace each one with an
        /// underscore.
        /// </summary>
        private static readonly Regex ExcludedFileNameCharacters = new Regex(@"[^0-9A-Z.~`!@_$%^\(\)+=\{\} -]", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        
        /// <summary>
        /// Despite its name, this holds the limit in bytes: a parameter of 2048 is stored as
        /// 2,097,152, which the size error message divides back down to 2048KB.
        /// </summary>
        private readonly Lazy<int> _maximumAttachmentFileSizeInKilobytes;
        /// <summary>
        /// A missing parameter defaults to this value, and 0 * 1024 is still 0, so the size check
        /// is skipped entirely.
        /// </summary>
        private const int UnlimitedAttachmentFileSize = 0;

        public AttachmentInteractor(
            ILogger<AttachmentInteractor> logger,
            IAttachmentStorage attachmentStorage,
            IApplicationParameterInteractor applicationParameterInteractor,
            IAttachmentInspector attachmentInspector)
        {
            _logger = logger;
            _attachmentStorage = attachmentStorage;
            _applicationParameterInteractor = applicationParameterInteractor;
            _attachmentInspector = attachmentInspector;
            _maximumAttachmentFileSizeInKilobytes = new Lazy<int>(GetMaximumAttachmentFileSizeInKilobytes);
        }

        public async Task<(byte[]? image, string? fileName)> GetAttachmentPreview(string? fileNameOnDisk,
            string? originalFileName)
        {
            var previewImage = (byte[]?)null;
            // Both names are required. If either is null or empty, the method returns (null, null)
            // without touching storage.
            if (string.IsNullOrEmpty(fileNameOnDisk) || string.IsNullOrEmpty(originalFileName))
                return (previewImage, null);

            // The thumbnail is disposed when the method exits, after GetBytes has copied its PNG
            // encoding into an array.
            using var thumbnail = _attachmentStorage.GetAttachmentAsThumbnail(originalFileName, fileNameOnDisk, 640, 480);
            previewImage = await GetBytes(thumbnail);

            // Only the extension changes, so "scan.tiff" is returned as "scan.png" to match the
            // PNG bytes.
            return new(previewImage, Path.GetFileNameWithoutExtension(originalFileName) + ".png");
        }

       public async Task<(bool isValid, string reason)> ValidateAndSaveAttachment(FileAttachment attachment, Func<string, Task>? saveFunc)
        {
            // The size check runs before the high-risk check, so an oversized risky file gets the
            // size message.
            if (!IsAttachmentFileBelowApplicationMaxAttachmentFileSize(attachment.FileSize))
            {
                return (false,$"{attachment.FileName} is above the maximum file size of {_maximumAttachmentFileSizeInKilobytes.Value / 1024}KB.");
            }

            // A high-risk file is rejected only when AttachmentBlockHighRisk is true; an absent
            // parameter defaults to false and lets it through.
            if (_attachmentInspector.IsHighRiskFile(attachment) && _applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(Globals.ApplicationParameter.AttachmentBlockHighRisk, defaultValue: false))
            {
                _logger.LogWarning("High-risk file detected: {FileName} is blocked from upload.", attachment.FileName);
                return (false, $"Error Upload Denied: {attachment.FileName} is blocked due to system security policy.");
            }

            try
            {
                // With a null callback, the method only validates and reports success without
                // saving anything.
                if (saveFunc != null)
                {
                    var baseFileName = ExtractBaseFileName(attachment.FileName);
                    await saveFunc(baseFileName);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "An error occurred attempting to save an attachment.");
                // Exceptions from the callback are logged and then rethrown, not turned into an
                // invalid result.
                throw;
            }

            return (true, "");
        }

        public async Task<FileSaveResult> SaveEmbeddedImage(FileAttachment file)
        {
            // A null attachment becomes an error result instead of an exception.
            if (file == null)
            {
                return new FileSaveResult { Error = "There was no filename specified for the upload." };
            }

            try
            {
                var baseFileName = await _attachmentStorage.SaveEmbeddedImage(file.Content!, file.FileName);
                return new FileSaveResult { Location = $"core/Attachment/EmbeddedImage/{baseFileName}" };
            }
            catch (Exception ex)
            {
                // Any storage exception is returned as an error result, with its message appended
                // directly after the fixed text.
                return new FileSaveResult { Error = $"Saving the image to file failed.{ex.Message}" };
            }
        }

        private bool IsAttachmentFileBelowApplicationMaxAttachmentFileSize(long attachmentFileSizeInBytes)
        {
            return IsMaximumAttachmentFileSizeUnlimited || attachmentFileSizeInBytes <= _maximumAttachmentFileSizeInKilobytes.Value;
        }

        private bool IsMaximumAttachmentFileSizeUnlimited => _maximumAttachmentFileSizeInKilobytes.Value == UnlimitedAttachmentFileSize;

        private int GetMaximumAttachmentFileSizeInKilobytes()
        {
            return _applicationParameterInteractor
                       .GetApplicationParameterValueOrDefaultAsInt32(Globals.ApplicationParameter.AttachmentsMaxSize, UnlimitedAttachmentFileSize)
                   * 1024; //maximumAttachmentFileSizeInKilobytes is checked against the actual file size in bytes.  Convert from kilobytes to bytes.
        }
        
        private static async Task<byte[]> GetBytes(SixLabors.ImageSharp.Image image)
        {
            using MemoryStream ms = new MemoryStream();
            await image.SaveAsPngAsync(ms);

            return ms.ToArray();
        }
        
        protected static string ExtractBaseFileName(string originalFileName)
        {
            // Directory parts are dropped first, so "docs/report#1.pdf" becomes "report_1.pdf".
            return ExcludedFileNameCharacters.Replace(Path.GetFileName(originalFileName) ?? string.Empty, "_");
        }
    }
}
