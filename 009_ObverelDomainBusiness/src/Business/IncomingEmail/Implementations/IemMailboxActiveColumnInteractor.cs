/*
 * Lets an authorized user switch an incoming-email mailbox on or off. SetIemMailboxActiveStatus
 * checks the mailbox-settings edit claim against the full IUserIds of the initiating user. It then
 * passes the mailbox id, the new flag and the user's Id to the repository, and wraps the
 * repository's boolean result in a Success response. Unauthorized users get an early response with
 * no data. Any exception is logged and reported as an Error on the same response object, which is
 * returned from the single exit at the end.
 */
using System;
using System.Threading.Tasks;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Common.Interfaces;
using Obverel.Domain.Business.IncomingEmail.interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.IncomingEmail.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Licensing;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.IncomingEmail
{
    public class IemMailboxActiveColumnInteractor : IIemMailboxActiveColumnInteractor
    {
        private readonly ILogger<IemMailboxActiveColumnInteractor> _logger;
        private readonly IIncomingEmailRepository _incomingEmailRepository;
        private readonly IApplicationParameterInteractor _parameterInteractor;
        private readonly IClaimsAuthorizer _claimsAuthorizer;
        private readonly ICachedParametersRepository _cachedParametersRepository;

        public IemMailboxActiveColumnInteractor(ILogger<IemMailboxActiveColumnInteractor> logger, 
            IIncomingEmailRepository incomingEmailRepository, 
            IApplicationParameterInteractor parameterInteractor, 
            IClaimsAuthorizer claimsAuthorizer,
            ICachedParametersRepository cachedParametersRepository)
        {
            _logger = logger;
            _incomingEmailRepository = incomingEmailRepository;
            _parameterInteractor = parameterInteractor;
            _claimsAuthorizer = claimsAuthorizer;
            _cachedParametersRepository = cachedParametersRepository;
        }        
        public async Task<ServiceLayerResponse<bool>> SetIemMailboxActiveStatus(int id, bool isActive, IUserIds initiatingUser)
        {
            var response = new ServiceLayerResponse<bool>();
            try
            {
                if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.iemMailboxSettingsEdit, initiatingUser))
                {
                    return response.AddInfo<Unauthorized>("User is not authorized to edit IEM Mailbox");
                }

                var result = await _incomingEmailRepository.SetActiveStatus(id, isActive, initiatingUser.Id);
                // Success is reported whatever boolean the repository returns, including false.
                // The value is only passed through as data for the caller to interpret.
                response.AddInfo<Success>("IEM Mailbox status updated")
                    .SetData(result);
            }
            catch (Exception e)
            {
                // The exception and message go to the log, while the caller sees only the fixed
                // text added to the response.
                _logger.Error("A problem occurred while updating the IEM Mailbox status", e);
                response.AddInfo<Error>("A problem occurred while updating the IEM Mailbox status");
            }
            return response;
        }
    }
}
