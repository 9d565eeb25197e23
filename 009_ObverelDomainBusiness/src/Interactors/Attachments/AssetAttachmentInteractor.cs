/*
 * Creates and looks up attachment records for asset inventory items, on top of a shared attachment
 * base that is given the logger, application parameters, storage and inspector. The base class
 * calls the protected save hook with the file details, and this class turns them into an
 * asset-specific database row. Lookups by attachment id go first to the repository for the record,
 * then to storage or the base thumbnail logic for the file itself.
 */
using Obverel.Domain.Business.Attachments.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.DataAccess.Models.AssetManagement;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Attachments
{
    public class AssetAttachmentInteractor : AttachmentInteractorBase, IGenericAttachmentInteractor<AssetAttachment>
    {
        private readonly IAttachmentRepository<AssetAttachment> _attachmentRepository;
        private readonly IAttachmentStorage _attachmentStorage;

        public AssetAttachmentInteractor(
            ILogger<AttachmentInteractorBase> logger,
            IApplicationParameterInteractor applicationParameterInteractor,
            IAttachmentRepository<AssetAttachment> attachmentRepository,
            IAttachmentStorage attachmentStorage,
            IAttachmentInspector attachmentInspector)
            : base(logger, applicationParameterInteractor, attachmentStorage, attachmentInspector)
        {
            _attachmentRepository = attachmentRepository;
            _attachmentStorage = attachmentStorage;
        }

        /// <summary>
        /// Maps the stored, timestamped name to FileName and the uploaded name to OrigFileName, and
        /// links the row to the asset through InvItemID. The timestamped name is assumed non-null
        /// here. CreatedDate uses local server time, not UTC.
        /// </summary>
        protected override Task SaveAttachmentEntityInstance(long fileSize, string? originalAttachmentFileName, string? timestampedAttachmentFileName,
            string currentUserId,
            int entityId, bool isPrivate)
        {
            var attachment = new AssetAttachment
            {
                FileName = timestampedAttachmentFileName!,
                OrigFileName = originalAttachmentFileName,
                FileSize = fileSize,
                InvItemID = entityId,
                CreatedBy = currentUserId,
                CreatedDate = DateTime.Now
            };

            // The insert task is returned without awaiting, so the caller's await is where
            // completion and any repository exception arrive.
            return _attachmentRepository.InsertAndSaveAsync(attachment);
        }

        public override async Task<(byte[] Content, string FileName)> GetThumbnailForAttachment(int attachmentId)
        {
            var tuple = ((byte[]?)null, (string?)null);
            // Ids of zero or below return a pair of nulls without touching the repository.
            if (attachmentId <= 0)
                return tuple;

            var attachment = await _attachmentRepository.GetAttachmentByID(attachmentId);
            
            // A missing record passes two nulls on to the base overload rather than returning
            // early.
            return await GetThumbnailForAttachment(attachment?.FileName, attachment?.OrigFileName);
        }

        public override async Task<string?> GetAttachmentFileName(int attachmentId)
        {
            if (attachmentId <= 0)
                return null;

            var attachment = await _attachmentRepository.GetAttachmentByID(attachmentId);
            var path = _attachmentStorage.GetPathToAttachment(attachment?.FileName);
            // The original name is returned only when the record exists and storage resolves its
            // stored name to a non-blank path. For example, if the record exists but storage
            // returns an empty path, the result is null.
            return string.IsNullOrWhiteSpace(path) == false && attachment is not null ? attachment.OrigFileName : null;
        }
    }
}
