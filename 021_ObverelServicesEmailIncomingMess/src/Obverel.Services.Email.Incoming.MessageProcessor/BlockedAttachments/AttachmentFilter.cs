/*
 * Filters a message's attachments, dropping any over the mailbox size limit, any whose SHA-256
 * content hash is on the stored blocked list, and any the inspector marks as high-risk.
 * FilterAttachments loads the blocked hashes into a field, then runs the size check before the
 * blocked check for each attachment, so a content stream is opened only for attachments within the
 * size limit. The blocked check reads that field, so it depends on FilterAttachments having loaded
 * it first.
 */
using System.Reflection;
using System.Security.Cryptography;
using Attachment = Obverel.Services.Email.Incoming.Common.Attachment;

namespace Obverel.Services.Email.Incoming.MessageProcessor.BlockedAttachments;

public class AttachmentFilter : IAttachmentFilter
{
    private readonly IBlockedAttachmentsRepository _blockedAttachmentsRepository;
    private readonly ILogger<AttachmentFilter> _logger;
    private readonly IFileSystemInteractor _fileSystem;
    private readonly IAttachmentInspector _attachmentInspector;
    /// <summary>
    /// Set by each FilterAttachments call; IsNotABlockedAttachment reads it with the null-forgiving
    /// operator, relying on that call having set it first.
    /// </summary>
    private IEnumerable<string>? _foundBlockedEmailHashes;

    public AttachmentFilter(
        IBlockedAttachmentsRepository blockedAttachmentsRepository,
        ILogger<AttachmentFilter> logger,
        IFileSystemInteractor fileSystem,
        IAttachmentInspector attachmentInspector)
    {
        _logger = logger;
        _fileSystem = fileSystem;
        _attachmentInspector = attachmentInspector;
        _logger.LogEntry();
        _blockedAttachmentsRepository = blockedAttachmentsRepository;
        _logger.LogExit();
    }

    public async Task<IEnumerable<Attachment>> FilterAttachments(
        ICollection<Attachment> attachments, MailboxSettings mailboxSettings)
    {
        _logger.LogEntry();
        _logger.LogIncomingValues(new { attachments });
        // Loaded before ToList forces the lazy Where chain to run, so every predicate call sees
        // this call's list.
        _foundBlockedEmailHashes = await _blockedAttachmentsRepository.GetBlockedAttachmentHashes();
        // gets rid of unnecessary retrieval processing
        var filteredAttachments = attachments
            .Where(a => IsAttachmentWithinSize(a, mailboxSettings))
            .Where(IsNotABlockedAttachment)
            .ToList();
        _logger.LogDebug("Found {count} attachments after filtering", filteredAttachments.Count);
        _logger.LogOutgoingValues(new { filteredAttachments });
        return filteredAttachments;
    }

    private bool IsNotABlockedAttachment(Attachment attachment)
    {
        try
        {
            // A null IncomingMessageQueueId throws ArgumentNullException, which the catch below
            // does not handle, so it ends the whole FilterAttachments call.
            var contentStream =
                _fileSystem.GetAttachmentDataStream(
                    attachment.IncomingMessageQueueId ?? throw new ArgumentNullException(nameof(attachment.IncomingMessageQueueId)), attachment.Id);
            // Matching is exact string equality, so stored hashes must be in the same uppercase,
            // dash-free hex form that GetHashOfContents produces.
            if (_foundBlockedEmailHashes!.Contains(GetHashOfContents(contentStream)))
            {
                _logger.Log(LogLevel.Information,
                    "An attachment ({attachmentName}) was blocked because it matches an attachment on the blocked attachments list",
                    attachment.Name);
                return false;
            }

            if (_attachmentInspector.IsHighRiskFile(new FileAttachment
            {
                FileName = attachment.Name,
                Content = contentStream,
                FileSize = attachment.FileSize
            }))
            {
                _logger.LogInformation("An attachment ({attachmentName}) was blocked because it is a high-risk file type", attachment.Name);
                return false;
            }
        }
        catch (TargetInvocationException)
        {
            // A TargetInvocationException from either check keeps the attachment, so neither the
            // hash check nor the high-risk check removes it.
            _logger.Log(LogLevel.Information, "Unable to process blocked attachments due to FIPS being enabled.  Blocked attachments are not being filtered.");
            return true;
        }

        return true;
    }

    private bool IsAttachmentWithinSize(Attachment attachment, MailboxSettings mailboxSettings)
    {
        // A null or non-positive MaxAttachmentSize means no limit, because the comparison is false
        // for both and the method returns true.
        if (mailboxSettings.MaxAttachmentSize > 0)
        {
            var currentAttachmentSizeInBytes = attachment.FileSize;
            // Bytes are divided by 1024 and compared with the limit in KB: 1,536,000 bytes gives
            // 1500, which is over a limit of 1000, so the attachment is dropped.
            var maxAttachmentSizeInKb = currentAttachmentSizeInBytes / 1024;
            var shouldBeIncluded = maxAttachmentSizeInKb <= mailboxSettings.MaxAttachmentSize &&
                                   mailboxSettings.MaxAttachmentSize is not null;
            if (!shouldBeIncluded)
            {
                _logger.Log(
                    LogLevel.Information,
                    "An attachment ({attachmentName}) was blocked because the file size ({attachmentSize}kb) exceeds the limit for the mailbox ({maxAttachmentSize}kb)",
                    attachment.Name,
                    currentAttachmentSizeInBytes / 1024,
                    mailboxSettings.MaxAttachmentSize);
            }

            return shouldBeIncluded;
        }

        return true;
    }

    private string GetHashOfContents(Stream attachment)
    {
        using var sha256 = SHA256.Create();
        // BitConverter gives dash-separated uppercase hex pairs such as 0A-1B; removing the dashes
        // leaves a 64-character string for the 32-byte digest.
        return BitConverter
            .ToString(sha256.ComputeHash(attachment))
            .Replace("-", string.Empty);
    }
}
