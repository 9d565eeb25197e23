/*
 * Declares fetching email attachments for a source type and source id, in both an asynchronous
 * form and a blocking form.
 */
using Obverel.Domain.DataAccess.Models;

namespace Obverel.Domain.DataAccess.Repository.Attachments.Interfaces;

public interface IEmailAttachmentRepository
{
    Task<IEnumerable<EmailAttachmentRepository.EmailAttachment>> GetAttachmentsAsync(int sourceType, int sourceId);
    IEnumerable<EmailAttachmentRepository.EmailAttachment> GetAttachments(int sourceType, int sourceId);
}
