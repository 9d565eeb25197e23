/*
 * Updates an existing quick note for a user and wraps every outcome in a ServiceLayerResponse
 * instead of throwing. Update checks the caller's general update claim, then validates the input,
 * then checks the caller's claim on that specific note, and only after all three pass does it hand
 * the update to the repository. The first failed step decides the result: Unauthorized, validation
 * messages, or NotFound. Any exception along the way is logged and turned into a Failure response.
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

namespace Obverel.Domain.Business.QuickNote;

public class UpdateQuickNoteInteractor : IUpdateQuickNoteInteractor
{
    private readonly IQuickNoteRepository _quickNoteRepository;
    private readonly IClaimsAuthorizer _claimsAuthorizer;
    private readonly IEntityClaimsAuthorizer _entityClaimsAuthorizer;
    private readonly ILogger<UpdateQuickNoteInteractor> _logger;
    private readonly IValidator<QuickNoteUpdate> _quickNoteUpdateValidator;

    public UpdateQuickNoteInteractor(
        ILogger<UpdateQuickNoteInteractor> logger,
        IQuickNoteRepository quickNoteRepository,
        IClaimsAuthorizer claimsAuthorizer,
        IEntityClaimsAuthorizer entityClaimsAuthorizer,
        IValidator<QuickNoteUpdate> quickNoteUpdateValidator)
    {
        _logger = logger;
        _quickNoteRepository = quickNoteRepository;
        _claimsAuthorizer = claimsAuthorizer;
        _entityClaimsAuthorizer = entityClaimsAuthorizer;
        _quickNoteUpdateValidator = quickNoteUpdateValidator;
    }

    public async Task<ServiceLayerResponse<QuickNoteExisting>> Update(QuickNoteUpdate quickNote, IUserIds initiatingUser)
    {
        try
        {
            // The general claim is checked first, so an unauthorized caller never reaches
            // validation or the per-note lookup.
            var canAuthorize = await _claimsAuthorizer.Authorize(AuthorizationClaim.UpdateQuickNote, initiatingUser);

            if (!canAuthorize)
            {
                return new ServiceLayerResponse<QuickNoteExisting>()
                    .AddInfo<Unauthorized>("User is not authorized to update Quick Notes");
            }

            // The validation failures are held in this response. If it fails, the method skips the
            // block below and returns the response as is, without the data set and without calling
            // the repository.
            var response = await new ServiceLayerResponse<QuickNoteExisting>().AddValidationAsync(_quickNoteUpdateValidator, quickNote);

            if (response.IsSuccess)
            {
                // The per-note check runs only on input that passed validation. The note's Id is
                // passed as a string entity key, with the initiating user.
                var entityCanAuthorize = await _entityClaimsAuthorizer.Authorize(
                                            EntityType.QuickNote,
                                             EntityClaim.EditQuickNoteProperties,
                                             quickNote.Id.ToString(),
                                             initiatingUser);

                if (!entityCanAuthorize)
                {
                    // A caller who lacks the edit claim on this note gets NotFound here, not
                    // Unauthorized.
                    return new ServiceLayerResponse<QuickNoteExisting>()
                        .AddInfo<NotFound>("Quick Note not found.");
                }

                // The repository's updated note becomes the response data. The initiating user's
                // Id is passed along with the update.
                response.SetData(await _quickNoteRepository.Update(quickNote, initiatingUser.Id));
            }

            return response;
        }
        catch (Exception e)
        {
            // This catch also covers exceptions thrown by the authorizers, the validator and the
            // repository.
            _logger.ErrorFormat(
                "Error updating Quick Note for user {initiatingUserId}",
                e,
                initiatingUser.Id);

            return new ServiceLayerResponse<QuickNoteExisting>()
                .AddInfo<Failure>("Error updating Quick Note for user " + initiatingUser.Id);
        }
    }
}
