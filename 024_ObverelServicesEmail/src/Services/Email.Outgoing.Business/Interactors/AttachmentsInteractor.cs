/*
 * Turns a numeric source type and id into email attachments whose contents are read from disk.
 * GetAttachmentsBySource checks the input and maps the number to an attachment type.
 * GetAttachments asks the repository for that source's records, and MapAttachment resolves each
 * record to a file under the folder that GetFolderPath picks for the type.
 */
using Obverel.Domain.Business.Attachments.Interfaces;
using Obverel.Domain.Business.OutgoingEmail.Interfaces;
using Obverel.Domain.Business.OutgoingEmail.Models;
using Obverel.Domain.Common.Wrappers.Interfaces;
using Obverel.Domain.DataAccess.Repository.Attachments.Interfaces;
using Obverel.Services.Email.Common.Infrastructure;
using Obverel.Services.Email.Outgoing.Business.Interfaces;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Obverel.Services.Email.Outgoing.Business.Interactors
{
    public class AttachmentsInteractor : IAttachmentsInteractor
    {
        private readonly IEmailAttachmentRepository _attachmentRepository;
        private readonly IAttachmentIOWrapper _attachmentIOWrapper;
        private readonly IFileSystemWrapper _fileSystemWrapper;

        public AttachmentsInteractor(
            IEmailAttachmentRepository attachmentRepository, 
            IAttachmentIOWrapper attachmentIOWrapper,
            IFileSystemWrapper fileSystemWrapper)
        {
            _attachmentRepository = attachmentRepository;
            _attachmentIOWrapper = attachmentIOWrapper;
            _fileSystemWrapper = fileSystemWrapper;
        }
        public IEnumerable<IAttachment> GetAttachmentsBySource(int sourceType, int sourceId)
        {

            // Both ids must be positive and the source type must have an entry in
            // Globals.AttachmentTypeMappings. Otherwise no repository call is made and an empty
            // sequence is returned.
            if (!(sourceType > 0 && sourceId > 0 && Globals.AttachmentTypeMappings.TryGetValue(sourceType, out var attachmentType)))
            {
                return Enumerable.Empty<IAttachment>();
            }

            return GetAttachments(attachmentType, sourceId);
        }
        private IAttachment MapAttachment(Globals.AttachmentType sourceType, Domain.DataAccess.Repository.Attachments.EmailAttachmentRepository.EmailAttachment attachment)
        {
            // The file is found by the stored FileName, while OrigFileName only becomes
            // DisplayFileName. A null folder from GetFolderPath makes Path.Combine throw here.
            var attachmentPath = Path.Combine(GetFolderPath(sourceType), attachment.FileName);

            return new GenericAttachment
            {
                DisplayFileName = attachment.OrigFileName,
                FullPath = attachmentPath,
                Contents = _fileSystemWrapper.GetFileBytes(attachmentPath)
            };
        }
        private string GetFolderPath(Globals.AttachmentType sourceType)
        {
            // Only Issue, KnowledgeBase, ScheduledReport and Survey have folders; None and any
            // other value give null.
            return sourceType switch
            {
                Globals.AttachmentType.Issue => _attachmentIOWrapper.GetAttachmentFolderPath(),
                Globals.AttachmentType.KnowledgeBase => _attachmentIOWrapper.GetKBAttachmentFolderPath(),
                Globals.AttachmentType.ScheduledReport => _attachmentIOWrapper.GetScheduledReportsFolderPath(),
                Globals.AttachmentType.Survey => _attachmentIOWrapper.GetSurveyAttachmentFolderPath(),
                Globals.AttachmentType.None => null,
                _ => null
            };
        }
        private IEnumerable<IAttachment> GetAttachments(Globals.AttachmentType sourceType, int sourceId)
        {
            // The repository receives the mapped enum's number, not the caller's original
            // sourceType. Select is lazy, so the files are read each time the result is enumerated
            // rather than when this method returns.
            return _attachmentRepository
                .GetAttachments((int)sourceType, sourceId)
                .Select(a => MapAttachment(sourceType, a));
        }
    }
}
