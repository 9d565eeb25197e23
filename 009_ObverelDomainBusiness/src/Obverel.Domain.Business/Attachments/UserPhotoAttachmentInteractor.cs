/*
 * Handles uploads of a user's profile photo, where each user keeps one photo stored on the user
 * record. Each valid file is written to attachment storage and the user record is then updated
 * with the new on-disk name. Before that update, the file of the previous photo is deleted.
 * Lookups by attachment id are not supported, because photos have no id of their own.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Microsoft.Extensions.Logging;
using Obverel.Domain.Business.Attachments.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Models.Attachments;
using Obverel.Domain.Models;
using Obverel.Domain.DataAccess.Models.Users;
using System.IO;
using Obverel.Domain.DataAccess.Models.Base;
using System.Data;

namespace Obverel.Domain.Business.Attachments {
    public class UserPhotoAttachmentInteractor : AttachmentInteractorBase, IGenericAttachmentInteractor<UserPhotoAttachment> {
        private readonly IAttachmentStorage _attachmentStorage;
        private readonly IUserRepository _userRepository;
        private readonly ILogger<AttachmentInteractorBase> _logger;

        public UserPhotoAttachmentInteractor(ILogger<AttachmentInteractorBase> logger, IAttachmentStorage attachmentStorage,
             IUserRepository userRepository, IApplicationParameterInteractor applicationParameterInteractor, IAttachmentInspector attachmentInspector)
            : base(logger, applicationParameterInteractor, attachmentStorage, attachmentInspector) {
            _logger = logger;
            _attachmentStorage = attachmentStorage;
            _userRepository = userRepository;
        }


        /// <summary>
        /// entityID is the user number. isPrivate is not used.
        /// </summary>
        protected override async Task SaveAttachmentEntityInstance(long fileSize, string originalAttachmentFileName, string timestampedAttachmentFileName, string currentUserId, int entityID, bool isPrivate) {
            // The old file is removed before the record is updated, so if the update fails, the
            // previous photo file is already gone.
            await DeleteOldUserPhoto(entityID);

            var attachment = new UserPhotoAttachment() {
                FileName = timestampedAttachmentFileName,
                OrigFileName = originalAttachmentFileName,
                UserPhoto = timestampedAttachmentFileName,
                FileSize = fileSize,
                UserNbr = entityID,
                CreatedBy = currentUserId,
                ModifiedBy = currentUserId,
                ModifiedDate = DateTime.Now,
                CreatedDate = DateTime.Now
            };
            // This updates the user record rather than inserting a row, so the new photo replaces
            // the old one instead of adding to it.
            await _userRepository.UpdateAndSaveAsync(attachment);
        }

        public override Task<(byte[] Content, string FileName)> GetThumbnailForAttachment(int attachmentId) {
            throw new NotSupportedException("User Photo Attachments do not have an ID");
        }

        /// <summary>
        /// attachmentInput.EntityId selects the user whose photo is replaced. With several valid
        /// files in one call, each one replaces the one before it. Only the last one stays on the
        /// user record, but every on-disk name is returned.
        /// </summary>
        public override async Task<ServiceLayerResponse<IEnumerable<string>>> SaveUploadedAttachmentFilesFromCurrentRequest(IEnumerable<FileAttachment> files, AttachmentInput attachmentInput, string currentUserId) {
            var response = new ServiceLayerResponse<IEnumerable<string>>();
            var fileNames = new List<string>();
            // Null entries are skipped silently. Validation and save failures become Failure
            // infos, and the loop continues.
            foreach (var attachment in files.Where(a => a != null)) {
                try {
                    var fileValidationResult = ValidateAttachmentInput(attachment);
                    if (!fileValidationResult.IsValid) {
                        response.AddInfo<Failure>(fileValidationResult.ErrorMessage);
                        continue;
                    } 
                    var onDiskFileName = await SaveUserPhotoAttachment(currentUserId, attachmentInput.EntityId, attachment.FileName, attachment.Content, attachment.FileSize);
                    fileNames.Add(onDiskFileName);
                }
                catch (Exception err) {
                    response.AddInfo<Failure>("Saving the User Photo (" + attachment.FileName + ") failed");
                    LogAdapter.Error(Logger, err);
                }
            }
            return response.SetData(fileNames);
        }

        /// <summary>
        /// The file is stored first so its generated on-disk name can be written to both FileName
        /// and UserPhoto. The uploaded name, reduced by ExtractBaseFileName, becomes OrigFileName.
        /// </summary>
        private async Task<string> SaveUserPhotoAttachment(string currentUserId, int entityID, string originalFileName, Stream fileContent, long fileSize) {
            var onDiskFileName = await _attachmentStorage.SaveUserPhotoAttachment(fileContent, originalFileName);
            var newFileName = ExtractBaseFileName(originalFileName);
            await SaveAttachmentEntityInstance(fileSize, newFileName, onDiskFileName, currentUserId, entityID, false);
            return onDiskFileName;
        }

        public override Task<string> GetAttachmentFileName(int attachmentId) {
            throw new NotSupportedException("User Photo Attachments do not have an ID");
        }

        /// <summary>
        /// Asks the user repository for the current photo value and passes it to storage for
        /// deletion. When the user has no photo, nothing is deleted.
        /// </summary>
        private async Task DeleteOldUserPhoto(int userNbr) {
            var oldUserPhoto = await _userRepository.GetUserPhoto(userNbr);
            if (oldUserPhoto != null) {
                _attachmentStorage.DeleteAttachment(oldUserPhoto);
            }
        }
    }
}
