/*
 * Base class for attachment interactors. It checks uploaded files against a high-risk check and a
 * size limit, writes their bytes through IAttachmentStorage, and then passes the stored name to
 * SaveAttachmentEntityInstance, which subclasses override to record the attachment. It also saves
 * embedded images and turns stored images into PNG thumbnails. The size limit is read from the
 * "AttachmentsMaxSize" application parameter on every check, so a change to that parameter applies
 * to the next upload.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Obverel.Domain.Business.Attachments.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.DataAccess.Models.Base;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Attachments;
using AttachmentBase = Obverel.Domain.Models.Attachments.AttachmentBase;
using Microsoft.Extensions.Logging;
using SixLabors.ImageSharp;

namespace Obverel.Domain.Business.Attachments
{
    public abstract class AttachmentInteractorBase : IGenericAttachmentInteractor<AttachmentBase>
    {
        protected readonly ILogger<AttachmentInteractorBase> Logger;
        private readonly IApplicationParameterInteractor _applicationParameterInteractor;
        private readonly IAttachmentStorage _attachmentStorage;
        protected readonly IAttachmentInspector _attachmentInspector;

        /// <summary>
        /// Multiplier used both ways: the parameter is multiplied by it to get the limit, and byte
        /// counts and the limit are divided by it for messages.
        /// </summary>
        protected const int KilobyteFileConversionDenominatorValue = 1024;
        /// <summary>
        /// A limit of 0 means no cap; the parameter lookup also defaults to 0, so a missing value
        /// gives no cap.
        /// </summary>
        protected const int MaximumAttachmentFileSizeApplicationParameterValueForUnlimitedAttachmentFileSize = 0;

        protected AttachmentInteractorBase(
            ILogger<AttachmentInteractorBase> logger,
            IApplicationParameterInteractor applicationParameterInteractor,
            IAttachmentStorage attachmentStorage,
            IAttachmentInspector attachmentInspector)
        {
            Logger = logger;
            _applicationParameterInteractor = applicationParameterInteractor;
            _attachmentStorage = attachmentStorage;
            _attachmentInspector = attachmentInspector;
        }

        public async Task<FileSaveResult> SaveEmbeddedImage(FileAttachment? file)
        {
            // A null file returns an error result instead of throwing, so callers only need to
            // check Error.
            if (file == null)
            {
                return new FileSaveResult { Error = "There was no filename specified for the upload." };
            }

            try
            {
                // Location is the fixed route prefix followed by the name storage generated, which
                // is a new GUID plus the original extension, for example
                // "core/Attachment/EmbeddedImage/<guid>.png".
                var result = new FileSaveResult
                {
                    Location = "core/Attachment/EmbeddedImage/" + await _attachmentStorage.SaveEmbeddedImage(
                        file.Content,
                        file.FileName
                    ),
                };
                return result;
            }
            catch (Exception ex)
            {
                // Storage failures become an error result, so this method never throws for a
                // failed save.
                return new FileSaveResult { Error = "Saving the image to file failed." + ex.Message };
            }
        }

        /// <summary>
        /// Retrieves the thumbnail content for a given attachment by its id.
        /// </summary>
        /// <param name="attachmentId"></param>
        /// <returns></returns>
        public virtual Task<(byte[] Content, string FileName)> GetThumbnailForAttachment(int attachmentId)
        {
            // Subclasses that expose thumbnails must override this and can resolve the stored and
            // original names, then call the protected overload below.
            throw new NotImplementedException(
                "This method must be overridden in classes extending AttachmentInteractorBase");
        }

        protected async Task<(byte[] content, string fileName)> GetThumbnailForAttachment(
            string fileNameOnDisk, string originalFileName)
        {
            // With either name missing, the result is an empty byte array and an empty file name,
            // not an exception.
            var responseContent = new byte[]
            {
            };
            var responseFilename = string.Empty;
            if (!string.IsNullOrEmpty(fileNameOnDisk) && !string.IsNullOrEmpty(originalFileName))
            {
                // Storage fits the image within 640 by 480 and throws for non-image extensions;
                // the using disposes the image once its bytes are copied out.
                using var image = _attachmentStorage.GetAttachmentAsThumbnail(originalFileName, fileNameOnDisk, 640, 480);
                responseContent = await GetBytes(image);
                // The output is always PNG, so the extension is swapped: "scan.tiff" becomes
                // "scan.png".
                responseFilename = Path.GetFileNameWithoutExtension(originalFileName) + ".png";
            }

            return (responseContent, responseFilename);
        }


        private async Task<byte[]> GetBytes(Image image)
        {
            // Encodes the image as PNG into memory and returns the whole buffer.
            await using var ms = new MemoryStream();
            await image.SaveAsPngAsync(ms);

            return ms.ToArray();
        }

        protected bool IsAttachmentFileBelowApplicationMaxAttachmentFileSize(long attachmentFileSizeInBytes)
        {
            // The limit is read twice here, once for the unlimited test and once for the
            // comparison. The comparison is inclusive, so a file exactly at the limit passes.
            return IsMaximumAttachmentFileSizeUnlimited ||
                   attachmentFileSizeInBytes <= GetMaximumAttachmentFileSizeInKilobytes();
        }

        protected bool IsMaximumAttachmentFileSizeUnlimited =>
            GetMaximumAttachmentFileSizeInKilobytes() ==
            MaximumAttachmentFileSizeApplicationParameterValueForUnlimitedAttachmentFileSize;

        /// <summary>
        /// Parameter times 1024, compared against byte counts. Example: a parameter of 2048 gives
        /// 2,097,152, so a 3,000,000 byte file is rejected.
        /// </summary>
        protected int GetMaximumAttachmentFileSizeInKilobytes() => _applicationParameterInteractor
            .GetApplicationParameterValueOrDefaultAsInt32("AttachmentsMaxSize", 0, false) *
                                                                  KilobyteFileConversionDenominatorValue;

        protected string MaximumAttachmentFileSizeInKilobytesTextDescription()
        {
            var maximumAttachmentFileSizeInKilobytes = GetMaximumAttachmentFileSizeInKilobytes();

            string maximumAttachmentFileSizeInKilobytesText;
            // Same 0 sentinel as the unlimited check.
            if (maximumAttachmentFileSizeInKilobytes is 0)
            {
                maximumAttachmentFileSizeInKilobytesText = "unlimited";
            }
            else
            {
                // Divides back by 1024, so a limit of 2,097,152 displays as "2,048.00". N2 with
                // the invariant culture keeps the comma grouping and dot decimal on every server.
                var maximumAttachmentFileSizeInMegabytes =
                    (double)maximumAttachmentFileSizeInKilobytes / KilobyteFileConversionDenominatorValue;
                maximumAttachmentFileSizeInKilobytesText =
                    maximumAttachmentFileSizeInMegabytes.ToString("N2", CultureInfo.InvariantCulture);
            }

            return maximumAttachmentFileSizeInKilobytesText;
        }

        protected (bool IsValid, string ErrorMessage) ValidateAttachmentInput(FileAttachment attachment)
        {
            // Check if the file is a high-risk file type
            if (_attachmentInspector.IsHighRiskFile(attachment))
            {
                Logger.LogWarning("High-risk file detected: {FileName} is blocked from upload.", attachment.FileName);
                return (false,
                    $"Error Upload Denied: {attachment.FileName} is blocked due to system security policy.");
            }

            // Check if the file size exceeds the maximum allowed size
            if (!IsAttachmentFileBelowApplicationMaxAttachmentFileSize(attachment.FileSize))
            {
                // Integer division of a long: 3,000,000 bytes reports as 2929.
                var currentAttachmentFileSizeInKilobytes = attachment.FileSize / KilobyteFileConversionDenominatorValue;
                var maximumAttachmentFileSizeInKilobytesText = MaximumAttachmentFileSizeInKilobytesTextDescription();
                var message =
                    $"Error:  The uploaded attachment file size, ({attachment.FileSize / KilobyteFileConversionDenominatorValue} KB), exceeds the maximum permitted attachment file size, ({maximumAttachmentFileSizeInKilobytesText} KB).  Please check the size of the attachment files and try again.";
                Logger.LogWarning(
                    "The uploaded attachment file size, ({fileSize} KB), exceeds the maximum permitted attachment file size, ({maxFileSize} KB).",
                    currentAttachmentFileSizeInKilobytes,
                    maximumAttachmentFileSizeInKilobytesText
                );
                return (false, message);
            }

            return (true, string.Empty);
        }

        public virtual async Task<ServiceLayerResponse<IEnumerable<string>>> SaveUploadedAttachmentFilesFromCurrentRequest(
            IEnumerable<FileAttachment> files,
            AttachmentInput attachmentInput,
            string initiatingUserId)
        {
            var response = new ServiceLayerResponse<IEnumerable<string>>();
            var fileNames = new List<string>();
            foreach (var attachment in files.Where(a => a != null))
            {
                try
                {
                    // Each file is checked on its own. A rejected file adds a Failure entry and
                    // the loop moves on, so valid files in the same request are still saved.
                    var (isValid, errorMessage) = ValidateAttachmentInput(attachment);
                    if (!isValid)
                    {
                        response.AddInfo<Failure>(errorMessage);
                        continue;
                    }
                    // Only PrivateableAttachmentInput carries a privacy flag; every other input
                    // type saves as not private.
                    if (attachmentInput is PrivateableAttachmentInput privateableInput)
                    {
                        fileNames.Add(await SaveAttachment(initiatingUserId, attachmentInput.EntityId, attachment.FileName, attachment.Content, attachment.FileSize, privateableInput.IsPrivate));
                        continue;
                    }
                    var newFileName = await SaveAttachment(initiatingUserId, attachmentInput.EntityId, attachment.FileName, attachment.Content, attachment.FileSize, false);
                    fileNames.Add(newFileName);
                }
                catch (Exception ex)
                {
                    // Any exception from saving one file is logged and recorded as a Failure for
                    // that file only; later files still run.
                    response.AddInfo<Failure>("Saving the attachment (" + attachment.FileName + ") failed.");
                    Logger.Error(ex);
                }
            }

            // add data to our response
            return response.SetData(fileNames);
        }

        private async Task<string> SaveAttachment(string currentUserId, int entityId, string originalFileName, Stream fileContent, long fileSize, bool isPrivate)
        {
            // when the file is uploaded the file name may come in with a lot of characters in the name that we don't want
            // create a new file name with only the characters we need by using a regex
            var baseAttachmentFileName = ExtractBaseFileName(originalFileName);

            // Save the attachment to the file system with a unique name
            var timestampedAttachmentFileName = await _attachmentStorage.SaveAttachment(fileContent, originalFileName);

            // The record is written only after the file is on disk, so it can point to the stored
            // name.
            await SaveAttachmentEntityInstance(fileSize, baseAttachmentFileName, timestampedAttachmentFileName, currentUserId, entityId, isPrivate);

            return baseAttachmentFileName;
        }

        protected static string ExtractBaseFileName(string originalFileName)
        {
            // Drops any directory part, then replaces each disallowed character with an
            // underscore: "report#1 (v2).pdf" becomes "report_1 (v2).pdf".
            return ExcludedFileNameCharacters.Replace(Path.GetFileName(originalFileName) ?? string.Empty, "_");
        }

        /// <summary>
        /// Allowed characters are digits, letters in either case, space, hyphen and the listed
        /// punctuation. It is static and compiled, so every instance shares one regex.
        /// </summary>
        protected static readonly Regex ExcludedFileNameCharacters = new Regex(@"[^0-9A-Z.~`!@_$%^\(\)+=\{\} -]",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);

        public abstract Task<string> GetAttachmentFileName(int attachmentId);

        /// <summary>
        /// The default throws, so upload saving only works in subclasses that override this to
        /// write the attachment record.
        /// </summary>
        protected virtual Task SaveAttachmentEntityInstance(long fileSize, string originalAttachmentFileName,
            string timestampedAttachmentFileName, string currentUserId, int entityId, bool isPrivate)
        {
            throw new NotImplementedException();
        }
    }
}
