/*
 * Manages attachments linked to a user through an attachment repository. The base class drives the
 * upload and calls SaveAttachmentEntityInstance to store the database row. Thumbnail and file-name
 * lookups load that row by id and check storage for it.
 */
using System;
using System.Threading.Tasks;
using Obverel.Domain.Business.Attachments.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Microsoft.Extensions.Logging;
using Obverel.Domain.DataAccess.Models.Users;

namespace Obverel.Domain.Business.Attachments {

    public class UserAttachmentInteractor : AttachmentInteractorBase, IGenericAttachmentInteractor<UserAttachment>
    {
        private readonly IAttachmentRepository<UserAttachment> _attachmentRepository;
        private readonly IAttachmentStorage _attachmentStorage;

        public UserAttachmentInteractor(ILogger<AttachmentInteractorBase> logger, IApplicationParameterInteractor applicationParameterInteractor, IAttachmentRepository<UserAttachment> attachmentRepository, IAttachmentStorage attachmentStorage, IAttachmentInspector attachmentInspector)
            :base(logger, applicationParameterInteractor, attachmentStorage, attachmentInspector)
        {
            _attachmentRepository = attachmentRepository;
            _attachmentStorage = attachmentStorage;   
        }


        /// <summary>
        /// targetUserId is the entity id passed in by the base class. The timestamped storage name
        /// goes into FileName and the uploaded name into OrigFileName. The current user is set as
        /// both creator and modifier.
        /// </summary>
        protected override Task SaveAttachmentEntityInstance(long fileSize, string originalAttachmentFileName, string timestampedAttachmentFileName, string currentUserId, int targetUserId, bool isPrivate) {
            var attachment = new UserAttachment() {
                FileName = timestampedAttachmentFileName,
                OrigFileName = originalAttachmentFileName,
                FileSize = fileSize,
                CreatedBy = currentUserId,
                CreatedDate = DateTime.Now,
                UserId = targetUserId,
                ModifiedBy = currentUserId
            };
            return _attachmentRepository.InsertAndSaveAsync(attachment);
        }

        public override async Task<(byte[] Content, string FileName)> GetThumbnailForAttachment(int attachmentId) {
            // Ids of zero or below return an empty pair without querying the repository.
            if (attachmentId <= 0) {
                return (null, null);
            }
            var attachment = await _attachmentRepository.GetAttachmentByID(attachmentId);
            // An unknown id leads to both names being passed on as null to the base class
            // overload.
            return await GetThumbnailForAttachment(attachment?.FileName, attachment?.OrigFileName);
        }

        public override async Task<string> GetAttachmentFileName(int attachmentId) {
            if (attachmentId <= 0) {
                return null;
            }
            var attachment = await _attachmentRepository.GetAttachmentByID(attachmentId);
            // The original name is returned only when the row exists and storage resolves a
            // non-blank path for its FileName. For a missing row, the storage lookup still runs,
            // with a null name.
            if (!string.IsNullOrWhiteSpace(_attachmentStorage.GetPathToAttachment(attachment?.FileName))
            && attachment != null) {
                return attachment.OrigFileName;
            }
            return null;
        }

    }

    
}
