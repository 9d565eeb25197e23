using System;
using System.IO;
using System.Threading.Tasks;
using Obverel.Domain.Business.Attachments.Interfaces;
using Obverel.Domain.Common.Wrappers.Interfaces;
using Microsoft.Extensions.Logging;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Processing;

namespace Obverel.Domain.Business.Attachments
{
    /// <summary>
    /// Maps each attachment category to its folder from IAttachmentIOWrapper. Files are always
    /// written under GUID names and never under the caller's name. Only embedded images and user
    /// photos keep the original extension.
    /// </summary>
    public class AttachmentStorage : IAttachmentStorage
    {
        private IAttachmentIOWrapper _attachmentIO;
        private IFileSystemWrapper _fileSystemWrapper;
        private ILogger<AttachmentStorage> _logger;

        public AttachmentStorage(IAttachmentIOWrapper attachmentIO, IFileSystemWrapper fileSystemWrapper, ILogger<AttachmentStorage> logger)
        {
            _attachmentIO = attachmentIO;
            _fileSystemWrapper = fileSystemWrapper;
            _logger = logger;
        }

        /// <summary>
        /// Saves the image file to disk so it can be emdeded within an email.
        /// </summary>
        /// <param name="content"></param>
        /// <param name="originalFileName">The file name of the image.</param>
        /// <returns></returns>
        public Task<string> SaveEmbeddedImage(Stream content, string originalFileName)
        {
            return SaveFileToDiskWithExtension(content, _attachmentIO.GetEmbeddedImagesFolderPath(), originalFileName);
        }

        public Task<string> SaveAttachment(Stream content, string originalFileName)
        {
            // The stored name is a bare GUID with no extension. The original file name is only
            // validated, not used in the name.
            return SaveFileToDisk(content, _attachmentIO.GetAttachmentFolderPath(), originalFileName);
        }

        public Task<string> SaveTrakPCAttachment(Stream content, string originalFileName)
        {
            return SaveFileToDisk(content, _attachmentIO.GetTrakPcFolderPath(), originalFileName);
        }

        /// <summary>
        /// Saves the attachment to disk.
        /// </summary>
        /// <param name="content">The attachment file upload data.</param>
        /// <param name="originalFileName">The attachment file name.</param>
        /// <returns></returns>
        public Task<string> SaveUserPhotoAttachment(Stream content, string originalFileName)
        {
            return SaveFileToDiskWithExtension(content, _attachmentIO.GetAttachmentFolderPath(), originalFileName);
        }

        public Task<string> SaveKBAttachment(Stream content, string originalFileName)
        {
            return SaveFileToDisk(content, _attachmentIO.GetKBAttachmentFolderPath(), originalFileName);
        }

        public Task<string> SaveSurveyAttachment(Stream content, string originalFileName)
        {
            return SaveFileToDisk(content, _attachmentIO.GetSurveyAttachmentFolderPath(), originalFileName);
        }

        /// <summary>
        /// The subfolder is the enum member's name. SaveLocation.Logos writes to "&lt;dynamic files
        /// folder&gt;/Logos", the same folder GetPathToLogo reads from, so renaming a member moves
        /// where files are saved and found.
        /// </summary>
        public Task<string> Save(Stream content, string originalFileName, SaveLocation saveLocation)
        {
            return SaveFileToDisk(content, Path.Combine(_attachmentIO.GetDynamicFilesFolderPath(), saveLocation.ToString()),
                originalFileName);
        }

        /// <summary>
        /// Delete Attachment
        /// </summary>
        /// <param name="filename"></param>
        public void DeleteAttachment(string filename)
        {
            // The file name is combined with the attachment folder as given. No existence check
            // happens here.
            var fullPathToAttachment = Path.Combine(_attachmentIO.GetAttachmentFolderPath(), filename);
            _fileSystemWrapper.Delete(fullPathToAttachment);
        }

        /// <summary>
        /// Returns null both for a blank name and for a file that does not exist, and logs a
        /// warning in each case.
        /// </summary>
        public string GetPathToAttachment(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                _logger.LogWarning("Attachment filename is null or empty.");
                return null;
            }
            var fullyQualified = Path.Combine(_attachmentIO.GetAttachmentFolderPath(), fileName);

            if (_fileSystemWrapper.FileExists(fullyQualified))
            {
                return fullyQualified;
            }
            _logger.LogWarning("Attachment {filename} does not exist.", fileName);
            return null;
        }

        public string GetPathToLogo(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                _logger.LogWarning("Logo filename is null or empty.");
                return null;
            }
            var fullyQualified = Path.Combine(_attachmentIO.GetDynamicFilesFolderPath(), SaveLocation.Logos.ToString(), fileName);

            if (_fileSystemWrapper.FileExists(fullyQualified))
            {
                return fullyQualified;
            }
            _logger.LogWarning("Logo {filename} does not exist.", fileName);
            return null;
        }

        private static readonly string[] _imageFileTypes = new[] { ".bmp", ".gif", ".jpg", ".jpeg", ".png", ".tif", ".tiff" };
        /// <summary>
        /// Only the extension of the name is compared, after lower-casing, so "PHOTO.JPG" matches
        /// ".jpg". Nothing else about the file is inspected.
        /// </summary>
        private static bool IsFilenameForKnownImageType(string fileName)
        {
            return Array.Exists(_imageFileTypes, e => Path.GetExtension(fileName).ToLower() == e);
        }

        /// <summary>
        /// If the original filename isn't an image type an exception is thrown.
        /// </summary>
        /// <param name="fileName">The attachment file name on disk.</param>
        /// <param name="originalFileName">The files original fileName.</param>
        /// <param name="width">The width of the thumbnail image. Provide 0 to ignore width.</param>
        /// <param name="height">The height of the thumbnail image. Provide 0 to ignore height.</param>
        /// <returns></returns>
        public Image GetAttachmentAsThumbnail(string originalFileName, string fileName, int width, int height)
        {
            // The type check uses the original name, because stored attachment names carry no
            // extension.
            if (!IsFilenameForKnownImageType(originalFileName))
            {
                throw new ArgumentException(@"Only image files can be resized.", nameof(originalFileName));
            }

            // The lookup is by the stored name, which is unrelated to the original name checked
            // above.
            var fileToResizePath = GetPathToAttachment(fileName);

            // passing in 0 or negative numbers throws an exception so we should never allow those numbers to be passed in
            width = width <= 0 ? int.MaxValue : width;
            height = height <= 0 ? int.MaxValue : height;

            // load the original image into the image processor
            var img = Image.Load(_fileSystemWrapper.GetFileBytes(fileToResizePath));

            // A bound of int.MaxValue, which replaces a bound of 0 or less, can never trigger a
            // resize. Passing 0 for one side to Resize keeps the aspect ratio, so 1000x800 with a
            // 640x480 bound becomes 600x480. An image smaller than both bounds is returned at its
            // own size, never enlarged.
            if (img.Height >= height)
            {
                img.Mutate(x => x.Resize(0, height));
            }
            else if (img.Width >= width)
            {
                img.Mutate(x => x.Resize(width, 0));
            }

            // The caller owns the returned Image and must dispose it.
            return img;
        }

        /// <summary>
        /// Retrieves the specified attachment as a stream.
        /// </summary>
        /// <param name="fileName">Attachment filename.</param>
        /// <returns></returns>
        public Stream GetAttachment(string fileName)
        {
            var fileToGetPath = GetPathToAttachment(fileName);

            return _fileSystemWrapper.GetFileStream(fileToGetPath);
        }

        /// <summary>
        /// Returns the full path to the requested embedded image.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public string GetPathToEmbeddedImage(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                _logger.LogWarning("Embedded image filename is null or empty.");
                return null;
            }
            var fullyQualified = Path.Combine(_attachmentIO.GetEmbeddedImagesFolderPath(), fileName);

            if (_fileSystemWrapper.FileExists(fullyQualified))
            {
                return fullyQualified;
            }
            _logger.LogWarning("Embedded image {filename} does not exist.", fileName);
            return null;
        }

        /// <summary>
        /// Retrieves the specified embedded image as a stream.
        /// </summary>
        /// <param name="fileName">Embedded image filename.</param>
        /// <returns></returns>
        public Stream GetEmbeddedImage(string fileName)
        {
            var fileToGetPath = GetPathToEmbeddedImage(fileName);

            return _fileSystemWrapper.GetFileStream(fileToGetPath);
        }

        /// <summary>
        /// Returns the full path to the requested billing export.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public string GetPathToBillingExport(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                _logger.LogWarning("Billing export filename is null or empty.");
                return null;
            }
            var fullyQualified = Path.Combine(_attachmentIO.GetBillingFolderPath(), fileName);

            if (_fileSystemWrapper.FileExists(fullyQualified))
            {
                return fullyQualified;
            }
            _logger.LogWarning("Billing export {filename} does not exist.", fileName);
            return null;
        }

        /// <summary>
        /// Retrieves the specified billing export as a stream.
        /// </summary>
        /// <param name="fileName">Billing export filename.</param>
        /// <returns></returns>
        public Stream GetBillingExport(string fileName)
        {
            var fileToGetPath = GetPathToBillingExport(fileName);

            return _fileSystemWrapper.GetFileStream(fileToGetPath);
        }

        public byte[] GetLogoBytes(string fileName)
        {
            var fileToGetPath = GetPathToLogo(fileName);
            // A missing or blank logo gives an empty array, not null.
            if (fileToGetPath is not null)
            {
                return _fileSystemWrapper.GetFileBytes(fileToGetPath);
            }
            return Array.Empty<byte>();
        }

        /// <summary>
        /// Saves a file stream to disk using a unique file name without an extension.
        /// </summary>
        /// <param name="content"></param>
        /// <param name="folderPath">The folder path where the file will be saved.</param>
        /// <param name="originalFileName">The original file name to check against.</param>
        /// <returns></returns>
        private async Task<string> SaveFileToDisk(Stream content, string folderPath, string originalFileName)
        {
            // A fresh GUID per save means saving the same original name twice never overwrites the
            // earlier file.
            var saveFileName = GenerateUniqueFilename();

            return await SaveFileToDiskAsFilename(content, folderPath, saveFileName, originalFileName);
        }

        /// <summary>
        /// Saves a file stream to disk using a unique file name.  The source file name is used to
        /// extract its extension after which time a unique name with the extension is generated
        /// and so used to save the file to disk.
        /// </summary>
        /// <param name="content"></param>
        /// <param name="folderPath">The folder path where the file will be saved.</param>
        /// <param name="originalFileName">The original file name used to erive the file extension.</param>
        /// <returns></returns>
        private async Task<string> SaveFileToDiskWithExtension(Stream content, string folderPath, string originalFileName)
        {
            var saveFileName = GenerateUniqueFilenameWithOriginalExtension(originalFileName);

            return await SaveFileToDiskAsFilename(content, folderPath, saveFileName, originalFileName);
        }

        /// <summary>
        /// Saves a file stream to disk using the file name specified.
        /// </summary>
        /// <param name="content">The file to save.</param>
        /// <param name="folderPath">The folder path where the file will be saved.</param>
        /// <param name="newFilename">The name to save the file as.</param>
        /// <param name="originalFileName">The original file name to check against.</param>
        /// <returns></returns>
        private async Task<string> SaveFileToDiskAsFilename(Stream content, string folderPath, string newFilename, string originalFileName)
        {
            // Both inputs are checked before anything is written, so a blank original name throws
            // ArgumentNullException and leaves the folder untouched.
            ArgumentNullException.ThrowIfNull(content);
            if (string.IsNullOrWhiteSpace(originalFileName))
            {
                _logger.LogWarning("Original filename is null or empty.");
                throw new ArgumentNullException(nameof(originalFileName));
            }

            // Only the bare file name is returned. Callers must combine it with the same folder
            // again to find the file.
            await _fileSystemWrapper.Save(content, Path.Combine(folderPath, newFilename));

            return newFilename;

        }

        private static string GenerateUniqueFilename()
        {
            // The "D" format is 32 hex digits in hyphenated groups, 36 characters in all.
            return $"{Guid.NewGuid():D}";
        }


        private static string GenerateUniqueFilenameWithOriginalExtension(string fileName)
        {
            // The extension keeps its original case and its leading dot. "photo.JPG" gives
            // "<guid>.JPG", and a name without an extension gives the bare GUID.
            return GenerateUniqueFilename() + Path.GetExtension(fileName);
        }
    }
}
