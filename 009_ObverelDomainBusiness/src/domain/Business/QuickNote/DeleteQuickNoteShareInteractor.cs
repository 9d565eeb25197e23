/*
 * Deletes a quick note share, which may be a share with a user or with a group. Delete hands one
 * response to ValidateRequest, which checks the general QuickNotes claim and then an entity claim
 * on the share itself. On a failed check it writes Unauthorized or NotFound info into that
 * response. The share kind chosen by the caller decides which EntityType the entity check uses.
 * The same id and kind are then passed to the repository's DeleteByIidAndEntityType, so the check
 * and the delete use the same pair of values.
 */
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.QuickNote.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.QuickNote.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.QuickNote;
using Obverel.Domain.Models.Translation;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.QuickNote
{
    public class DeleteQuickNoteShareInteractor : IDeleteQuickNoteShareInteractor
    {
        private readonly IQuickNoteShareRepository _quickNoteShareRepository;
        private readonly IClaimsAuthorizer _claimsAuthorizer;
        private readonly IEntityClaimsAuthorizer _entityClaimsAuthorizer;
        private readonly ILogger<DeleteQuickNoteShareInteractor> _logger;

        public DeleteQuickNoteShareInteractor(
            ILogger<DeleteQuickNoteShareInteractor> logger,
            IQuickNoteShareRepository quickNoteShareRepository,
            IClaimsAuthorizer claimsAuthorizer,
            IEntityClaimsAuthorizer entityClaimsAuthorizer)
        {
            _logger = logger;
            _quickNoteShareRepository = quickNoteShareRepository;
            _claimsAuthorizer = claimsAuthorizer;
            _entityClaimsAuthorizer = entityClaimsAuthorizer;
        }

        /// <summary>
        /// Records the reason for the first failed check in the shared response and returns false.
        /// Delete skips the repository call when that happens.
        /// </summary>
        private async Task<bool> ValidateRequest(int quickNoteShareIdToDelete, QuickNoteShareEntityType entityType, IUserIds initiatingUser, ServiceLayerResponse response)
        {
            var claimsAuthorized = await _claimsAuthorizer.Authorize(AuthorizationClaim.QuickNotes, initiatingUser);
            if (!claimsAuthorized)
            {
                response.AddInfo<Unauthorized>("User is not authorized to delete Quick Note Shares");
                return false;
            }

            var routeEntityType = GetEntityTypeForQuickNoteShareEntityType(entityType);
            // The check is keyed by the share id as a string under the DeleteQuickNoteShare claim,
            // and the entity type comes from the mapping below.
            bool quickNoteShareAuthorized = await _entityClaimsAuthorizer.Authorize(routeEntityType, EntityClaim.DeleteQuickNoteShare, quickNoteShareIdToDelete.ToString(), initiatingUser);
            if (!quickNoteShareAuthorized)
            {
                response.AddInfo<NotFound>("Quick Note Share not found.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Maps each known share kind explicitly: User maps to QuickNoteUserShare, and Group maps
        /// to QuickNoteGroupShare. Any other value, such as an out-of-range integer cast to the
        /// enum, throws ArgumentException. That exception is raised inside Delete's try block, so
        /// the caller receives a logged Failure response rather than an exception.
        /// </summary>
        private EntityType GetEntityTypeForQuickNoteShareEntityType(QuickNoteShareEntityType quickNoteShareEntityType)
        {
            // We don't use a simple cast because we don't want to accidentally grant access to another entity type in the future.
            switch (quickNoteShareEntityType)
            {
                case QuickNoteShareEntityType.User: return EntityType.QuickNoteUserShare;
                case QuickNoteShareEntityType.Group: return EntityType.QuickNoteGroupShare;
                default: throw new ArgumentException("Unknown Quick Note share entity type");
            }
        }

        public async Task<ServiceLayerResponse> Delete(int id, QuickNoteShareEntityType entityType, IUserIds initiatingUser)
        {
            try
            {
                var response = new ServiceLayerResponse();

                if (await ValidateRequest(id, entityType, initiatingUser, response))
                {
                    // Runs only when both checks passed. The response gains no info on this path,
                    // which is how a successful delete is reported.
                    await _quickNoteShareRepository.DeleteByIidAndEntityType(id, entityType, initiatingUser.Id);
                }


                return response;
            }
            catch (Exception ex)
            {
                _logger.ErrorFormat("Error deleting Quick Note Share {id} for user {initiatingUserId}", ex, id, initiatingUser.Id);
                return new ServiceLayerResponse()
                    .AddInfo<Failure>($"Error deleting Quick Note Share {id} for user {initiatingUser.Id}");
            }
        }
    }
}
