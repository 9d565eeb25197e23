/*
 * Links uploaded files to software inventory records and resolves stored attachments back to names
 * for thumbnails and downloads. It builds and saves a SoftwareAttachment row for the base save
 * hook. Lookups by id go through the repository, and storage and inspection work is left to the
 * shared base class.
 */
using Obverel.Domain.Business.Attachments.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.DataAccess.Models.AssetManagement;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Attachments
{
    public class SoftwareAttachmentInteractor(ILogger<AttachmentInteractorBase> logger,
        IApplicationParameterInteractor applicationParameterInteractor,
        IAttachmentRepository<SoftwareAttachment> attachmentRepository,
        IAttachmentStorage attachmentStorage,
        IAttachmentInspector attachmentInspector)
        : AttachmentInteractorBase(logger,
            applicationParameterInteractor,
            attachmentStorage,
            attachmentInspector),
        IGenericAttachmentInteractor<SoftwareAttachment>
    {
        private readonly IAttachmentRepository<SoftwareAttachment> _attachmentRepository = attachmentRepository;
        private readonly IAttachmentStorage _attachmentStorage = attachmentStorage;

        /// <summary>
        /// The timestamped name becomes FileName, the storage key, while the uploaded name is kept
        /// in OrigFileName for display; entityId is stored as InvSWMasterID.
        /// </summary>
        protected override Task SaveAttachmentEntityInstance(long fileSize, string originalAttachmentFileName,
            string timestampedAttachmentFileName,
            string currentUserId, int entityId, bool isPrivate)
        {
            var attachment = new SoftwareAttachment()
            {
                FileName = timestampedAttachmentFileName,
                OrigFileName = originalAttachmentFileName,
                FileSize = fileSize,
                InvSWMasterID = entityId,
                CreatedBy = currentUserId,
                CreatedDate = DateTime.Now
            };

            // The repository task is returned unawaited, so insert failures reach whoever awaits
            // this method.
            return _attachmentRepository.InsertAndSaveAsync(attachment);
        }

        public override async Task<(byte[] Content, string FileName)> GetThumbnailForAttachment(int attachmentId)
        {
            (byte[], string?) previewResponse = (null, null);

            // Ids of zero or below return (null, null) without touching the repository.
            if (attachmentId <= 0)
                return previewResponse;

            var attachment = await _attachmentRepository.GetAttachmentByID(attachmentId);

            // A missing record sends nulls to the base overload.
            return await GetThumbnailForAttachment(attachment?.FileName, attachment?.OrigFileName);
        }

        public override async Task<string?> GetAttachmentFileName(int attachmentId)
        {
            if (attachmentId <= 0)
                return null;

            var attachment = await _attachmentRepository.GetAttachmentByID(attachmentId);

            // The original name is returned only if the record exists and storage gives a
            // non-blank path for its stored name; otherwise the result is null.
            return !string.IsNullOrWhiteSpace(_attachmentStorage.GetPathToAttachment(attachment?.FileName))
                   && attachment != null
                ? attachment.OrigFileName
                : null;
        }
    }
}
