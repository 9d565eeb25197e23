/*
 * Manages files attached to recurring issues: uploading, listing, deleting, changing visibility,
 * previewing and streaming them. Every public method checks that the attachment feature is enabled
 * and that the user holds the needed claim before working through the recurring-issue attachment
 * repository and attachment storage. Problems are reported as info entries on a
 * ServiceLayerResponse rather than thrown to the caller. Users without the private-attachment
 * claim get an extra filter that hides private rows. A stored file may also be referenced by
 * issue, quick-pick and quick-note attachments, so deleting a row removes the stored file only
 * when no repository still refers to it.
 */
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Attachments.Interfaces;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Transactions;
using Microsoft.Extensions.Logging;
using AutoMapper;
using Obverel.Domain.DataAccess.Models.Attachments;
using Obverel.Domain.DataAccess.Repository.Attachments.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Attachments;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Business.Attachments;

public class RecurringIssueAttachmentInteractor(
    ILogger<RecurringIssueAttachmentInteractor> logger,
    IAttachmentStorage attachmentStorage,
    IClaimsAuthorizer claimsAuthorizer,
    IRecurringIssueAttachmentRepository recurringIssueAttachmentRepository,
    ITransactionManager transactionManager,
    IMapper mapper,
    IAttachmentInteractor attachmentInteractor,
    IIssueAttachmentRepository issueAttachmentRepository,
    IQuickPickAttachmentRepository quickPickAttachmentRepository,
    DataAccess.Repository.QuickNote.Interfaces.IQuickNoteAttachmentRepository quickNoteAttachmentRepository)
    : IRecurringIssueAttachmentInteractor
{
    /// <summary>
    /// Each constructor dependency is kept in a readonly field, and every field is used by at least
    /// one method below.
    /// </summary>
    private readonly ILogger<RecurringIssueAttachmentInteractor> _logger = logger;
    private readonly IAttachmentStorage _attachmentStorage = attachmentStorage;
    private readonly IRecurringIssueAttachmentRepository _recurringIssueAttachmentRepository = recurringIssueAttachmentRepository;
    private readonly IIssueAttachmentRepository _issueAttachmentRepository = issueAttachmentRepository;
    private readonly IQuickPickAttachmentRepository _quickPickAttachmentRepository = quickPickAttachmentRepository;
    private readonly DataAccess.Repository.QuickNote.Interfaces.IQuickNoteAttachmentRepository _quickNoteAttachmentRepository = quickNoteAttachmentRepository;
    private readonly IClaimsAuthorizer _claimsAuthorizer = claimsAuthorizer;
    private readonly ITransactionManager _transactionManager = transactionManager;
    private readonly IMapper _mapper = mapper;
    private readonly IAttachmentInteractor _attachmentInteractor = attachmentInteractor;



    /// <summary>
    /// Uploads each non-null file on its own. A failure on one file is logged and recorded as an
    /// Error entry naming that file, and the loop carries on with the rest. The outer catch handles
    /// failures outside the per-file handling, such as in the feature or permission checks, and
    /// turns them into a Failure entry. An empty or all-null sequence returns a response with no
    /// entries.
    /// </summary>
    public async Task<ServiceLayerResponse> UploadAttachments(IEnumerable<FileAttachment> files, PrivateableAttachmentInput attachmentInput, IUserIds initiatingUser)
    {
        var response = new ServiceLayerResponse();
        try
        {
            // The feature check runs before the permission check, so a site with attachments
            // disabled answers Conflict even for users without the claim; every public method here
            // follows the same order.
            var attachmentsEnabled = await _claimsAuthorizer.AreFeaturesRequiredByClaimEnabled(AuthorizationClaim.ManageAttachments);
            if (!attachmentsEnabled)
                return response.AddInfo<Conflict>("Attachments are not enabled for this site.");

            var hasPermission = await _claimsAuthorizer.Authorize(AuthorizationClaim.ManageAttachments, initiatingUser);
            if (!hasPermission)
                return response.AddInfo<Unauthorized>("User is not authorized to upload attachments.");

            // Null entries are skipped silently and add no info entry.
            foreach (var file in files.Where(f => f != null))
            {
                try
                {
                    // Each file gets its own transaction, so the repository row for one file is
                    // created in a separate unit of work from the others.
                    await _transactionManager.PerformActionInTransactionAsync(async () =>
                    {
                        // The shared interactor validates the file and supplies the attachment
                        // name passed to this callback. The callback saves the content under that
                        // name, stores the returned storage path as FileName and keeps the name
                        // itself as OrigFileName.
                        await _attachmentInteractor.ValidateAndSaveAttachment(
                            file,
                            async (attachmentName) =>
                            {
                                var filePath = await _attachmentStorage.SaveAttachment(file.Content, attachmentName);
                                // The hash is computed after the stream was handed to storage;
                                // GetFileHash rewinds it first so the hash still covers the whole
                                // content.
                                await _recurringIssueAttachmentRepository.Create(new CreatePrivateableAttachment()
                                {
                                    EntityId = attachmentInput.EntityId,
                                    FileName = filePath,
                                    OrigFileName = attachmentName,
                                    FileSize = file.FileSize,
                                    IsPrivate = attachmentInput.IsPrivate,
                                    CreatedByUserId = initiatingUser.Id,
                                    FileHash = GetFileHash(file.Content),
                                    FileHashVersion = 1
                                },
                                initiatingUser.Id);
                            });
                    });
                }
                catch (Exception e)
                {
                    _logger.LogError(e, "An error occurred while saving the attachment.");
                    // The message names the failing file so the caller can tell which uploads in a
                    // batch did not succeed.
                    response.AddInfo<Models.Error>($"An error occurred while saving the `{file.FileName}` attachment.");
                }
            }
        }
        catch (Exception e)
        {
            _logger.LogError(e, "An error occurred while uploading attachments.");
            response.AddInfo<Failure>("An error occurred while uploading attachments.");
        }

        return response;
    }

    /// <summary>
    /// Returns the attachments of one recurring issue, matched exactly on entityId. Without the
    /// private-attachment claim the filter also requires IsPrivate to be false, so such users see
    /// only public rows; with the claim, both public and private rows come back.
    /// </summary>
    public async Task<ServiceLayerResponse<IEnumerable<PrivateableViewAttachment>>> GetAttachments(int entityId, IUserIds initiatingUser)
    {
        var response = new ServiceLayerResponse<IEnumerable<PrivateableViewAttachment>>();
        try
        {
            var attachmentsEnabled = await _claimsAuthorizer.AreFeaturesRequiredByClaimEnabled(AuthorizationClaim.ManageAttachments);
            if (!attachmentsEnabled)
                return response.AddInfo<Conflict>("Attachments are not enabled for this site.");

            var hasPermission = await _claimsAuthorizer.Authorize(AuthorizationClaim.ManageAttachments, initiatingUser);
            if (!hasPermission)
                return response.AddInfo<Unauthorized>("User is not authorized to view attachments.");

            var attachmentFilter = new PrivateableAttachmentFilter { EntityId = new IntFilter { Type = IntMatchType.Exact, Values = new List<int> { entityId } }, };

            var canViewPrivate = await _claimsAuthorizer.Authorize(AuthorizationClaim.ViewPrivateAttachments, initiatingUser);
            if (!canViewPrivate)
                attachmentFilter.IsPrivate = new BooleanFilter { Type = BooleanMatchType.IsFalse };

            // The search returns every row the filter allows, not only private ones, and its Items
            // are mapped to view models.
            var privateAttachmentSearch = await _recurringIssueAttachmentRepository.Search(attachmentFilter);
            var privateAttachments = _mapper.Map<IEnumerable<PrivateableQueriedAttachment>, IEnumerable<PrivateableViewAttachment>>(privateAttachmentSearch.Items);

            response.SetData(privateAttachments);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "An error occurred while retrieving attachments.");
            response.AddInfo<Failure>("An error occurred while retrieving attachments.");
        }

        return response;
    }

    /// <summary>
    /// Deletes one attachment row, then removes the stored file if nothing else still references
    /// it. The row is looked up first with the same private filter, so a user without the private
    /// claim gets NotFound for a private attachment instead of deleting it. An unknown id also
    /// yields NotFound, with an empty message.
    /// </summary>
    public async Task<ServiceLayerResponse> DeleteAttachment(int attachmentId, IUserIds initiatingUser)
    {
        var response = new ServiceLayerResponse<object>();
        try
        {
            var attachmentsEnabled = await _claimsAuthorizer.AreFeaturesRequiredByClaimEnabled(AuthorizationClaim.ManageAttachments);
            if (!attachmentsEnabled)
                return response.AddInfo<Conflict>("Attachments are not enabled for this site.");

            var hasPermission = await _claimsAuthorizer.Authorize(AuthorizationClaim.ManageAttachments, initiatingUser);
            if (!hasPermission)
                return response.AddInfo<Unauthorized>("User is not authorized to delete attachments.");

            // A page size and page number of 1 ask for a single row.
            var attachmentFilter = new PrivateableAttachmentFilter { PageSize = 1, PageNumber = 1, AttachmentId = attachmentId };

            if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.ViewPrivateAttachments, initiatingUser))
                attachmentFilter.IsPrivate = new BooleanFilter { Type = BooleanMatchType.IsFalse };

            var currentAttachment = await _recurringIssueAttachmentRepository.GetAttachment(attachmentFilter);
            if (currentAttachment == null)
                return response.AddInfo<NotFound>("");

            // The row is deleted before the reference check, so that check runs against the data
            // as it stands after the delete.
            await _recurringIssueAttachmentRepository.Delete(attachmentId);

            if (!await IsFileReferencedAsAttachmentOnOtherEntity(currentAttachment.FileName))
                _attachmentStorage.DeleteAttachment(currentAttachment.FileName);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "An error occurred while deleting the attachment.");
            response.AddInfo<Failure>("An error occurred while deleting the attachment.");
        }

        return response;
    }

    /// <summary>
    /// Asks the issue, quick-pick, quick-note and recurring-issue repositories, in that order,
    /// whether the stored file name is still referenced, stopping at the first yes. For example, if
    /// the issue repository reports a reference, the other three are not queried and true is
    /// returned. Only when all four answer no does it return false.
    /// </summary>
    private async Task<bool> IsFileReferencedAsAttachmentOnOtherEntity(string fileName)
    {
        var referencedAsRecurringIssueAttachment = await _issueAttachmentRepository.IsSharedAttachmentFileReferenced(fileName);

        if (!referencedAsRecurringIssueAttachment)
            referencedAsRecurringIssueAttachment = await _quickPickAttachmentRepository.IsSharedAttachmentFileReferenced(fileName);

        if (!referencedAsRecurringIssueAttachment)
            referencedAsRecurringIssueAttachment = await _quickNoteAttachmentRepository.IsSharedAttachmentFileReferenced(fileName);

        if (!referencedAsRecurringIssueAttachment)
            referencedAsRecurringIssueAttachment = await _recurringIssueAttachmentRepository.IsSharedAttachmentFileReferenced(fileName);

        return referencedAsRecurringIssueAttachment;
    }

    /// <summary>
    /// Changes the private flag of one attachment. Permission here rests on the private-attachment
    /// claim rather than the manage claim, so a user who can manage attachments but cannot view
    /// private ones is refused. No lookup is made first: the repository receives the id as given,
    /// together with the acting user's id.
    /// </summary>
    public async Task<ServiceLayerResponse> SetAttachmentVisibility(int attachmentId, bool isPrivate, IUserIds initiatingUser)
    {
        var response = new ServiceLayerResponse();
        try
        {
            var attachmentsEnabled = await _claimsAuthorizer.AreFeaturesRequiredByClaimEnabled(AuthorizationClaim.ManageAttachments);
            if (!attachmentsEnabled)
                return response.AddInfo<Conflict>("Attachments are not enabled for this site.");

            var hasPermission = await _claimsAuthorizer.Authorize(AuthorizationClaim.ViewPrivateAttachments, initiatingUser);
            if (!hasPermission)
                return response.AddInfo<Unauthorized>("User is not authorized to set attachment visibility.");

            await _recurringIssueAttachmentRepository.SetAttachmentVisibility(attachmentId, isPrivate, initiatingUser.Id);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "An error occurred while setting the attachment visibility.");
            response.AddInfo<Failure>("An error occurred while setting the attachment visibility.");
        }

        return response;
    }

    public async Task<ServiceLayerResponse<(byte[], string)>> GetAttachmentPreview(int attachmentId, IUserIds initiatingUser)
    {
        // An id of zero or less returns at once with a (null, null) pair and no info entries,
        // before the feature and permission checks run.
        if (attachmentId <= 0)
            return new ServiceLayerResponse<(byte[], string)>().SetData((null, null));

        var response = new ServiceLayerResponse<(byte[], string)>();
        try
        {
            var attachmentsEnabled = await _claimsAuthorizer.AreFeaturesRequiredByClaimEnabled(AuthorizationClaim.ManageAttachments);
            if (!attachmentsEnabled)
                return response.AddInfo<Conflict>("Attachments are not enabled for this site.");

            var hasPermission = await _claimsAuthorizer.Authorize(AuthorizationClaim.ManageAttachments, initiatingUser);
            if (!hasPermission)
                return response.AddInfo<Unauthorized>("User is not authorized to view attachments");

            var attachmentFilter = new PrivateableAttachmentFilter { AttachmentId = new IntFilter { Type = IntMatchType.Exact, Values = new List<int> { attachmentId } }, };

            if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.ViewPrivateAttachments, initiatingUser))
                attachmentFilter.IsPrivate = new BooleanFilter { Type = BooleanMatchType.IsFalse };

            // When no row matches, for an unknown id or a private row the user may not see,
            // attachment is null. The nulls are then passed on to the shared preview call, and no
            // NotFound entry is added here.
            var attachment = await _recurringIssueAttachmentRepository.GetAttachment(attachmentFilter);

            var preview = await _attachmentInteractor.GetAttachmentPreview(attachment?.FileName, attachment?.OrigFileName);
            response.SetData(preview);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "An error occurred while retrieving the attachment preview.");
            response.AddInfo<Failure>("An error occurred while retrieving the attachment preview.");
        }

        return response;
    }

    /// <summary>
    /// Returns one attachment's stored content with its original file name, but only when the
    /// attachment belongs to parentId.
    /// </summary>
    public async Task<ServiceLayerResponse<GetAttachmentStreamResponse>> GetAttachmentStream(int parentId, int attachmentId, IUserIds initiatingUser)
    {
        try
        {
            var attachmentsEnabled = await _claimsAuthorizer.AreFeaturesRequiredByClaimEnabled(AuthorizationClaim.ManageAttachments);
            if (!attachmentsEnabled)
                return new ServiceLayerResponse<GetAttachmentStreamResponse>().AddInfo<Conflict>("Attachments are not enabled for this site.");

            var hasPermission = await _claimsAuthorizer.Authorize(AuthorizationClaim.ManageAttachments, initiatingUser);
            if (!hasPermission)
                return new ServiceLayerResponse<GetAttachmentStreamResponse>().AddInfo<Unauthorized>("User is not authorized to view attachments.");

            var attachmentFilter = new PrivateableAttachmentFilter { AttachmentId = new IntFilter { Type = IntMatchType.Exact, Values = new List<int> { attachmentId } }, };

            if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.ViewPrivateAttachments, initiatingUser))
                attachmentFilter.IsPrivate = new BooleanFilter { Type = BooleanMatchType.IsFalse };

            var attachment = await _recurringIssueAttachmentRepository.GetAttachment(attachmentFilter);

            // This comparison also catches a missing row, because a null attachment gives a null
            // EntityId that never equals parentId. For example, attachment 7 stored under entity 3
            // but requested with parentId 5 returns NotFound.
            if (attachment?.EntityId != parentId)
                return new ServiceLayerResponse<GetAttachmentStreamResponse>().AddInfo<NotFound>("");

            return new ServiceLayerResponse<GetAttachmentStreamResponse>(new GetAttachmentStreamResponse
            {
                Content = _attachmentStorage.GetAttachment(attachment?.FileName),
                FileName = attachment?.OrigFileName
            });
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error getting attachment stream.");
            // Unlike the other methods, this one puts the exception message itself into the
            // Failure entry.
            return new ServiceLayerResponse<GetAttachmentStreamResponse>().AddInfo<Failure>(e.Message);
        }
    }

    /// <summary>
    /// Rewinds the stream to the start, hashes all of it with SHA-256 and returns the 32 digest
    /// bytes as 64 uppercase hex characters. BitConverter yields text such as "3F-A0-…", and
    /// removing the dashes gives "3FA0…". The stream is left at its end afterwards. Seek throws on
    /// a stream that cannot seek, and during upload that exception lands in the per-file catch.
    /// </summary>
    private static string GetFileHash(Stream attachmentBytes)
    {
        attachmentBytes.Seek(0, SeekOrigin.Begin);
        using var sha256Hash = System.Security.Cryptography.SHA256.Create();
        return BitConverter.ToString(sha256Hash.ComputeHash(attachmentBytes)).Replace("-", string.Empty);
    }
}
