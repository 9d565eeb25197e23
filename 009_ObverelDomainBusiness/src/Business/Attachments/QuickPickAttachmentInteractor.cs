/*
 * Handles file attachments on quick-pick entities: uploading, listing, deleting, changing
 * visibility, previewing and downloading. Apart from the preview's shortcut for non-positive ids,
 * each public operation first checks that the quick-issue attachment feature is enabled and that
 * the user holds the claim it needs. Each operation then reports its outcome in a
 * ServiceLayerResponse, and exceptions are caught and logged there instead of escaping. Uploads go
 * through the shared attachment interactor, which validates each file and calls back here to write
 * it to storage and create its repository row inside a transaction. Reads and deletes hide private
 * attachments unless the user holds the private-attachment claim, and a stored file is removed
 * only when no issue, quick-pick, quick-note or recurring-issue attachment still names it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Obverel.Domain.Business.Attachments.Interfaces;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Models.Attachments;
using Obverel.Domain.DataAccess.Repository.Attachments.Interfaces;
using Obverel.Domain.DataAccess.Repository.QuickNote.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Attachments;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Transactions;
using AutoMapper;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Attachments
{
    /// <summary>
    /// Connects the quick-pick attachment repository to attachment storage, applying feature and
    /// claim checks before any repository or storage call.
    /// </summary>
    public class QuickPickAttachmentInteractor : IQuickPickAttachmentInteractor
    {
        private readonly ILogger<QuickPickAttachmentInteractor> _logger;
        private readonly IAttachmentStorage _attachmentStorage;
        private readonly IQuickPickAttachmentRepository _quickPickAttachmentRepository;
        /// <summary>
        /// This field and the next two are used only by IsFileReferencedAsAttachmentOnOtherEntity,
        /// to see whether a stored file is still in use before it is deleted.
        /// </summary>
        private readonly IIssueAttachmentRepository _issueAttachmentRepository;
        private readonly IQuickNoteAttachmentRepository _quickNoteAttachmentRepository;
        private readonly IRecurringIssueAttachmentRepository _recurringAttachmentRepository;
        private readonly IClaimsAuthorizer _claimsAuthorizer;
        private readonly ITransactionManager _transactionManager;
        private readonly IMapper _mapper;
        /// <summary>
        /// Shared logic that validates an upload before invoking the save callback, and that builds
        /// previews from stored and original file names.
        /// </summary>
        private readonly IAttachmentInteractor _attachmentInteractor;

        public QuickPickAttachmentInteractor(
            ILogger<QuickPickAttachmentInteractor> logger,
            IAttachmentStorage attachmentStorage,
            IClaimsAuthorizer claimsAuthorizer,
            IQuickPickAttachmentRepository quickPickAttachmentRepository,
            ITransactionManager transactionManager,
            IMapper mapper,
            IAttachmentInteractor attachmentInteractor,
            IIssueAttachmentRepository issueAttachmentRepository,
            IQuickNoteAttachmentRepository quickNoteAttachmentRepository,
            IRecurringIssueAttachmentRepository recurringAttachmentRepository)
        {
            _logger = logger;
            _attachmentStorage = attachmentStorage;
            _claimsAuthorizer = claimsAuthorizer;
            _quickPickAttachmentRepository = quickPickAttachmentRepository;
            _transactionManager = transactionManager;
            _mapper = mapper;
            _attachmentInteractor = attachmentInteractor;
            _issueAttachmentRepository = issueAttachmentRepository;
            _quickNoteAttachmentRepository = quickNoteAttachmentRepository;
            _recurringAttachmentRepository = recurringAttachmentRepository;
        }

        /// <summary>
        /// Saves each file in its own transaction. If one file fails, an Error entry naming it is
        /// added and the loop moves on to the next file, so one call can return several per-file
        /// errors.
        /// </summary>
        public async Task<ServiceLayerResponse> UploadAttachments(
            IEnumerable<FileAttachment> files,
            PrivateableAttachmentInput attachmentInput,
            IUserIds initiatingUser)
        {
            var response = new ServiceLayerResponse();

            try
            {
                // The feature check comes before authorization, so on a site with the feature off
                // every caller gets Conflict, not Unauthorized.
                if (!await _claimsAuthorizer.AreFeaturesRequiredByClaimEnabled(
                        AuthorizationClaim.Quick_Issue_Attachment))
                {
                    return response.AddInfo<Conflict>($"Attachments are not enabled for this site.");
                }

                if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.Quick_Issue_Attachment, initiatingUser))
                {
                    return response.AddInfo<Unauthorized>($"User is not authorized to upload attachments.");
                }

                // Null entries are skipped. An empty or all-null sequence returns a response with
                // no entries.
                foreach (var file in files.Where(f => f != null))
                {
                    try
                    {
                        // Both the storage write and the repository create run inside the callback
                        // below, so they happen within this transaction.
                        await _transactionManager.PerformActionInTransactionAsync(async () =>
                        {
                            // The interactor chooses when to call back and with which name. That
                            // name is recorded as OrigFileName, while the name returned by storage
                            // becomes FileName.
                            await _attachmentInteractor.ValidateAndSaveAttachment(
                                file,
                                async fileName =>
                                {
                                    // The returned storage name is the key later used by
                                    // GetAttachment, DeleteAttachment and the shared-reference
                                    // checks.
                                    var attachmentName = await _attachmentStorage.SaveAttachment(file.Content, fileName);

                                    // The hash is computed from the same Content stream after
                                    // storage has read it. GetFileHash seeks back to the start
                                    // first, so the hash covers the whole file.
                                    await _quickPickAttachmentRepository.Create(new CreatePrivateableAttachment()
                                    {
                                        EntityId = attachmentInput.EntityId,

                                        FileName = attachmentName,
                                        OrigFileName = fileName,
                                        FileSize = file.FileSize,
                                        IsPrivate = attachmentInput.IsPrivate,
                                        CreatedByUserId = initiatingUser.Id,
                                        FileHash = GetFileHash(file.Content),
                                        FileHashVersion = 1
                                    }, initiatingUser.Id);
                                });
                        });
                    }
                    catch (Exception ex)
                    {
                        // The logged exception keeps its detail, while the response only names the
                        // file that failed.
                        _logger.LogError(ex, "An error occurred while saving the attachment.");
                        response.AddInfo<Error>($"An error occurred while saving the `{file.FileName}` attachment.");
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached when the feature or claim checks, or enumerating files, throw. Per-file
                // failures are handled by the inner catch and never get here.
                _logger.LogError(ex, "An error occurred while uploading attachments.");
                response.AddInfo<Failure>($"An error occurred while uploading attachments.");
            }

            return response;
        }


        /// <summary>
        /// Lists the attachments of one entity. The result holds only public ones unless the user
        /// may save private attachments.
        /// </summary>
        public async Task<ServiceLayerResponse<IEnumerable<PrivateableViewAttachment>>> GetAttachments(int entityId, IUserIds initiatingUser)
        {
            var response = new ServiceLayerResponse<IEnumerable<PrivateableViewAttachment>>();

            try
            {
                if (!await _claimsAuthorizer.AreFeaturesRequiredByClaimEnabled(
                        AuthorizationClaim.Quick_Issue_Attachment))
                {
                    return response.AddInfo<Conflict>($"Attachments are not enabled for this site.");
                }

                if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.Quick_Issue_Attachment, initiatingUser))
                {
                    return response.AddInfo<Unauthorized>($"User is not authorized to view attachments.");
                }

                // Matches only attachments whose EntityId equals the requested id.
                var attachmentFilter = new PrivateableAttachmentFilter()
                {
                    EntityId = new IntFilter
                    {
                        Type = IntMatchType.EqualTo,
                        Values = new List<int> { entityId },
                    }
                };

                // Without the private-attachment claim, the search adds IsPrivate == false, so
                // private rows are never returned to this user.
                if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.Save_Private_Attachment, initiatingUser))
                {
                    attachmentFilter.IsPrivate = new BooleanFilter { Type = BooleanMatchType.False };
                }

                var attachments = await _quickPickAttachmentRepository.Search(attachmentFilter);

                // Only the Items of the search result are mapped. Other data on the search result
                // is not passed on.
                var viewModels = _mapper.Map<IEnumerable<PrivateableViewAttachment>>(attachments.Items);

                return response.SetData(viewModels);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "An error occurred while retrieving attachments.");
                response.AddInfo<Failure>($"An error occurred while retrieving attachments.");
            }

            return response;
        }

        /// <summary>
        /// Removes the attachment row, then removes the stored file only when no other attachment
        /// anywhere still references it.
        /// </summary>
        public async Task<ServiceLayerResponse> DeleteAttachment(int attachmentId, IUserIds initiatingUser)
        {
            var response = new ServiceLayerResponse<object>();

            try
            {
                if (!await _claimsAuthorizer.AreFeaturesRequiredByClaimEnabled(
                        AuthorizationClaim.Quick_Issue_Attachment))
                {
                    return response.AddInfo<Conflict>($"Attachments are not enabled for this site.");
                }

                if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.Quick_Issue_Attachment, initiatingUser))
                {
                    return response.AddInfo<Unauthorized>($"User is not authorized to delete attachments.");
                }

                // Get the attachment so we can delete the attachment file if needed.
                var deleteFilter = new PrivateableAttachmentFilter()
                {
                    PageSize = 1,
                    PageNumber = 1,
                    AttachmentId = attachmentId,
                };

                // With this restriction, a user lacking the private-attachment claim who targets a
                // private attachment gets NotFound and nothing is deleted.
                if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.Save_Private_Attachment, initiatingUser))
                {
                    deleteFilter.IsPrivate = new BooleanFilter { Type = BooleanMatchType.False };
                }

                var currentAttachment = await _quickPickAttachmentRepository.GetAttachment(deleteFilter);

                if (currentAttachment == null)
                {
                    // A missing attachment and a hidden private one give the same empty NotFound,
                    // so the response does not reveal that a private attachment exists.
                    return response.AddInfo<NotFound>("");
                }

                // The row is deleted before the reference check, so the check sees only other
                // rows, including other quick-pick rows that share the same stored file name.
                await _quickPickAttachmentRepository.Delete(attachmentId);

                // If the file is still referenced, only the row is removed and the stored file
                // stays.
                if (!await IsFileReferencedAsAttachmentOnOtherEntity(currentAttachment.FileName))
                {
                    _attachmentStorage.DeleteAttachment(currentAttachment.FileName);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "An error occurred while deleting the attachment.");
                response.AddInfo<Failure>($"An error occurred while deleting the attachment.");
            }

            return response;
        }

        /// <summary>
        /// Checks the repositories in order and stops at the first one that reports the name. For
        /// example, if the issue repository returns true, the other three are never queried.
        /// </summary>
        private async Task<bool> IsFileReferencedAsAttachmentOnOtherEntity(string fileName)
        {
            var isShared = await _issueAttachmentRepository.IsSharedAttachmentFileReferenced(fileName);
            if (!isShared)
            {
                isShared = await _quickPickAttachmentRepository.IsSharedAttachmentFileReferenced(fileName);
            }
            if (!isShared)
            {
                isShared = await _quickNoteAttachmentRepository.IsSharedAttachmentFileReferenced(fileName);
            }
            if (!isShared)
            {
                isShared = await _recurringAttachmentRepository.IsSharedAttachmentFileReferenced(fileName);
            }
            return isShared;
        }

        /// <summary>
        /// Requires the private-attachment claim rather than the quick-issue attachment claim,
        /// because changing visibility is a private-attachment action.
        /// </summary>
        public async Task<ServiceLayerResponse> SetAttachmentVisibility(int attachmentId, bool isPrivate, IUserIds initiatingUser)
        {
            var response = new ServiceLayerResponse();

            try
            {
                if (!await _claimsAuthorizer.AreFeaturesRequiredByClaimEnabled(
                        AuthorizationClaim.Quick_Issue_Attachment))
                {
                    return response.AddInfo<Conflict>($"Attachments are not enabled for this site.");
                }

                if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.Save_Private_Attachment, initiatingUser))
                {
                    return response.AddInfo<Unauthorized>($"User is not authorized to set attachment visibility.");
                }

                // The user id is passed through, so the repository receives who made the change.
                await _quickPickAttachmentRepository.SetAttachmentVisibility(attachmentId, isPrivate, initiatingUser.Id);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "An error occurred while setting the attachment visibility.");
                response.AddInfo<Failure>($"An error occurred while setting the attachment visibility.");
            }

            return response;
        }

        /// <summary>
        /// Returns the preview bytes and a string produced by the shared interactor for one
        /// attachment, subject to the same visibility filtering as listing.
        /// </summary>
        public async Task<ServiceLayerResponse<(byte[], string)>> GetAttachmentPreview(
            int attachmentId, IUserIds initiatingUser)
        {
            // Ids of zero or below return a success with (null, null) at once, skipping the
            // feature and claim checks and the repository lookup.
            if (attachmentId <= 0)
            {
                return new ServiceLayerResponse<(byte[], string)>()
                    .SetData((null, null));
            }

            var response = new ServiceLayerResponse<(byte[], string)>();
            try
            {
                if (!await _claimsAuthorizer.AreFeaturesRequiredByClaimEnabled(
                        AuthorizationClaim.Quick_Issue_Attachment))
                {
                    return response.AddInfo<Conflict>($"Attachments are not enabled for this site.");
                }

                if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.Quick_Issue_Attachment, initiatingUser))
                {
                    return response.AddInfo<Unauthorized>($"User is not authorized to view attachments");
                }

                var attachmentFilter = new PrivateableAttachmentFilter()
                {
                    AttachmentId = new IntFilter
                    {
                        Type = IntMatchType.EqualTo,
                        Values = new List<int> { attachmentId },
                    }
                };

                if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.Save_Private_Attachment, initiatingUser))
                {
                    attachmentFilter.IsPrivate = new BooleanFilter { Type = BooleanMatchType.False };
                }

                // The lookup returns null when the attachment doesn't exist or is private and
                // hidden from this user. The null-conditional operators then pass null names to
                // the interactor.
                var attachment = await _quickPickAttachmentRepository.GetAttachment(attachmentFilter);

                var attachmentPreview = await _attachmentInteractor.GetAttachmentPreview(attachment?.FileName, attachment?.OrigFileName);
                response.SetData(attachmentPreview);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "An error occurred while retrieving the attachment preview.");
                response.AddInfo<Failure>($"An error occurred while retrieving the attachment preview.");
            }

            return response;
        }

        /// <summary>
        /// Gives the stored content and original name of one attachment, only if it belongs to the
        /// given parent entity.
        /// </summary>
        public async Task<ServiceLayerResponse<GetAttachmentStreamResponse>> GetAttachmentStream(int parentId, int attachmentId, IUserIds initiatingUser)
        {
            try
            {
                if (!await _claimsAuthorizer.AreFeaturesRequiredByClaimEnabled(
                        AuthorizationClaim.Quick_Issue_Attachment))
                {
                    return new ServiceLayerResponse<GetAttachmentStreamResponse>().AddInfo<Conflict>($"Attachments are not enabled for this site.");
                }

                if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.Quick_Issue_Attachment, initiatingUser))
                {
                    return new ServiceLayerResponse<GetAttachmentStreamResponse>().AddInfo<Unauthorized>($"User is not authorized to view attachments.");
                }

                var attachmentFilter = new PrivateableAttachmentFilter()
                {
                    AttachmentId = new IntFilter
                    {
                        Type = IntMatchType.EqualTo,
                        Values = new List<int> { attachmentId },
                    }
                };

                if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.Save_Private_Attachment, initiatingUser))
                {
                    attachmentFilter.IsPrivate = new BooleanFilter { Type = BooleanMatchType.False };
                }

                var attachment = await _quickPickAttachmentRepository.GetAttachment(attachmentFilter);

                // Also covers a missing or hidden attachment, since a null EntityId never equals
                // parentId. For example, an attachment on entity 7 requested with parentId 8
                // returns NotFound.
                if (attachment?.EntityId != parentId)
                {
                    return new ServiceLayerResponse<GetAttachmentStreamResponse>().AddInfo<NotFound>("");
                }

                // Content is read from storage by the stored FileName, while OrigFileName is what
                // the caller receives as the download name.
                return new ServiceLayerResponse<GetAttachmentStreamResponse>(new GetAttachmentStreamResponse()
                {
                    Content = _attachmentStorage.GetAttachment(attachment?.FileName),
                    FileName = attachment?.OrigFileName,
                });
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error getting attachment stream.");
                // Unlike the other operations, the failure message here is the exception's own
                // message.
                return new ServiceLayerResponse<GetAttachmentStreamResponse>().AddInfo<Failure>(ex.Message);
            }
        }

        /// <summary>
        /// Rewinds the stream and returns its SHA-256 digest as 64 uppercase hex characters. A
        /// stream that cannot seek throws here, which the per-file catch in UploadAttachments
        /// reports.
        /// </summary>
        private static string GetFileHash(Stream attachmentBytes)
        {
            attachmentBytes.Seek(0L, SeekOrigin.Begin);
            using (var sha = SHA256.Create())
            {
                // BitConverter.ToString writes bytes as dash-separated pairs such as "0A-1B", and
                // removing the dashes gives "0A1B".
                return BitConverter.ToString(sha.ComputeHash(attachmentBytes)).Replace("-", string.Empty);
            }
        }
    }
}
