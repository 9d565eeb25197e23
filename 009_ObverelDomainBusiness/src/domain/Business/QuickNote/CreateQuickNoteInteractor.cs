/*
 * Creates a quick note for a user in three ordered steps. The user must hold the QuickNotes claim,
 * the QuickNoteCreate input must then pass its injected FluentValidation validator, and only after
 * that is the repository asked to store it. Every outcome, including unexpected exceptions, comes
 * back as a ServiceLayerResponse rather than a thrown exception, so callers inspect the response
 * instead of catching.
 */
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.QuickNote.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.QuickNote.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.QuickNote;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.QuickNote
{
    public class CreateQuickNoteInteractor : ICreateQuickNoteInteractor
    {
        private readonly IQuickNoteRepository _quickNoteRepository;
        private readonly IClaimsAuthorizer _claimsAuthorizer;
        private readonly ILogger<CreateQuickNoteInteractor> _logger;
        private readonly IValidator<QuickNoteCreate> _quickNoteCreateValidator;

        public CreateQuickNoteInteractor(
            ILogger<CreateQuickNoteInteractor> logger,
            IQuickNoteRepository quickNoteRepository,
            IClaimsAuthorizer claimsAuthorizer,
            IValidator<QuickNoteCreate> quickNoteFilterValidator)
        {
            _logger = logger;
            _quickNoteRepository = quickNoteRepository;
            _claimsAuthorizer = claimsAuthorizer;
            _quickNoteCreateValidator = quickNoteFilterValidator;
        }

        public async Task<ServiceLayerResponse<QuickNoteExisting>> Create(QuickNoteCreate quickNote, IUserIds initiatingUser)
        {
            try
            {
                // The claim check comes first, so an unauthorized user gets an Unauthorized
                // response without the input being validated or the repository being touched.
                var claimsAuthorized = await _claimsAuthorizer.Authorize(AuthorizationClaim.QuickNotes, initiatingUser);
                if (!claimsAuthorized)
                {
                    return new ServiceLayerResponse<QuickNoteExisting>()
                        .AddInfo<Unauthorized>("User is not authorized to create Quick Notes");
                }

                // Validation results are recorded on a fresh response. The repository write below
                // runs only when that response reports success, so invalid input comes back with
                // its validation messages and no data set.
                var response = await new ServiceLayerResponse<QuickNoteExisting>()
                    .AddValidationAsync(_quickNoteCreateValidator, quickNote);

                if (response.IsSuccess)
                {
                    response.SetData(await _quickNoteRepository.Create(quickNote, initiatingUser.Id));
                }

                return response;
            }
            catch (Exception ex)
            {
                // An exception from the authorizer, validator or repository lands here. It is
                // logged with the user id and turned into a Failure response, so this method does
                // not rethrow.
                _logger.ErrorFormat("Error creating Quick Note for user {initiatingUserId}", ex, initiatingUser.Id);
                return new ServiceLayerResponse<QuickNoteExisting>()
                    .AddInfo<Failure>($"Error creating Quick Note for user {initiatingUser.Id}");
            }
        }
    }
}
