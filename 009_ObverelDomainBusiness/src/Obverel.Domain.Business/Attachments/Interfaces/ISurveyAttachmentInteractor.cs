/*
 * Extends the generic attachment contract for survey attachments with an upload overload keyed by
 * survey, response and item ids.
 */
using Obverel.Domain.Models.Surveys;

namespace Obverel.Domain.Business.Attachments.Interfaces;

public interface ISurveyAttachmentInteractor : IGenericAttachmentInteractor<SurveyAttachment> {
    Task<SurveyAttachmentUploadResponse> SaveUploadedAttachmentFilesFromCurrentRequest(
        IEnumerable<FileAttachment> files, string currentUserId, int surveyId, int responseId, int itemId);
}
