/*
 * Deletes a quick note after confirming that the initiating user may do so. Delete creates one
 * response and passes it to ValidateRequest, which writes any Unauthorized or NotFound info into
 * that same response and returns false. The repository delete runs only when ValidateRequest
 * returns true. On success the response comes back with no info added, and any exception is logged
 * and converted into a Failure response.
 */
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.QuickNote.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.QuickNote.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Translation;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.QuickNote
{
    public class DeleteQuickNoteInteractor : IDeleteQuickNoteInteractor
    {
        private readonly IQuickNoteRepository _quickNoteRepository;
        private readonly IClaimsAuthorizer _claimsAuthorizer;
        private readonly IEntityClaimsAuthorizer _entityClaimsAuthorizer;
        private readonly ILogger<DeleteQuickNoteInteractor> _logger;

        public DeleteQuickNoteInteractor(
            ILogger<DeleteQuickNoteInteractor> logger,
            IQuickNoteRepository quickNoteRepository,
            IClaimsAuthorizer claimsAuthorizer,
            IEntityClaimsAuthorizer entityClaimsAuthorizer)
        {
            _logger = logger;
            _quickNoteRepository = quickNoteRepository;
            _claimsAuthorizer = claimsAuthorizer;
            _entityClaimsAuthorizer = entityClaimsAuthorizer;
        }

        /// <summary>
        /// Runs the two checks in order and stops at the first failure, so at most one info entry
        /// is added to the caller's response. The response is changed in place, which is why Delete
        /// returns the same instance whether or not the checks passed.
        /// </summary>
        private async Task<bool> ValidateRequest(int quickNoteIdToDelete, IUserIds initiatingUser, ServiceLayerResponse response)
        {
            var claimsAuthorized = await _claimsAuthorizer.Authorize(AuthorizationClaim.QuickNotes, initiatingUser);
            if (!claimsAuthorized)
            {
                response.AddInfo<Unauthorized>("User is not authorized to delete Quick Notes");
                return false;
            }

            // This entity-level check targets the specific note id with the DeleteQuickNote claim,
            // and a denial is reported as NotFound rather than Unauthorized.
            bool quickNoteAuthorized = await _entityClaimsAuthorizer.Authorize(EntityType.QuickNote, EntityClaim.DeleteQuickNote, quickNoteIdToDelete.ToString(), initiatingUser);
            if (!quickNoteAuthorized)
            {
                response.AddInfo<NotFound>("Quick Note not found.");
                return false;
            }

            return true;
        }

        public async Task<ServiceLayerResponse> Delete(int id, IUserIds initiatingUser)
        {
            try
            {
                var response = new ServiceLayerResponse();

                if (await ValidateRequest(id, initiatingUser, response))
                {
                    // The repository also receives the initiating user's id. Its result is not
                    // inspected, so an uneventful delete leaves the response unchanged.
                    await _quickNoteRepository.Delete(id, initiatingUser.Id);
                }

                return response;
            }
            catch (Exception ex)
            {
                _logger.ErrorFormat("Error deleting Quick Note {id} for user {initiatingUserId}", ex, id, initiatingUser.Id);
                return new ServiceLayerResponse()
                    .AddInfo<Failure>($"Error deleting Quick Note {id} for user {initiatingUser.Id}");
            }
        }
    }
}
