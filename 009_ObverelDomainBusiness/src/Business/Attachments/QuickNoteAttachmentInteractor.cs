/*
 * Manages files attached to quick notes: it uploads them, lists and fetches them, returns previews
 * and streams, changes their privacy and deletes them. Each public method checks the caller
 * against a claim, except a preview request with a non-positive id, which returns at once. Read
 * paths also add an "is not private" filter unless the caller holds the claim to see all private
 * task attachments. Upload gives each file its own transaction and goes through the shared
 * attachment interactor, whose callback stores the content and creates the row. Most failures are
 * logged and returned as response info rather than thrown.
 */
using AutoMapper;
using Obverel.Domain.Business.Attachments.Interfaces;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Models.Attachments;
using Obverel.Domain.DataAccess.Repository.Attachments.Interfaces;
using Obverel.Domain.DataAccess.Repository.QuickNote.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Attachments;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.QuickNote;
using Obverel.Domain.Transactions;
using Microsoft.Extensions.Logging;
using System.Security.Cryptography;

namespace Obverel.Domain.Business.Attachments
{
    /// <summary>
    /// Builds its answers as ServiceLayerResponse objects. Denials, missing rows and failures are
    /// added as typed info entries (Unauthorized, NotFound, Error, Failure), so callers must
    /// inspect the info as well as the data.
    /// </summary>
    public class QuickNoteAttachmentInteractor : IQuickNoteAttachmentInteractor
    {
        private readonly IAttachmentStorage _attachmentStorage;
        private readonly IQuickNoteAttachmentRepository _quickNoteAttachmentRepository;
        /// <summary>
        /// The issue, quick pick and recurring issue repositories are used only by
        /// FileReferencedByCopiedAttachment. They decide whether a stored file may be removed from
        /// storage.
        /// </summary>
        private readonly IIssueAttachmentRepository _issueAttachmentRepository;
        private readonly IQuickPickAttachmentRepository _quickPickAttachmentRepository;
        private readonly IRecurringIssueAttachmentRepository _recurringAttachmentRepository;
        private readonly ILogger<QuickNoteAttachmentInteractor> _logger;
        private readonly ITransactionManager _transactionManager;
        private readonly IAttachmentInteractor _attachmentInteractor;
        private readonly IMapper _mapper;
        private readonly IClaimsAuthorizer _claimsAuthorizer;
        /// <summary>
        /// The quick note authorizer is checked against a quick note id. The attachment authorizer
        /// below is checked against an attachment id, so pass the matching id when adding calls.
        /// </summary>
        private readonly IQuickNoteEntitySpecificClaimsAuthorizer _quickNoteClaimsAuthorizer;
        private readonly IQuickNoteAttachmentEntitySpecificClaimsAuthorizer _quickNoteAttachmentClaimsAuthorizer;

        public QuickNoteAttachmentInteractor(
            ILogger<QuickNoteAttachmentInteractor> logger,
            IAttachmentStorage attachmentStorage,
            IQuickNoteAttachmentRepository quickNoteAttachmentRepository,
            IClaimsAuthorizer claimsAuthorizer,
            IIssueAttachmentRepository issueAttachmentRepository,
            IQuickPickAttachmentRepository quickPickAttachmentRepository,
            IRecurringIssueAttachmentRepository recurringAttachmentRepository,
            ITransactionManager transactionManager,
            IQuickNoteEntitySpecificClaimsAuthorizer quickNoteClaimsAuthorizer,
            IQuickNoteAttachmentEntitySpecificClaimsAuthorizer quickNoteAttachmentClaimsAuthorizer,
            IAttachmentInteractor attachmentInteractor,
            IMapper mapper
            )
        {
            _quickNoteAttachmentRepository = quickNoteAttachmentRepository;
            _claimsAuthorizer = claimsAuthorizer;
            _issueAttachmentRepository = issueAttachmentRepository;
            _quickPickAttachmentRepository = quickPickAttachmentRepository;
            _recurringAttachmentRepository = recurringAttachmentRepository;
            _attachmentStorage = attachmentStorage;
            _logger = logger;
            _attachmentInteractor = attachmentInteractor;
            _transactionManager = transactionManager;
            _quickNoteClaimsAuthorizer = quickNoteClaimsAuthorizer;
            _quickNoteAttachmentClaimsAuthorizer = quickNoteAttachmentClaimsAuthorizer;
            _mapper = mapper;
        }

        /// <summary>
        /// Looks up one attachment through the search API, using an IncludedIn filter with a single
        /// id, and returns null when no row matches. No privacy filter is set, so a private row is
        /// still found; callers use this as an existence check before authorizing.
        /// </summary>
        private async Task<PrivateableQueriedAttachment?> GetAttachmentById(int attachmentId)
        {
            return (await _quickNoteAttachmentRepository.Search(new QuickNoteAttachmentFilter()
            {
                Id = new IntFilter()
                {
                    Type = IntMatchType.IncludedIn,
                    Values = new List<int>() { attachmentId }
                }
            })).FirstOrDefault();
        }

        /// <summary>
        /// Authorization is checked once, against the quick note id in attachmentInput.EntityId,
        /// before any file is touched. One file failing does not stop the others. For three files
        /// where the second fails, the first and third are saved and the response carries one Error
        /// naming the second.
        /// </summary>
        public async Task<ServiceLayerResponse> UploadAttachments(IEnumerable<FileAttachment> files, PrivateableAttachmentInput attachmentInput, IUserIds initiatingUser)
        {
            var response = new ServiceLayerResponse();
            try
            {
                if (!await _quickNoteClaimsAuthorizer.Authorize(EntityClaim.ModifyQuickNote, attachmentInput.EntityId.ToString(), initiatingUser))
                {
                    return response.AddInfo<Unauthorized>("User is not authorized to add attachments to this Quick Note.");
                }

                // Null entries in the sequence are skipped without adding any info.
                foreach (var file in files.Where(f => f is not null))
                {
                    try
                    {
                        await _transactionManager.PerformActionInTransactionAsync(async () =>
                        {
                            // The interactor hands the callback an attachment name. That name is
                            // stored as OrigFileName, while the name returned by storage becomes
                            // FileName, which is the key later used to read, preview or delete the
                            // stored content.
                            await _attachmentInteractor.ValidateAndSaveAttachment(file, async attachmentName =>
                            {
                                var fileName = await _attachmentStorage.SaveAttachment(file.Content, attachmentName);
                                // GetFileHash runs after SaveAttachment has read file.Content and
                                // seeks the stream back to its start. The content stream must
                                // therefore be seekable, or hashing throws and the file's
                                // transaction fails.
                                await _quickNoteAttachmentRepository.Create(new()
                                {
                                    EntityId = attachmentInput.EntityId,
                                    FileName = fileName,
                                    OrigFileName = attachmentName,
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
                        // The user-facing message uses the uploaded file's own FileName, while the
                        // full exception goes only to the log. The loop then carries on with the
                        // next file.
                        _logger.LogError(ex, "An error occurred while saving the attachment.");
                        response.AddInfo<Error>($"An error occurred while saving the `{file.FileName}` attachment.");
                        continue;
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached when the authorizer or the file enumeration throws, outside the per-file
                // handling. It is reported as Failure, unlike the per-file Error entries.
                _logger.LogError(ex, "An error occurred while uploading attachments.");
                response.AddInfo<Failure>("An error occurred while uploading attachments.");
            }

            return response;
        }

        /// <summary>
        /// Returns a (bytes, name) tuple produced by the attachment interactor. A non-positive id
        /// yields (null, null) with no info and no authorization call.
        /// </summary>
        public async Task<ServiceLayerResponse<(byte[]?, string?)>> GetAttachmentPreview(int attachmentId, IUserIds initiatingUser)
        {
            if (attachmentId <= 0)
            {
                return new ServiceLayerResponse<(byte[]?, string?)>().SetData((null, null));
            }

            var response = new ServiceLayerResponse<(byte[]?, string?)>();
            try
            {
                if (!await _quickNoteAttachmentClaimsAuthorizer.Authorize(EntityClaim.ViewQuickNoteAttachment, attachmentId.ToString(), initiatingUser))
                {
                    return response.AddInfo<Unauthorized>("User is not authorized to view attachments for this Quick Pick");
                }
                var attachmentFilter = new QuickNoteAttachmentFilter()
                {
                    Id = new IntFilter()
                    {
                        Type = IntMatchType.IncludedIn,
                        Values = new List<int>() { attachmentId }
                    }
                };
                // Callers without the SeeAllTaskPrivateAttachments claim only match rows whose
                // IsPrivate is not true. A private attachment then behaves as if it did not exist.
                if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.SeeAllTaskPrivateAttachments, initiatingUser))
                {
                    attachmentFilter.IsPrivate = new BooleanFilter()
                    {
                        Type = BooleanMatchType.IsNotTrue
                    };
                }

                var attachment = (await _quickNoteAttachmentRepository.Search(attachmentFilter)).FirstOrDefault();
                // When no row matched, or privacy filtering hid it, attachment is null. Both
                // arguments are then null, and the result is whatever the attachment interactor
                // returns for that case.
                var attacmentPreviewBytes = await _attachmentInteractor.GetAttachmentPreview(attachment?.FileName, attachment?.OrigFileName);
                return response.SetData(attacmentPreviewBytes);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "An error occurred while retrieving the attachment preview.");
                response.AddInfo<Failure>("An error occurred while retrieving the attachment preview.");
            }
            return response;
        }
        /// <summary>
        /// Lists attachments for several quick notes. A null id list is treated as empty. Each id
        /// is authorized on its own, and ids the caller may not see are dropped silently. This loop
        /// runs before the try block, so an exception from the authorizer reaches the caller.
        /// </summary>
        public async Task<ServiceLayerResponse<IEnumerable<PrivateableViewAttachment>>> GetAttachments(IEnumerable<int> quickNoteIds, IUserIds initiatingUser)
        {
            var response = new ServiceLayerResponse<IEnumerable<PrivateableViewAttachment>>();
            var allowableIds = new List<int>();
            foreach (var id in quickNoteIds ?? [])
            {
                if (await _quickNoteClaimsAuthorizer.Authorize(EntityClaim.SeeQuickNoteAttachments, id.ToString(), initiatingUser))
                {
                    allowableIds.Add(id);
                }
            }
            // Reached when the list was empty or every id was denied. Both cases return NotFound
            // with an empty message and no data.
            if (allowableIds.Count == 0)
            {
                return response.AddInfo<NotFound>("");
            }
            try
            {
                // Matches on QuickNoteId, not on the attachment's own Id, and orders the results
                // by creation date.
                var filter = new QuickNoteAttachmentFilter()
                {
                    QuickNoteId = new IntFilter()
                    {
                        Type = IntMatchType.IncludedIn,
                        Values = allowableIds
                    },
                    Sort = new(QuickNoteAttachmentSortOptions.CreatedDate)
                };
                if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.SeeAllTaskPrivateAttachments, initiatingUser))
                {
                    filter.IsPrivate = new BooleanFilter()
                    {
                        Type = BooleanMatchType.IsNotTrue
                    };
                }
                var attachemnts = await _quickNoteAttachmentRepository.Search(filter);
                // Converts the repository rows into view models through the configured AutoMapper
                // profile.
                var mappedAttachments = _mapper.Map<IEnumerable<PrivateableQueriedAttachment>, IEnumerable<PrivateableViewAttachment>>(attachemnts);
                return response.SetData(mappedAttachments);

            }
            catch (Exception ex)
            {
                LogAdapter.Error(_logger, ex);
                return response.AddInfo<Error>("Something went wrong trying to retrieve Quick Note Attachments.");
            }
        }
        /// <summary>
        /// Works like GetAttachments but takes attachment ids and uses the attachment-level claim.
        /// For ids [3, 7, 9] where only 3 and 9 pass, the query asks for 3 and 9. If 9 is private
        /// and the caller lacks the private claim, only 3 is returned.
        /// </summary>
        public async Task<ServiceLayerResponse<IEnumerable<PrivateableViewAttachment>>> GetAttachmentsByIds(IEnumerable<int> quickNoteAttachmentIds, IUserIds initiatingUser)
        {
            var response = new ServiceLayerResponse<IEnumerable<PrivateableViewAttachment>>();
            var allowableIds = new List<int>();
            foreach (var id in quickNoteAttachmentIds)
            {
                if (await _quickNoteAttachmentClaimsAuthorizer.Authorize(EntityClaim.ViewQuickNoteAttachment, id.ToString(), initiatingUser))
                {
                    allowableIds.Add(id);
                }
            }
            if (allowableIds.Count == 0)
            {
                return response.AddInfo<NotFound>("No Attachments Found");
            }
            try
            {
                var filter = new QuickNoteAttachmentFilter()
                {
                    Id = new IntFilter()
                    {
                        Type = IntMatchType.IncludedIn,
                        Values = allowableIds
                    },
                    Sort = new(QuickNoteAttachmentSortOptions.CreatedDate)
                };
                if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.SeeAllTaskPrivateAttachments, initiatingUser))
                {
                    filter.IsPrivate = new BooleanFilter()
                    {
                        Type = BooleanMatchType.IsNotTrue
                    };
                }
                var attachemnts = await _quickNoteAttachmentRepository.Search(filter);
                var mappedAttachments = _mapper.Map<IEnumerable<PrivateableQueriedAttachment>, IEnumerable<PrivateableViewAttachment>>(attachemnts);
                return response.SetData(mappedAttachments);
            }
            catch (Exception ex)
            {
                LogAdapter.Error(_logger, ex);
                return response.AddInfo<Error>("Something went wrong trying to retrieve Quick Note Attachments.");
            }
        }
        /// <summary>
        /// A stored file name can be shared with copied issue, quick pick or recurring issue
        /// attachments. The three repositories are asked in that order, and the checks stop at the
        /// first one that reports a reference.
        /// </summary>
        private async Task<bool> FileReferencedByCopiedAttachment(string fileName)
        {
            bool referenceExists = await _issueAttachmentRepository.IsSharedAttachmentFileReferenced(fileName);

            if (!referenceExists)
            {
                referenceExists = await _quickPickAttachmentRepository.IsSharedAttachmentFileReferenced(fileName);
            }

            if (!referenceExists)
            {
                referenceExists = await _recurringAttachmentRepository.IsSharedAttachmentFileReferenced(fileName);
            }

            return referenceExists;
        }

        /// <summary>
        /// The existence check runs before authorization, so an unknown id yields NotFound rather
        /// than Unauthorized. Because GetAttachmentById ignores privacy, private attachments can be
        /// found here.
        /// </summary>
        public async Task<ServiceLayerResponse> SetAttachmentVisibility(int attachmentId, bool isPrivate, IUserIds initiatingUser)
        {
            var response = new ServiceLayerResponse();

            try
            {
                if (await GetAttachmentById(attachmentId) is null)
                {
                    return response.AddInfo<NotFound>("");
                }

                if (!await _quickNoteAttachmentClaimsAuthorizer.Authorize(EntityClaim.ModifyQuickNoteAttachments, attachmentId.ToString(), initiatingUser))
                {
                    return response.AddInfo<Unauthorized>("User is not authorized to edit the Quick Note Attachment");
                }

                await _quickNoteAttachmentRepository.SetAttachmentVisibility(attachmentId, isPrivate, initiatingUser.Id);
            }
            catch (Exception ex)
            {
                LogAdapter.Error(_logger, ex);
                response.AddInfo<Error>("Something went wrong trying to set the visibility of the Quick Note Attachment.");
            }

            return response;
        }
        /// <summary>
        /// The row is fetched first so its FileName is still known after the row is deleted. The
        /// stored file is removed only when no copied attachment elsewhere still points to it. If
        /// an issue attachment shares the file, only the quick note row is removed.
        /// </summary>
        public async Task<ServiceLayerResponse> DeleteAttachment(int attachmentId, IUserIds initiatingUser)
        {
            var response = new ServiceLayerResponse();

            try
            {
                PrivateableQueriedAttachment? attachment = await GetAttachmentById(attachmentId);

                if (attachment is null)
                {
                    return response.AddInfo<NotFound>("");
                }

                if (!await _quickNoteAttachmentClaimsAuthorizer.Authorize(EntityClaim.DeleteQuickNoteAttachments, attachmentId.ToString(), initiatingUser))
                {
                    return response.AddInfo<Unauthorized>("User is not authorized to delete the Quick Note Attachment");
                }

                // Deleting the row comes before the reference check. Any exception in either step
                // is caught below and reported as Error.
                await _quickNoteAttachmentRepository.Delete(attachmentId, initiatingUser.Id);

                if (!await FileReferencedByCopiedAttachment(attachment.FileName))
                {
                    // This storage call is synchronous and its result is not checked. The method's
                    // response is not affected unless it throws.
                    _attachmentStorage.DeleteAttachment(attachment.FileName);
                }
            }
            catch (Exception ex)
            {
                LogAdapter.Error(_logger, ex);
                response.AddInfo<Error>("Something went wrong trying to delete the Quick Note Attachment.");
            }

            return response;
        }

        /// <summary>
        /// Unlike the other read methods, there is no existence check before authorization.
        /// </summary>
        public async Task<ServiceLayerResponse<GetAttachmentStreamResponse?>> GetAttachmentStream(int attachmentId, IUserIds initiatingUser)
        {
            var response = new ServiceLayerResponse<GetAttachmentStreamResponse?>();

            try
            {
                if (!await _quickNoteAttachmentClaimsAuthorizer.Authorize(EntityClaim.ViewQuickNoteAttachment, attachmentId.ToString(), initiatingUser))
                {
                    return response.AddInfo<Unauthorized>("User is not authorized to access this Quick Note Attachment");
                }

                var attachmentFilter = new QuickNoteAttachmentFilter()
                {
                    Id = new IntFilter()
                    {
                        Type = IntMatchType.IncludedIn,
                        Values = [attachmentId]
                    }
                };
                if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.SeeAllTaskPrivateAttachments, initiatingUser))
                {
                    attachmentFilter.IsPrivate = new BooleanFilter()
                    {
                        Type = BooleanMatchType.IsNotTrue
                    };
                }

                // If the row is missing or hidden by the privacy filter, null is passed to
                // GetAttachment and the non-null assertion lets a null OrigFileName through. The
                // returned content and name then depend on how storage handles a null file name.
                var attachment = (await _quickNoteAttachmentRepository.Search(attachmentFilter)).FirstOrDefault();

                return response.SetData(new GetAttachmentStreamResponse
                {
                    Content = _attachmentStorage.GetAttachment(attachment?.FileName),
                    FileName = attachment?.OrigFileName!
                });

            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error getting attachment stream.");
                // The catch returns a fresh response rather than the one built above, and it
                // exposes the exception's message as the Failure text.
                return new ServiceLayerResponse<GetAttachmentStreamResponse?>().AddInfo<Failure>(ex.Message);
            }
        }

        /// <summary>
        /// Computes a SHA-256 hash over the whole stream, starting from the beginning whatever the
        /// current position. The 32 hash bytes become 64 uppercase hex characters: BitConverter
        /// gives "A1-B2-..." and removing the dashes gives "A1B2...". The stream is left at its end
        /// afterwards.
        /// </summary>
        private static string GetFileHash(Stream attachmentBytes)
        {
            attachmentBytes.Seek(0, SeekOrigin.Begin);
            using var fileShaStream = SHA256.Create();
            var hashValue = fileShaStream.ComputeHash(attachmentBytes);
            return BitConverter.ToString(hashValue).Replace("-", string.Empty);
        }
    }
}
