/*
 * Switches an email token's active flag on or off for a user who holds the
 * IEM_PLATFORM_EMAIL_TOKENS_AUTHOR claim. The repository's bool result becomes the response data
 * with a Success entry, and any exception is logged and reported as an Error entry. Every branch
 * except the unauthorized one falls through to the single return at the end.
 */
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Common.Interfaces;
using Obverel.Domain.Business.EmailTokens.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.SecureStorage.Interfaces;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.EmailTokens
{
    public class EmailTokensInteractor : IEmailTokensInteractor, IActiveToggle
    {
        private readonly ILogger<EmailTokensInteractor> _logger;
        private readonly IIemEmailTokenRepository _emailTokenRepository;
        private readonly IApplicationParameterInteractor _parameterInteractor;
        private readonly IClaimsAuthorizer _claimsAuthorizer;
        private readonly ICachedParametersRepository _cachedParametersRepository;

        public EmailTokensInteractor(
            ILogger<EmailTokensInteractor> logger,
            IIemEmailTokenRepository emailTokenRepository,
            IApplicationParameterInteractor parameterInteractor,
            IClaimsAuthorizer claimsAuthorizer,
            ICachedParametersRepository cachedParametersRepository)
        {
            _logger = logger;
            _emailTokenRepository = emailTokenRepository;
            _parameterInteractor = parameterInteractor;
            _claimsAuthorizer = claimsAuthorizer;
            _cachedParametersRepository = cachedParametersRepository;
        }

        public async Task<ServiceLayerResponse<bool>> SetActiveStatus(int id, bool isActive, IUserIds initiatingUser)
        {
            var response = new ServiceLayerResponse<bool>();

            try
            {
                // The claim check runs first, so an unauthorized caller never reaches the
                // repository.
                if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.IEM_PLATFORM_EMAIL_TOKENS_AUTHOR, initiatingUser))
                {
                    return response.AddInfo<Unauthorized>("User is not authorized to edit Email Tokens");
                }

                // The bool from the repository becomes Data, and Success is added whether it is
                // true or false.
                var wasUpdated = await _emailTokenRepository.SetActiveStatus(id, isActive, initiatingUser.Id);

                // This is not returned here: the response is changed in place and returned after
                // the try block.
                response.AddInfo<Success>("Email Tokens status updated")
                        .SetData(wasUpdated);
            }
            catch (Exception ex)
            {
                // On failure Data stays unset, leaving only the Error entry.
                LogAdapter.Error(_logger, "A problem occurred while updating the Email Tokens status", ex);
                response.AddInfo<Error>("A problem occurred while updating the Email Tokens status");
            }

            return response;
        }
    }
}
