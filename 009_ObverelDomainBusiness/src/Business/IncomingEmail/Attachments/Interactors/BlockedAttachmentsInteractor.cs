/*
 * Serves a paged, permission-checked search over blocked attachments. Search first asks the claims
 * authorizer whether the user holds the view claim. It then validates the filter with the injected
 * validator, and only after that queries the repository, attaching the found items and paging
 * details built from the repository's TotalItems and the filter. Each failing stage returns its
 * own response early. Any exception is logged and turned into a generic Error response instead of
 * being rethrown.
 */
using System;
using System.Threading.Tasks;
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.IncomingEmail.interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Attachments;
using Obverel.Domain.Models.Authorization;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.IncomingEmail
{
    public class BlockedAttachmentsInteractor : IBlockedAttachmentsInteractor
    {
        private readonly ILogger<BlockedAttachmentsInteractor> _logger;
        private readonly IClaimsAuthorizer _claimsAuthorizer;
        private readonly IBlockedAttachmentRepository _attachmentRepository;
        private readonly IValidator<BlockedAttachmentsFilter> _filterValidator;

        public BlockedAttachmentsInteractor(ILogger<BlockedAttachmentsInteractor> logger,
            IClaimsAuthorizer claimsAuthorizer, 
            IBlockedAttachmentRepository attachmentRepository,
            IValidator<BlockedAttachmentsFilter> filterValidator)
        {
            _logger = logger;
            _claimsAuthorizer = claimsAuthorizer;
            _attachmentRepository = attachmentRepository;
            _filterValidator = filterValidator;
        }

        public async Task<PagedServiceLayerResponse<BlockedAttachment>> Search(BlockedAttachmentsFilter filter, string userId)
        {
            try
            {
                if (!await _claimsAuthorizer.DoesUserHavePermissionsRequiredByClaim(AuthorizationClaim.ViewBlockedAttachments, userId))
                {
                    return new PagedServiceLayerResponse<BlockedAttachment>().AddInfo<Unauthorized>("User can not view blocked attachments");
                }

                // Validation runs only after the permission check, so an unauthorized caller gets
                // the Unauthorized response even when the filter is invalid. When validation
                // passes, this same response object goes on to receive the data and paging
                // information below.
                var result = await new PagedServiceLayerResponse<BlockedAttachment>().AddValidationAsync(_filterValidator, filter);
                if (result.IsSuccess == false)
                {
                    return result;
                }

                var searchResults = await _attachmentRepository.Search(filter);
                result.SetData(searchResults).AddPagingInformation(searchResults.TotalItems, filter);
                return result;
            }
            catch (Exception e)
            {
                _logger.Error(e);
                // The exception goes to the log first, and the caller sees only this fixed
                // message, with no exception details.
                return new PagedServiceLayerResponse<BlockedAttachment>().AddInfo<Error>("A problem occurred retrieving the list of blocked attachments");
            }
        }
    }
}
