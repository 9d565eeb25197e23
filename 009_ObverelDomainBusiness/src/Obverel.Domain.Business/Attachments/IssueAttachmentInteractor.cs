/*
 * Manages file attachments on issues: uploading, listing them for signed-in users or for access
 * without sign-in, deleting, changing privacy, streaming content, previewing, and blocking or
 * unblocking files by their SHA-256 content hash. Most public methods check the site-wide
 * attachment claim first, then an entity claim on the issue or attachment, then work through the
 * repositories. Failures are turned into info entries on a ServiceLayerResponse rather than
 * thrown. Listing also triggers a Quartz job that hashes the returned attachments. The class keeps
 * no mutable state of its own. A stored file name can be referenced by issue, quick-pick,
 * quick-note and recurring-issue attachment records, so deleting a record only removes the
 * physical file when none of those still points to it.
 */
using AutoMapper;
using Obverel.Domain.Business.Attachments.Interfaces;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.IssueHub;
using Obverel.Domain.Business.ScheduledJobs;
using Obverel.Domain.Business.TimeZones.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Common.Wrappers.Interfaces;
using Obverel.Domain.DataAccess.Models.Attachments;
using Obverel.Domain.DataAccess.Repository.Attachments.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.QuickNote.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Attachments;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Translation;
using Obverel.Domain.Transactions;
using Microsoft.Extensions.Logging;
using Quartz;
using System.Security.Cryptography;

namespace Obverel.Domain.Business.Attachments;

/// <summary>
/// The primary constructor parameters are copied into the read-only fields below, and the methods
/// use only those fields, so each call depends only on its arguments and the injected services.
/// </summary>
public class IssueAttachmentInteractor(
    ILogger<IssueAttachmentInteractor> logger,
    IAttachmentStorage attachmentStorage,
    IEntityClaimsAuthorizer entityClaimsAuthorizer,
    IClaimsAuthorizer claimsAuthorizer,
    IIssueAttachmentRepository issueAttachmentRepository,
    ITransactionManager transactionManager,
    IMapper mapper,
    IAttachmentInteractor attachmentInteractor,
    IIssueRepository issueRepository,
    IBlockedAttachmentRepository iemBlockedAttachmentRepository,
    IAttachmentIOWrapper attachmentIOWrapper,
    IQuickPickAttachmentRepository quickPickAttachmentRepository,
    IQuickNoteAttachmentRepository quickNoteAttachmentRepository,
    IRecurringIssueAttachmentRepository recurringAttachmentRepository,
    IScheduler scheduler,
    IFileSystemWrapper fileSystemWrapper,
    ITimeZoneInteractor timeZoneInteractor) : IIssueAttachmentInteractor
{
    private readonly ILogger<IssueAttachmentInteractor> _logger = logger;
    private readonly IAttachmentStorage _attachmentStorage = attachmentStorage;
    private readonly IIssueRepository _issueRepository = issueRepository;
    private readonly IIssueAttachmentRepository _issueAttachmentRepository = issueAttachmentRepository;
    private readonly IQuickPickAttachmentRepository _quickPickAttachmentRepository = quickPickAttachmentRepository;
    private readonly IQuickNoteAttachmentRepository _quickNoteAttachmentRepository = quickNoteAttachmentRepository;
    private readonly IRecurringIssueAttachmentRepository _recurringAttachmentRepository = recurringAttachmentRepository;
    private readonly IEntityClaimsAuthorizer _entityClaimsAuthorizer = entityClaimsAuthorizer;
    private readonly IClaimsAuthorizer _claimsAuthorizer = claimsAuthorizer;
    private readonly ITransactionManager _transactionManager = transactionManager;
    private readonly IMapper _mapper = mapper;
    private readonly IAttachmentInteractor _attachmentInteractor = attachmentInteractor;
    private readonly IBlockedAttachmentRepository _iemBlockedAttachmentRepository = iemBlockedAttachmentRepository;
    private readonly IAttachmentIOWrapper _attachmentIOWrapper = attachmentIOWrapper;
    private readonly IScheduler _scheduler = scheduler;
    private readonly IFileSystemWrapper _fileSystemWrapper = fileSystemWrapper;
    private readonly ITimeZoneInteractor _timeZoneInteractor = timeZoneInteractor;

    /// <summary>
    /// Checks three claims before touching any file, and the privacy claim only when the upload is
    /// marked private. Each non-null file is saved in its own transaction, so one failing file adds
    /// an Error entry and the loop moves on to the next. The IDs of the created rows are then
    /// searched again, so the returned page holds only the attachments made by this call.
    /// </summary>
    public async Task<PagedServiceLayerResponse<PrivateableQueriedAttachment>> UploadAttachments(IEnumerable<FileAttachment> files, PrivateableAttachmentInput attachmentInput, IUserIds initiatingUser)
    {
        var response = new PagedServiceLayerResponse<PrivateableQueriedAttachment>();

        try
        {
            if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.FILE_ATTACHMENT_ENABLED, initiatingUser))
                return response.AddInfo<Unauthorized>("Attachments are not enabled for this site.");

            if (!await _entityClaimsAuthorizer.Authorize(EntityType.Issue, EntityClaim.FILE_MANAGER, attachmentInput.EntityId.ToString(), initiatingUser))
                return response.AddInfo<Unauthorized>("User is not authorized to upload attachments on this issue.");

            if (attachmentInput.IsPrivate && !await _claimsAuthorizer.Authorize(AuthorizationClaim.CLIENT_WEB_USER_CLIENT_INTERACTOR_INTERNAL, initiatingUser))
                return response.AddInfo<Unauthorized>("User is not authorized to upload private attachments on this issue.");
            // Filled from inside the per-file save callbacks, so the final search can find exactly
            // the rows this call created.
            List<int> createdIds = [];

            foreach (var file in files.Where(f => f != null))
            {
                try
                {
                    await _transactionManager.PerformActionInTransactionAsync(async () =>
                    {
                        // ValidateAndSaveAttachment passes the attachment name it settled on into
                        // the callback and returns whether the save succeeded, plus a message when
                        // it did not. The callback writes the content to storage, hashes it and
                        // creates the database row.
                        var (isSaved, errorMessage) = await _attachmentInteractor.ValidateAndSaveAttachment(file, async attachmentName =>
                        {
                            // Storage returns the name the file is kept under, which is stored as
                            // FileName. The name passed in is kept as OrigFileName and is the name
                            // used later for downloads and log entries.
                            var privateFilename = await _attachmentStorage.SaveAttachment(file.Content, attachmentName);
                            // The Stream overload rewinds the content to position 0 before
                            // hashing, so the bytes hashed are the whole file even though
                            // SaveAttachment has already read from the same stream.
                            var fileHash = GetFileHash(file.Content);
                            var attachmentId = await _issueAttachmentRepository.Create(
                                new CreatePrivateableAttachment
                                {
                                    EntityId = attachmentInput.EntityId,
                                    FileName = privateFilename,
                                    OrigFileName = attachmentName,
                                    FileSize = file.FileSize,
                                    IsPrivate = attachmentInput.IsPrivate,
                                    CreatedByUserId = initiatingUser.Id,
                                    FileHash = fileHash,
                                    FileHashVersion = 1
                                }, initiatingUser.Id);
                            // The ID is recorded as soon as the row exists, inside the same
                            // transaction that creates it.
                            createdIds.Add(attachmentId);
                        });

                        // The issue log entry uses the uploaded file's own FileName. A validation
                        // failure becomes an Error entry rather than an exception, so the
                        // transaction callback still completes normally.
                        if (isSaved)
                            await _issueRepository.AddAttachmentUploadLogEntryForIssue(attachmentInput, initiatingUser.Id, file.FileName);
                        else
                            response.AddInfo<Error>(errorMessage);
                    });
                }
                catch (Exception exc)
                {
                    // This catch sits per file, so an exception from storage, the repository or
                    // the log entry affects only this file's result.
                    _logger.LogError(exc, "An error occurred while saving the attachment.");
                    response.AddInfo<Error>("An error occurred while saving the `" + file.FileName + "` attachment.");
                }
            }
            // The filter matches any of the collected IDs, so the response lists the newly created
            // attachments of this batch.
            var attachments = await _issueAttachmentRepository.Search(new PrivateableAttachmentFilter
            {
                AttachmentId = new IntFilter()
                {
                    Type = IntMatchType.IncludesAnyOf,
                    Values = createdIds
                }
            });

            response.SetData(attachments);
        }
        catch (Exception exc)
        {
            // Reached when something fails outside the per-file loop, such as a claim check or the
            // final search. It is reported as Failure rather than Error.
            _logger.LogError(exc, "An error occurred while uploading attachments.");
            response.AddInfo<Failure>("An error occurred while uploading attachments.");
        }

        return response;
    }

    /// <summary>
    /// Viewing requires the same FILE_MANAGER entity claim on the issue as uploading does. The
    /// result is mapped to view models, marked blocked by content hash and given user-local dates.
    /// </summary>
    public async Task<ServiceLayerResponse<IEnumerable<BlockablePrivateableViewAttachment>>> GetAttachments(int entityId, IUserIds initiatingUser)
    {
        var response = new ServiceLayerResponse<IEnumerable<BlockablePrivateableViewAttachment>>();
        try
        {
            if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.FILE_ATTACHMENT_ENABLED, initiatingUser))
                return response.AddInfo<Unauthorized>("Attachments are not enabled for this site.");

            if (!await _entityClaimsAuthorizer.Authorize(EntityType.Issue, EntityClaim.FILE_MANAGER, entityId.ToString(), initiatingUser))
                return response.AddInfo<Unauthorized>("User is not authorized to view attachments on this issue.");
            var attachmentFilter = new PrivateableAttachmentFilter
            {
                EntityId = new IntFilter
                {
                    Type = IntMatchType.IncludesAnyOf,
                    Values = [entityId]
                }
            };
            // Users without the internal claim get an extra filter, so private attachments never
            // reach the list. Users with the claim see both private and public ones.
            if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.CLIENT_WEB_USER_CLIENT_INTERACTOR_INTERNAL, initiatingUser))
                attachmentFilter.IsPrivate = new BooleanFilter
                {
                    Type = BooleanMatchType.IsFalse
                };

            var attachments = await _issueAttachmentRepository.Search(attachmentFilter);
            // The time zone manager is fetched once and reused for every attachment in the loop
            // below.
            var timeZoneManager = await GetTimeZoneManagerForUser(initiatingUser.Id);

            // Passes the IDs of every listed attachment to the hash job each time the list is
            // read.
            await ScheduleHashForAttachments(attachments.Items);

            var mappedData = _mapper.Map<IEnumerable<BlockablePrivateableViewAttachment>>(attachments.Items).ToList();

            // Blocked entries are looked up in a single query by the hashes of all listed
            // attachments, rather than once per attachment.
            var foundBlockedAttachments = (await _iemBlockedAttachmentRepository.Get(new BlockedAttachmentsFilter
            {
                AttachmentHash = new StringFilter
                {
                    Type = StringMatchType.IncludesAnyOf,
                    Values = mappedData.Select(a => a.FileHash).ToList()
                }
            })).ToList();

            foreach (var attachment in mappedData)
            {
                // Matching is by content hash, not by attachment ID. So if one issue's file is
                // blocked, an identical file uploaded elsewhere also shows as blocked.
                attachment.IsBlocked = foundBlockedAttachments.Any(ba => ba.AttachmentHash == attachment.FileHash);
                // Stored dates are converted after mapping, so the client receives them in the
                // initiating user's time zone.
                attachment.CreatedDate = timeZoneManager.ToUserTimeZone(attachment.CreatedDate);
            }

            response.SetData(mappedData);
        }
        catch (Exception exc)
        {
            _logger.LogError(exc, "An error occurred while retrieving attachments.");
            response.AddInfo<Failure>("An error occurred while retrieving attachments.");
        }
        return response;
    }

    /// <summary>
    /// Makes sure the triggered hash job is registered, then fires it once with the attachment IDs.
    /// StoreDurably keeps the job definition stored even though no schedule trigger is attached to
    /// it.
    /// </summary>
    private async Task ScheduleHashForAttachments(IEnumerable<UpdatePrivateableAttachment> attachments)
    {
        if (await _scheduler.GetJobDetail(AttachmentHashJob.TriggeredJobKey) == null)
            // Ensure job exists
            await _scheduler.AddJob(JobBuilder.Create<AttachmentHashJob>()
                            .WithIdentity(AttachmentHashJob.TriggeredJobKey)
                            .StoreDurably()
                            .Build(), replace: false);

        // The IDs go in as a List under AttachmentHashJob.JobDataKey, so the job reads them from
        // its JobDataMap using that same key.
        await _scheduler.TriggerJob(AttachmentHashJob.TriggeredJobKey, new JobDataMap { { AttachmentHashJob.JobDataKey, attachments.Select(a => a.Id).ToList() } });
    }

    /// <summary>
    /// Access IDs are generated for the issue's public attachments before the list is read. The
    /// list itself is then filtered to non-private attachments only, whatever claims the user
    /// holds.
    /// </summary>
    public async Task<ServiceLayerResponse<IEnumerable<UnauthenticatedBlockablePrivateableViewAttachment>>> GetPublicAttachmentsAsUnauthenticated(int entityId, IUserIds initiatingUser)
    {
        var response = new ServiceLayerResponse<IEnumerable<UnauthenticatedBlockablePrivateableViewAttachment>>();
        try
        {
            if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.FILE_ATTACHMENT_ENABLED, initiatingUser))
                return response.AddInfo<Unauthorized>("Attachments are not enabled for this site.");

            if (!await _entityClaimsAuthorizer.Authorize(EntityType.Issue, EntityClaim.FILE_MANAGER, entityId.ToString(), initiatingUser))
                return response.AddInfo<Unauthorized>("User is not authorized to view attachments on this issue.");

            var unauthenticatedAccessIds = await _issueAttachmentRepository.GenerateUnauthenticatedAccessIdsForPublicAttachments(entityId, initiatingUser.Id);

            var attachmentFilter = new PrivateableAttachmentFilter
            {
                EntityId = new IntFilter
                {
                    Type = IntMatchType.IncludesAnyOf,
                    Values = [entityId]
                },
                IsPrivate = new BooleanFilter
                {
                    Type = BooleanMatchType.IsFalse
                }
            };
            var attachments = await _issueAttachmentRepository.Search(attachmentFilter);
            var timeZoneManager = await GetTimeZoneManagerForUser(initiatingUser.Id);

            var mappedData = _mapper.Map<IEnumerable<UnauthenticatedBlockablePrivateableViewAttachment>>(attachments.Items)
                .ToList();

            foreach (var attachment in mappedData)
            {
                // Each tuple pairs an access ID (Item1) with an attachment ID (Item2). If no tuple
                // matches, FirstOrDefault returns the default tuple, so the attachment gets the
                // default value of Item1 instead of an exception.
                attachment.UnauthenticatedAccessId = unauthenticatedAccessIds.FirstOrDefault(uaid => uaid.Item2 == attachment.Id).Item1;
                attachment.CreatedDate = timeZoneManager.ToUserTimeZone(attachment.CreatedDate);
            }

            response.SetData(mappedData);
        }
        catch (Exception exc)
        {
            _logger.LogError(exc, "An error occurred while retrieving attachments.");
            response.AddInfo<Failure>("An error occurred while retrieving attachments.");
        }
        return response;
    }

    /// <summary>
    /// The entity claim here is checked on the attachment itself, not on its issue. On success the
    /// response carries no data and no info entries.
    /// </summary>
    public async Task<ServiceLayerResponse> DeleteAttachment(int attachmentId, IUserIds initiatingUser)
    {
        var response = new ServiceLayerResponse<object>();
        try
        {
            if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.FILE_ATTACHMENT_ENABLED, initiatingUser))
                return response.AddInfo<Unauthorized>("Attachments are not enabled for this site.");

            if (!await _entityClaimsAuthorizer.Authorize(EntityType.IssueAttachment, EntityClaim.DELETE_ATTACHMENT, attachmentId.ToString(), initiatingUser))
                return response.AddInfo<Unauthorized>("User is not authorized to delete this attachment.");

            // The record is read before it is deleted because its stored file name, issue, privacy
            // flag and original name are all needed afterwards.
            var currentAttachment = await _issueAttachmentRepository.GetAttachment(new PrivateableAttachmentFilter
            {
                PageSize = 1,
                PageNumber = 1,
                AttachmentId = attachmentId
            });

            // The row is removed first, so the reference check below no longer counts this
            // attachment. Otherwise the file would always look referenced and would never be
            // deleted.
            await _issueAttachmentRepository.Delete(attachmentId);

            // The physical file is removed only when no issue, quick-pick, quick-note or
            // recurring-issue attachment still refers to the same stored file name.
            if (!await IsFileReferencedAsAttachmentOnOtherEntity(currentAttachment.FileName))
                _attachmentStorage.DeleteAttachment(currentAttachment.FileName);

            // The log entry uses the privacy flag of the deleted record, taken from the copy read
            // before deletion.
            await _issueRepository.AddAttachmentDeleteLogEntryForIssue(new PrivateableAttachmentInput { EntityId = currentAttachment.EntityId, IsPrivate = currentAttachment.IsPrivate }, initiatingUser.Id, currentAttachment.OrigFileName);
        }
        catch (Exception exc)
        {
            _logger.LogError(exc, "An error occurred while deleting the attachment.");
            response.AddInfo<Failure>(message: "An error occurred while deleting the attachment.");
        }
        return response;
    }

    /// <summary>
    /// Checks the four attachment repositories in turn. The || short-circuits, so once one reports
    /// a reference the rest are not queried; for example, a true from the issue repository skips
    /// the other three.
    /// </summary>
    private async Task<bool> IsFileReferencedAsAttachmentOnOtherEntity(string fileName)
    {
        var isStillAttachedToEntity = await _issueAttachmentRepository.IsSharedAttachmentFileReferenced(fileName);
        isStillAttachedToEntity = isStillAttachedToEntity || await _quickPickAttachmentRepository.IsSharedAttachmentFileReferenced(fileName);
        isStillAttachedToEntity = isStillAttachedToEntity || await _quickNoteAttachmentRepository.IsSharedAttachmentFileReferenced(fileName);
        isStillAttachedToEntity = isStillAttachedToEntity || await _recurringAttachmentRepository.IsSharedAttachmentFileReferenced(fileName);
        return isStillAttachedToEntity;
    }

    /// <summary>
    /// Reads the current record first so the issue ID and original file name are available for the
    /// log entry. The log entry records the new privacy value, not the old one.
    /// </summary>
    public async Task<ServiceLayerResponse> SetAttachmentVisibility(int attachmentId, bool isPrivate, IUserIds initiatingUser)
    {
        var response = new ServiceLayerResponse();
        try
        {
            if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.FILE_ATTACHMENT_ENABLED, initiatingUser))
                return response.AddInfo<Unauthorized>("Attachments are not enabled for this site.");

            if (!await _entityClaimsAuthorizer.Authorize(EntityType.IssueAttachment, EntityClaim.SET_FILE_VISIBILITY, attachmentId.ToString(), initiatingUser))
                return response.AddInfo<Unauthorized>("User is not authorized to set attachment visibility.");

            var currentAttachment = await _issueAttachmentRepository.GetAttachment(new PrivateableAttachmentFilter
            {
                PageSize = 1,
                PageNumber = 1,
                AttachmentId = attachmentId
            });

            await _issueAttachmentRepository.SetAttachmentVisibility(attachmentId, isPrivate, initiatingUser.Id);

            await _issueRepository.AddAttachmentPrivacySetLogEntryForIssue(new PrivateableAttachmentInput { EntityId = currentAttachment.EntityId, IsPrivate = isPrivate }, initiatingUser.Id, currentAttachment.OrigFileName);
        }
        catch (Exception exc)
        {
            _logger.LogError(exc, "An error occurred while setting the attachment visibility.");
            response.AddInfo<Failure>("An error occurred while setting the attachment visibility.");
        }
        return response;
    }

    /// <summary>
    /// An attachment can be reached with an unauthenticated access ID. If that ID is missing or not
    /// accepted, the method falls back to the signed-in user, and an empty user ID yields a
    /// response asking the caller to redirect to login and retry.
    /// </summary>
    public async Task<ServiceLayerResponse<GetIssueAttachmentStreamResponse>> GetAttachmentStream(int parentId, int attachmentId, IUserIds initiatingUser, Guid? unauthenticatedAccessId)
    {
        try
        {
            if (unauthenticatedAccessId is null || !await _entityClaimsAuthorizer.AuthorizeUnauthenticated(EntityType.IssueAttachment, EntityClaim.VIEW_ATTACHMENT, attachmentId.ToString(), unauthenticatedAccessId.Value))
            {
                if (string.IsNullOrWhiteSpace(initiatingUser.Id))
                    return new ServiceLayerResponse<GetIssueAttachmentStreamResponse>(data: new GetIssueAttachmentStreamResponse
                    {
                        ShouldRedirectToLoginToRetry = true
                    });

                // Denied access is reported as NotFound, the same result as an attachment that
                // does not belong to the requested issue.
                if (!await _entityClaimsAuthorizer.Authorize(EntityType.IssueAttachment, EntityClaim.VIEW_ATTACHMENT, attachmentId.ToString(), initiatingUser))
                    return new ServiceLayerResponse<GetIssueAttachmentStreamResponse>().AddInfo<NotFound>();
            }

            var attachment = await _issueAttachmentRepository.GetAttachment(new PrivateableAttachmentFilter { AttachmentId = new IntFilter { Type = IntMatchType.IncludesAnyOf, Values = [attachmentId] } });
            // A missing attachment gives a null EntityId, which never equals parentId, so it also
            // ends in NotFound. This check also stops an attachment from being fetched under a
            // different issue's ID.
            if (attachment?.EntityId != parentId)
                return new ServiceLayerResponse<GetIssueAttachmentStreamResponse>().AddInfo<NotFound>();

            // The content comes from storage using the stored file name. The original name is
            // returned for the download, and the size falls back to 0 when it is null.
            return new ServiceLayerResponse<GetIssueAttachmentStreamResponse>(data: new GetIssueAttachmentStreamResponse
            {
                Content = _attachmentStorage.GetAttachment(attachment?.FileName),
                FileName = attachment?.OrigFileName,
                ShouldRedirectToLoginToRetry = false,
                FileSize = attachment?.FileSize ?? 0,
            });
        }
        catch (Exception exc)
        {
            _logger.LogError(exc, "Error getting attachment stream.");
            // Unlike the other methods, this one returns the exception's own message in the
            // Failure entry.
            return new ServiceLayerResponse<GetIssueAttachmentStreamResponse>().AddInfo<Failure>(exc.Message);
        }
    }

    /// <summary>
    /// Any attachment ID of zero or below returns a (null, null) pair before any claim is checked
    /// or any repository is queried.
    /// </summary>
    public async Task<ServiceLayerResponse<(byte[], string)>> GetAttachmentPreview(int attachmentId, IUserIds initiatingUser)
    {
        if (attachmentId <= 0)
            return new ServiceLayerResponse<(byte[], string)>().SetData((null, null));

        var response = new ServiceLayerResponse<(byte[], string)>();
        try
        {
            if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.FILE_ATTACHMENT_ENABLED, initiatingUser))
                return response.AddInfo<Unauthorized>("Attachments are not enabled for this site.");

            if (!await _entityClaimsAuthorizer.Authorize(EntityType.IssueAttachment, EntityClaim.VIEW_ATTACHMENT, attachmentId.ToString(), initiatingUser))
                return response.AddInfo<Unauthorized>("User is not authorized to view the attachment preview.");


            var attachment = await _issueAttachmentRepository.GetAttachment(new PrivateableAttachmentFilter { AttachmentId = new IntFilter { Type = IntMatchType.IncludesAnyOf, Values = [attachmentId] } });
            // Building the preview is handed to the shared attachment interactor, which gets both
            // the stored name and the original name.
            var attachmentStream = await _attachmentInteractor.GetAttachmentPreview(attachment?.FileName, attachment?.OrigFileName);

            response.SetData(attachmentStream);
        }
        catch (Exception exc)
        {
            _logger.LogError(exc, "An error occurred while retrieving the attachment preview.");
            response.AddInfo<Failure>("An error occurred while retrieving the attachment preview.");
        }
        return response;
    }

    /// <summary>
    /// Blocking needs only the site-level IT_MANAGE_ATTACHMENTS claim, with no claim on the issue.
    /// The file is hashed again from disk instead of reusing the stored FileHash column.
    /// </summary>
    public async Task<ServiceLayerResponse> BlockAttachment(int attachmentId, IUserIds initiatingUser)
    {
        var response = new ServiceLayerResponse();
        try
        {
            if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.IT_MANAGE_ATTACHMENTS, initiatingUser))
                return response.AddInfo<Unauthorized>("User is not authorized to block an attachment.");

            var attachmentToBlock = await _issueAttachmentRepository.GetAttachment(new PrivateableAttachmentFilter { AttachmentId = new IntFilter { Type = IntMatchType.IncludesAnyOf, Values = [attachmentId] } });

            // A missing attachment is reported as Unauthorized, with a message covering both the
            // not-found and the no-access cases.
            if (attachmentToBlock == null)
                return response.AddInfo<Unauthorized>("Attachment cannot be found or user does not have access to it.");

            var attachmentBytes = _fileSystemWrapper.GetFileBytes(Path.Combine(_attachmentIOWrapper.GetAttachmentFolderPath(), attachmentToBlock.FileName));

            var attachmentHash = GetFileHash(attachmentBytes);

            var existingAttachmentHashes = await _iemBlockedAttachmentRepository.Get(new BlockedAttachmentsFilter { AttachmentHash = new StringFilter { Type = StringMatchType.IncludesAnyOf, Values = [attachmentHash] } });

            // A block row is inserted only when this hash is not already blocked. Blocking the
            // same content twice still reports success without adding a duplicate row.
            if (!existingAttachmentHashes.Any())
                await _iemBlockedAttachmentRepository.Insert(new BlockedAttachment
                {
                    AttachmentHash = attachmentHash,
                    AttachmentName = attachmentToBlock.OrigFileName,
                    PhysicalFileName = attachmentToBlock.FileName,
                    ModifiedBy = initiatingUser.Id,
                });

            response.AddInfo<Success>($"The attachment block for '{attachmentToBlock.OrigFileName}' was added.");
        }
        catch (Exception exc)
        {
            _logger.Error(exc);
            response.AddInfo<Failure>("An error occurred while blocking an attachment.");
        }

        return response;
    }

    /// <summary>
    /// Returns the SHA-256 digest as uppercase hex with the dashes removed, always 64 characters.
    /// For example, digest bytes 0x0A, 0xFF turn into "0A-FF" from BitConverter and then "0AFF".
    /// </summary>
    private static string GetFileHash(byte[] attachmentBytes)
    {
        using SHA256 sha256 = SHA256.Create();
        byte[] hashBytes = sha256.ComputeHash(attachmentBytes);
        return BitConverter.ToString(hashBytes).Replace("-", string.Empty);
    }

    /// <summary>
    /// Hashes the whole stream from position 0 regardless of where it was left, so the stream must
    /// be seekable. It is left at the end after hashing.
    /// </summary>
    private static string GetFileHash(Stream attachmentBytes)
    {
        attachmentBytes.Seek(0, SeekOrigin.Begin);
        using SHA256 sha256 = SHA256.Create();
        byte[] hashBytes = sha256.ComputeHash(attachmentBytes);
        return BitConverter.ToString(hashBytes).Replace("-", string.Empty);
    }

    /// <summary>
    /// Recomputes the hash from the file on disk and deletes every block row with that hash.
    /// Unblocking one attachment therefore unblocks all attachments with identical content. No
    /// Success info is added on completion.
    /// </summary>
    public async Task<ServiceLayerResponse> UnblockAttachment(int attachmentId, IUserIds initiatingUser)
    {
        var response = new ServiceLayerResponse();
        try
        {
            if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.IT_MANAGE_ATTACHMENTS, initiatingUser))
                return response.AddInfo<Unauthorized>("User is not authorized to unblock an attachment.");

            var attachmentToBlock = await _issueAttachmentRepository.GetAttachment(new PrivateableAttachmentFilter { AttachmentId = new IntFilter { Type = IntMatchType.IncludesAnyOf, Values = [attachmentId] } });

            if (attachmentToBlock == null)
                return response.AddInfo<Unauthorized>("Attachment cannot be found or user does not have access to it.");

            var attachmentBytes = _fileSystemWrapper.GetFileBytes(Path.Combine(_attachmentIOWrapper.GetAttachmentFolderPath(), attachmentToBlock.FileName));

            string attachmentHash = GetFileHash(attachmentBytes);

            await _iemBlockedAttachmentRepository.Delete(new BlockedAttachmentsFilter { AttachmentHash = new StringFilter { Type = StringMatchType.IncludesAnyOf, Values = [attachmentHash] } }, initiatingUser.Id);
        }
        catch (Exception exc)
        {
            _logger.Error(exc);
            response.AddInfo<Failure>("An error occurred while unblocking an attachment.");
        }

        return response;
    }

    /// <summary>
    /// Thin wrapper so both listing methods get the user's time zone the same way.
    /// </summary>
    private async Task<TimeZoneManager> GetTimeZoneManagerForUser(string userId) => await _timeZoneInteractor.GetTimeZoneManagerForUser(userId);
}
