/*
 * Queues a welcome email to a newly created user with their User ID and a link to the application,
 * where they are told to reset their password. The email is only queued when every condition in
 * CanSendEmail holds: the caller's flag, self-serve password reset, the template's login
 * permission, outgoing email, and an active template user. The body is built from the application
 * URL and customer id, as HTML or plain text depending on a parameter. It is then added to the
 * outgoing queue under the user's id and email address with a fixed subject.
 */
using System;
using System.Threading.Tasks;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.DataAccess.Models.Legacy.Users;
using Obverel.Domain.DataAccess.Repository.Legacy.Email.Interfaces;
using static Obverel.Domain.Licensing.Common.Infrastructure.LicensingPermissions;
using Obverel.Services.Email.Common.ExtensionMethods;
using Microsoft.Extensions.Logging;

namespace Obverel.Services.Email.Incoming.MessageProcessor.EmailNotifications
{
    /// <summary>
    /// User creation notification. 
    /// </summary>
    /// <seealso cref="Obverel.Services.Email.Incoming.MessageProcessor.EmailNotifications.IUserCreationNotification" />
    public class UserCreationNotification : IUserCreationNotification
    {
        private readonly IOutgoingEmailQueueRepository _outgoingEmailQueue;
        private readonly IParametersRepository _parametersRepository;
        private readonly IUserRepository _userRepository;
        private readonly IApplicationLicenseInteractor _applicationLicenseInteractor;
        private readonly ILogger<UserCreationNotification> _logger;

        /// <summary>
        /// Creates an outgoing email notification to the newly created user notifying them of username.
        /// </summary>
        /// <param name="outgoingEmailQueue">outgoing email queue</param>
        /// <param name="parametersRepository">parameters repository</param>
        /// <param name="userRepository">user repository</param>
        /// <param name="applicationLicenseInteractor">application license interactor</param>
        /// <param name="logger">logger</param>
        /// <exception cref="ArgumentNullException">
        /// logger
        /// or
        /// outgoingEmailQueue
        /// or
        /// parametersRepository
        /// or
        /// userRepository
        /// or
        /// applicationLicenseInteractor
        /// </exception>
        public UserCreationNotification(IOutgoingEmailQueueRepository outgoingEmailQueue,
            IParametersRepository parametersRepository,
            IUserRepository userRepository,
            IApplicationLicenseInteractor applicationLicenseInteractor,
            ILogger<UserCreationNotification> logger)
        {
            // The logger is assigned first so LogEntry can run before the remaining null checks.
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _logger.LogEntry();
            _outgoingEmailQueue = outgoingEmailQueue ?? throw new ArgumentNullException(nameof(outgoingEmailQueue));
            _parametersRepository = parametersRepository ?? throw new ArgumentNullException(nameof(parametersRepository));
            _userRepository = userRepository ?? throw new ArgumentNullException(nameof(userRepository));
            _applicationLicenseInteractor = applicationLicenseInteractor ?? throw new ArgumentNullException(nameof(applicationLicenseInteractor));
            _logger.LogExit();
        }

        /// <summary>
        /// Sends a notification email to newly created users
        /// </summary>
        /// <param name="iemUser">iemUser</param>
        /// <param name="shouldSendNewUserEmail">Should send new user email</param>
        /// <param name="templateId">template Id</param>
        /// <returns></returns>
        public async Task SendForNewUser(IemUser iemUser, bool shouldSendNewUserEmail, string templateId)
        {
            _logger.LogEntry();
            _logger.LogIncomingValues(new { iemUser, shouldSendNewUserEmail, templateId });
            // If any condition fails, the method returns without queuing anything and without
            // reporting why.
            if (await CanSendEmail(shouldSendNewUserEmail, templateId))
            {
                var emailBody = await GenerateEmailBody(iemUser);
                // The subject text is fixed, and the recipient is the new user's own id and email
                // address.
                await _outgoingEmailQueue.AddQueueNotification(
                    iemUser.Id,
                    iemUser.EmailAddress,
                    "Your account has been created.",
                    emailBody);
            }

            _logger.LogExit();
        }

        /// <summary>
        /// The conditions are joined with short-circuit &amp;&amp;, evaluated left to right, so
        /// later repository calls are skipped once one fails. For example, shouldSendNewUserEmail
        /// false makes no repository calls at all. The login permission check on templateId is
        /// synchronous.
        /// </summary>
        private async Task<bool> CanSendEmail(bool shouldSendNewUserEmail, string templateId)
        {
            return shouldSendNewUserEmail &&
                   await _parametersRepository.IsSelfServePasswordResetEnabled() &&
                   _applicationLicenseInteractor.DoesUserHavePermission(templateId, UserPermissions.Login) &&
                   await _parametersRepository.IsOutgoingEmailEnabled() &&
                   await IsTemplateActive(templateId);
        }

        /// <summary>
        /// The template user is looked up by templateId; a missing user (null) counts as inactive,
        /// and a found one must be both able to log in and active.
        /// </summary>
        private async Task<bool> IsTemplateActive(string templateId)
        {
            var templateUser = await _userRepository.GetByTemplateId(templateId);
            return templateUser != null && templateUser.CanLogin && templateUser.IsActive;
        }

        /// <summary>
        /// The application URL and customer id are read before the format check because both
        /// formats use them.
        /// </summary>
        private async Task<string> GenerateEmailBody(IemUser iemUser)
        {
            var applicationUrl = await _parametersRepository.GetApplicationUrl();
            var customerId = await _parametersRepository.GetCustomerId();

            if (await _parametersRepository.UseHtmlEmail())
            {
                // HTML variant: in this interpolated verbatim string, doubled braces give literal
                // CSS braces and doubled quotes give literal quotes. The application URL is used
                // both as the href and as the link text.
                return $@"<HTML><HEAD><STYLE TYPE=""text/css"">body {{ font-family: Segoe UI, Open Sans, Arial,sans-serif;}}</STYLE></HEAD><BODY>An account for {customerId} has been created for you.<br /> To access your account and see your recent submission, go to <a href=""{ applicationUrl }"">{ applicationUrl }</a> and reset your password.<br />Your User ID is provided below.<br /><br />
            <br />*************************************************<br>
             <table><tr><td>User ID:</td><td> {iemUser.Id} </td></tr></table>
            *************************************************<br /></body></html>";
            }

            // Plain-text variant: the indentation and blank lines inside the verbatim string are
            // part of the body as sent.
            return $@"An account for {customerId} has been created for you.  
    To access your account and see your recent submission, go to {applicationUrl} and reset your password. 
    Your User ID is provided below.
    
           
         *************************************************
              User ID: {iemUser.Id}
         *************************************************";
        }
    }
}
