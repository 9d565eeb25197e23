/*
 * Handles a request for more agents by checking the caller's licensing claim, validating the
 * request and reading the outgoing-email setting. If none of that produces errors, it mails a text
 * summary to one mailbox chosen by a feature flag. Request is the public entry point and wraps
 * TryRequest so that exceptions become a logged Failure response. TryRequest calls Validate first
 * and only then calls GetEmail, which reads the site ID and the current product version to build
 * the subject and body. The message is sent through SendMessageToEmailsAsync, inherited from the
 * EmailNotification base.
 */
using FluentValidation;
using Obverel.Domain.Models;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Licensing.Models;
using Obverel.Domain.Business.Notifications;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Notifications.Interfaces;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models.Authorization;
using Microsoft.Extensions.Logging;
using static Obverel.Domain.Common.Globals.Globals;

namespace Obverel.Domain.Business.Licensing
{
    /// <summary>
    /// The email notification repository goes only to the EmailNotification base constructor, which
    /// provides SendMessageToEmailsAsync.
    /// </summary>
    public class AgentRequestInteractor : EmailNotification, IAgentRequestInteractor
    {
        private readonly IValidator<AgentRequest> _validator;
        private readonly IApplicationParameterInteractor _parameterRepository;
        private readonly IVersionRepository _versionRepository;
        private readonly IClaimsAuthorizer _authorizationInteractor;
        private readonly ILogger<AgentRequestInteractor> _logger;
        private readonly IFeatureFlags _featureFlags;

        public AgentRequestInteractor(
            IEmailNotificationRepository emailNotificationRepository,
            IValidator<AgentRequest> validator,
            IApplicationParameterInteractor parameterRepository,
            IVersionRepository versionRepository,
            IClaimsAuthorizer authorizationInteractor,
            ILogger<AgentRequestInteractor> logger, IFeatureFlags featureFlags) : base(emailNotificationRepository)
        {
            _validator = validator;
            _parameterRepository = parameterRepository;
            _versionRepository = versionRepository;
            _authorizationInteractor = authorizationInteractor;
            _logger = logger;
            _featureFlags = featureFlags;
        }

        /// <summary>
        /// Exceptions from validation, parameter or version lookups, or sending are logged and
        /// turned into a generic Failure message, so callers get a response object instead of an
        /// exception.
        /// </summary>
        public async Task<ServiceLayerResponse> Request(AgentRequest agentRequest, IUserIds initiatingUser)
        {
            try
            {
                return await TryRequest(agentRequest, initiatingUser);
            }
            catch (Exception exception)
            {
                _logger.ErrorFormat("Error occurred while trying to send agent request email.", exception);
                return new ServiceLayerResponse().AddInfo<Failure>("An unrecoverable error was encountered.");
            }
        }

        private async Task<ServiceLayerResponse> TryRequest(AgentRequest agentRequest, IUserIds initiatingUser)
        {
            var response = await Validate(agentRequest, initiatingUser);

            // On errors, the response from Validate is returned as is and no email is sent.
            if (response.HasErrors)
            {
                return response;
            }

            (string subject, string body) = GetEmail(agentRequest);

            // The same response object from Validate is returned after sending, so any non-error
            // messages it gathered still reach the caller.
            await SendMessageToEmailsAsync(null, GetToAddress(), subject, body);

            return response;
        }
        
        private string GetToAddress()
        {
            // The sandbox licensing flag selects the development mailbox; when the flag is unset,
            // the request goes to the sales mailbox.
            return _featureFlags.IsFlagSet(Flags.USE_SANDBOX_LICENSING_SERVER) ? "development@vendor.example" : "sales@vendor.example";
        }

        private (string, string) GetEmail(AgentRequest agentRequest)
        {
            // The site ID falls back to the parameter's default when no value is stored, and it
            // appears in both the subject and the body.
            var siteId = _parameterRepository.GetApplicationParameterValueOrDefaultAsString(ApplicationParameter.LICENSING_SITE_ID);
            // GetEmail is synchronous, so .Result blocks until the version lookup finishes.
            var version = _versionRepository.GetCurrentProductVersion().Result;
            var subject = "Agent Request from " + agentRequest.Name + " for Site ID " + siteId;
            // The body is CRLF-separated "label: value" lines; for example, a request with Agents
            // 5 produces the line "Agents Requested: 5".
            var body = $"\r\nSite ID: {siteId}\r\nSite Version: {version.DisplayName}\r\nAgents Requested: {agentRequest.Agents}\r\nAdditional Information: {agentRequest.Request}\r\nRequester: {agentRequest.Name}\r\nEmail: {agentRequest.Email}\r\n";
            return (subject, body);
        }

        private async Task<ServiceLayerResponse> Validate(AgentRequest agentRequest,
            IUserIds initiatingUser)
        {
            var response = new ServiceLayerResponse();

            // Requires the REQUEST_LICENSING claim and records the given message on the response
            // if the user lacks it.
            await response.Authorize(_authorizationInteractor, AuthorizationClaim.REQUEST_LICENSING, initiatingUser,
                "You are not authorized to perform this action.");

            // Validation is called whatever the authorization outcome, so its messages are added
            // to the same response.
            await response.AddValidationAsync(_validator, agentRequest);

            var isOutgoingEmailEnabled =
                _parameterRepository.GetApplicationParameterValueOrDefaultAsBoolean(
                    ApplicationParameter.EMAIL_ENABLED);
            // A disabled outgoing-email setting is recorded as a Warning-level message, not an
            // Error.
            if (!isOutgoingEmailEnabled)
            {
                response.AddInfo<Warning>("Unable to Send Request. Outgoing email is disabled.");
            }

            return response;
        }
    }
}
