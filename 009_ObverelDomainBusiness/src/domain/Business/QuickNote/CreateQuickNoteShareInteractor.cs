/*
 * Creates a share of an existing quick note, passing two authorization gates before validation and
 * storage. The user first needs the general QuickNotes claim, then an entity-level claim on the
 * quick note named by QuickNoteId. Only after both pass is the QuickNoteShareCreate input
 * validated and, if valid, handed to the share repository with the initiating user's id. Each
 * stage reports failure through a ServiceLayerResponse with its own info type (Unauthorized,
 * NotFound, validation messages or Failure) instead of throwing.
 */
using FluentValidation;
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
    public class CreateQuickNoteShareInteractor : ICreateQuickNoteShareInteractor
    {
        private readonly IQuickNoteShareRepository _quickNoteShareRepository;
        private readonly IClaimsAuthorizer _claimsAuthorizer;
        private readonly IEntityClaimsAuthorizer _entityClaimsAuthorizer;
        private readonly ILogger<CreateQuickNoteShareInteractor> _logger;
        private readonly IValidator<QuickNoteShareCreate> _quickNoteShareCreateValidator;

        public CreateQuickNoteShareInteractor(
            ILogger<CreateQuickNoteShareInteractor> logger,
            IQuickNoteShareRepository quickNoteShareRepository,
            IClaimsAuthorizer claimsAuthorizer,
            IEntityClaimsAuthorizer entityClaimsAuthorizer,
            IValidator<QuickNoteShareCreate> quickNoteShareFilterValidator)
        {
            _logger = logger;
            _quickNoteShareRepository = quickNoteShareRepository;
            _claimsAuthorizer = claimsAuthorizer;
            _quickNoteShareCreateValidator = quickNoteShareFilterValidator;
            _entityClaimsAuthorizer = entityClaimsAuthorizer;
        }

        public async Task<ServiceLayerResponse<QuickNoteShareExisting>> Create(QuickNoteShareCreate quickNoteShare, IUserIds initiatingUser)
        {
            try
            {
                // This is the general claim check, and failing it stops the method before any
                // entity-level lookup.
                var claimsAuthorized = await _claimsAuthorizer.Authorize(AuthorizationClaim.QuickNotes, initiatingUser);
                if (!claimsAuthorized)
                {
                    return new ServiceLayerResponse<QuickNoteShareExisting>()
                        .AddInfo<Unauthorized>("User is not authorized to create Quick Note Shares");
                }

                // The entity check is made against the parent note (EntityType.QuickNote with the
                // ListQuickNoteShare claim), keyed by the note id as a string, and not against the
                // share being created. A failed check is reported as NotFound rather than
                // Unauthorized.
                bool quickNoteAuthorized = await _entityClaimsAuthorizer.Authorize(EntityType.QuickNote, EntityClaim.ListQuickNoteShare, quickNoteShare.QuickNoteId.ToString(), initiatingUser);
                if (!quickNoteAuthorized)
                {
                    return new ServiceLayerResponse<QuickNoteShareExisting>().AddInfo<NotFound>("Quick Note not found.");
                }

                // Validation runs only after both authorization checks pass, and the repository
                // call is skipped when validation reports failure.
                var response = await new ServiceLayerResponse<QuickNoteShareExisting>()
                    .AddValidationAsync(_quickNoteShareCreateValidator, quickNoteShare);
                if (response.IsSuccess)
                {
                    response.SetData(await _quickNoteShareRepository.Create(quickNoteShare, initiatingUser.Id));
                }

                return response;
            }
            catch (Exception ex)
            {
                // The log entry and the Failure message carry the note id, the ShareWithIid target
                // and the initiating user, so the failing share can be identified.
                _logger.ErrorFormat("Error creating Share for Quick Note ID {quickNoteId} shared with user {sharedUserId} by user {initiatingUserId}", ex, quickNoteShare.QuickNoteId, quickNoteShare.ShareWithIid, initiatingUser.Id);
                return new ServiceLayerResponse<QuickNoteShareExisting>()
                    .AddInfo<Failure>($"Error creating Share for Quick Note ID {quickNoteShare.QuickNoteId} shared with user {quickNoteShare.ShareWithIid} by user {initiatingUser.Id}");
            }
        }
    }
}
