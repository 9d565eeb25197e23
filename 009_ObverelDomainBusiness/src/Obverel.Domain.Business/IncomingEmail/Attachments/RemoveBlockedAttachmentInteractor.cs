/*
 * Deletes blocked attachments by id for a user who holds the manage claim. Remove checks that
 * permission first. It then builds an id filter from the given ids and hands it, together with the
 * user id, to the repository's Delete. Success is signalled by a response with no info added, and
 * failures are logged and returned as an Error response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Attachments;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Filters.FieldFilters;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.IncomingEmail
{
    public class RemoveBlockedAttachmentInteractor : interfaces.IRemoveBlockedAttachmentInteractor
    {
        private readonly ILogger<RemoveBlockedAttachmentInteractor> _logger;
        private readonly IClaimsAuthorizer _claimsAuthorizer;
        private readonly IBlockedAttachmentRepository _attachmentRepository;

        public RemoveBlockedAttachmentInteractor(ILogger<RemoveBlockedAttachmentInteractor> logger, IClaimsAuthorizer claimsAuthorizer, IBlockedAttachmentRepository attachmentRepository)
        {
            _logger = logger;
            _claimsAuthorizer = claimsAuthorizer;
            _attachmentRepository = attachmentRepository;
        }
        public async Task<ServiceLayerResponse> Remove(IEnumerable<int> ids, string userId)
        {
            try
            {
                if(!await _claimsAuthorizer.DoesUserHavePermissionsRequiredByClaim(AuthorizationClaim.ManageBlockedAttachments, userId))
                {
                    return new ServiceLayerResponse().AddInfo<Unauthorized>("User is not allowed to manage blocked attachments");
                }

                // ids is materialized with ToList here, so a null ids throws ArgumentNullException
                // inside the try and ends as the Error response.
                await _attachmentRepository.Delete(new BlockedAttachmentsFilter()
                {
                    Id = new IntFilter()
                    {
                        Type = IntMatchType.Any,
                        Values = ids.ToList()
                    }
                }, userId);
                // The returned response carries no info, unlike the Unauthorized and Error paths.
                return new ServiceLayerResponse();
            }
            catch(Exception e)
            {
                _logger.Error(e);
                return new ServiceLayerResponse().AddInfo<Error>("A problem occurred while trying to delete blocked attachments");
            }
        }
    }
}
