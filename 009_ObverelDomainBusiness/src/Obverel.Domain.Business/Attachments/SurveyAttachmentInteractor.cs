/*
 * Stores files uploaded against a survey item and records each one in the survey repository. Each
 * file goes through the base class validation, is written to attachment storage, and the on-disk
 * name is saved with the survey, response and item ids. When no response exists yet, a survey
 * response row is created first, taking its id from a named id counter in the repository. The
 * generic single-entity save and file-name lookup of the base class are not supported here.
 */
using Obverel.Domain.Business.Attachments.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Surveys;
using Obverel.Domain.DataAccess.Repository.Interfaces;

using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;


using Obverel.Domain.Models.Attachments;
using Obverel.Domain.DataAccess.Models.Base;



namespace Obverel.Domain.Business.Attachments {
    public class SurveyAttachmentInteractor : AttachmentInteractorBase, ISurveyAttachmentInteractor, IGenericAttachmentInteractor<SurveyAttachment> {

        private readonly ISurveyRepository _surveyRepository;
        private readonly IAttachmentStorage _attachmentStorage;
        private readonly ILogger<AttachmentInteractorBase> _logger;
        public SurveyAttachmentInteractor(ILogger<AttachmentInteractorBase> logger, IApplicationParameterInteractor applicationParameterInteractor,IAttachmentStorage attachmentStorage, ISurveyRepository surveyRepository, IAttachmentInspector attachmentInspector) :base(logger, applicationParameterInteractor, attachmentStorage, attachmentInspector) {
            _logger = logger;
            _surveyRepository = surveyRepository;
            _attachmentStorage = attachmentStorage;
        }

        /// <summary>
        /// Returns the response id actually used, which is newly created when the caller passes 0,
        /// together with one (result, fileName) entry per input file in input order. Failed entries
        /// carry an error text in the fileName slot instead of the file name.
        /// </summary>
        public async Task<SurveyAttachmentUploadResponse> SaveUploadedAttachmentFilesFromCurrentRequest(IEnumerable<FileAttachment> files, string currentUserId, int surveyId, int responseId, int itemId) {

            var saveResult = new List<(bool result, string fileName)>();

            // A response is created before the loop so every file in this call shares one response
            // id.
            if (responseId == 0) {
                responseId = await AddSurveyResponse(surveyId);
            }

            //unfortunately, there are multiple files and we do not know which ones exactly were modified...
            foreach (var file in files) {
                try {
                    // Invalid files are reported with the validation message and skipped without
                    // touching storage or the repository.
                    var fileValidationResult = ValidateAttachmentInput(file);
                    if (!fileValidationResult.IsValid) {
                        saveResult.Add((false, fileValidationResult.ErrorMessage));
                        continue;
                    } 
                    await SaveSurveyAttachment(file, surveyId, responseId, itemId, currentUserId);
                    saveResult.Add((true, file.FileName));
                } catch (Exception err) {
                    LogAdapter.Error(_logger, err);
                    saveResult.Add((false, "Error: Saving the Attachment (" + file.FileName + ") failed."));
                }
            }
            return new SurveyAttachmentUploadResponse() { ResponseId = responseId, UploadResponses = saveResult };
        }



        /// <summary>
        /// The storage call returns a unique on-disk name, which becomes FileName, while the
        /// uploaded name is kept as OriginalFileName. The file is written before the row is
        /// inserted.
        /// </summary>
        private async Task SaveSurveyAttachment(FileAttachment file, int surveyId, int responseId, int itemId, string initiatingUserId) {
            var uniqueOnDiscName = await _attachmentStorage.SaveSurveyAttachment(file.Content, file.FileName);
            var surveyAttachment = new SurveyAttachment() {
                    SurveyId = surveyId,
                    ResponseId = responseId,
                    ItemId = itemId,
                    FileName = uniqueOnDiscName,
                    OriginalFileName = file.FileName,
                    FileSizeInKb = file.FileSize,
                    CreatedBy = initiatingUserId,
                    CreatedDate = DateTime.Now
            };
            await _surveyRepository.InsertAttachment(surveyAttachment);
        }

        /// <summary>
        /// Inserts an incomplete response placeholder with empty user data, then returns its id to
        /// the upload method.
        /// </summary>
        private async Task<int> AddSurveyResponse(int surveyId) {
            var responseId = await GetNextResponseId();
            var response = new SurveyResponse() {
                ResponseId = responseId, SurveyId = surveyId, EmailAddressId = 0, AnonymousUserId = 0,
                UserName = "", ResponseStartDate = DateTime.Now, IpAddress = "0", CompletedYesNo = 'N'
            };
            await _surveyRepository.InsertSurveyResponse(response);
            return responseId;
        }

        /// <summary>
        /// Reads the next id from the "SurveyGenerationResponse" counter and writes it back to the
        /// repository. If the counter yields no value, nothing is updated and 0 is returned, and
        /// the upload then uses 0 as its response id.
        /// </summary>
        private async Task<int> GetNextResponseId() {
            var nextId = await _surveyRepository.GetNextAvailableId("SurveyGenerationResponse");
            if (nextId.HasValue) {
                await _surveyRepository.UpdateNextAvailableId(nextId.Value, "SurveyGenerationResponse");
            }
            return nextId ?? 0;
        }

        public override Task<string> GetAttachmentFileName(int attachmentId) {
            throw new NotSupportedException();
        }

        protected override Task SaveAttachmentEntityInstance(long fileSize,
            string originalAttachmentFileName, string timestampedAttachmentFileName, string currentUserId,
            int entityId, bool isPrivate) {
            throw new NotSupportedException();
        }

    }



    public class SurveyAttachmentUploadResponse {
        public IList<(bool result, string fileName)> UploadResponses { get; set; }
        public int ResponseId { get; set; }
    }
}
