/*
 * Writes uploaded TrakPC files to attachment storage and returns their on-disk names without
 * creating any database record. Each non-null file passes the base class validation before it is
 * stored. Every base class operation that would read or write an attachment entity throws
 * NotSupportedException here.
 */
using System.Threading.Tasks;
using Obverel.Domain.DataAccess.Models.AssetManagement;
using Obverel.Domain.Business.Attachments.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Attachments;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;


using System.Linq;

namespace Obverel.Domain.Business.Attachments {
    public class TrakPCAttachmentInteractor : AttachmentInteractorBase,
        IGenericAttachmentInteractor<TrakPCAttachment> {
        private readonly IAttachmentStorage _attachmentStorage;
        private readonly ILogger<AttachmentInteractorBase> _logger;

        public TrakPCAttachmentInteractor(ILogger<AttachmentInteractorBase> logger,
            IApplicationParameterInteractor applicationParameterInteractor, IAttachmentStorage attachmentStorage,
            IAttachmentInspector attachmentInspector)
            : base(logger, applicationParameterInteractor, attachmentStorage, attachmentInspector) {
            _attachmentStorage = attachmentStorage;
            _logger = logger;
        }

        protected override Task SaveAttachmentEntityInstance(long fileSize, string originalAttachmentFileName,
            string timestampedAttachmentFileName, string currentUserId, int entityId, bool isPrivate) {
            throw new NotSupportedException("TrakPC Attachments are not stored in the database");
        }

        public override Task<(byte[] Content, string FileName)> GetThumbnailForAttachment(int attachmentId) {
            throw new NotSupportedException("TrakPC Attachments are not stored in the database");
        }

        public override Task<string> GetAttachmentFileName(int attachmentId) {
            throw new NotSupportedException("TrakPC Attachments are not stored in the database");
        }

        /// <summary>
        /// Returns the on-disk names of the stored files as data. Validation messages and save
        /// failures are added as Failure infos on the same response, so a partly failed batch still
        /// returns the names that did get stored.
        /// </summary>
        public override async Task<ServiceLayerResponse<IEnumerable<string>>> SaveUploadedAttachmentFilesFromCurrentRequest(
            IEnumerable<FileAttachment> files, AttachmentInput attachmentInput, string currentUserId) {
            var response = new ServiceLayerResponse<IEnumerable<string>>();
            var fileNames = new List<string>();
            // Null entries are filtered out before the loop, so they produce neither a name nor a
            // failure message.
            var savedAttachments = files.Where(a => a != null);
            foreach (var attachment in savedAttachments) {
                try {
                    var fileValidationResult = ValidateAttachmentInput(attachment);
                    if (!fileValidationResult.IsValid) {
                        response.AddInfo<Failure>(fileValidationResult.ErrorMessage);
                        continue;
                    }
                    // Only the storage call runs here; attachmentInput and currentUserId are not
                    // used for TrakPC files.
                    var onDiskFileName = await SaveTrakPCAttachment(attachment.FileName, attachment.Content);
                    fileNames.Add(onDiskFileName);
                } catch(Exception err) {
                    response.AddInfo<Failure>("Saving the User Photo (" + attachment.FileName + ") failed");
                    LogAdapter.Error(Logger, err);
                }
            }
            return response.SetData(fileNames);
        }

        /// <summary>
        /// Returns the name under which storage saved the content, which is the value added to the
        /// result list.
        /// </summary>
        private async Task<string> SaveTrakPCAttachment(string originalFileName, Stream fileContent) {
            return await _attachmentStorage.SaveTrakPCAttachment(fileContent, originalFileName);
        }

    }

}
