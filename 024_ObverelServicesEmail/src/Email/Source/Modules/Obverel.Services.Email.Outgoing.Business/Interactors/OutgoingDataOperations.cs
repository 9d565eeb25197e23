/*
 * Performs the data access behind one site's outgoing e-mail processing. It generates calendar
 * reminder mail, fetches a batch of queued messages, loads and decrypts the site's outgoing mail
 * server settings, writes back SMTP result codes, reads OAuth provider references, and purges old
 * messages and link-shared attachments. Each instance creates one session GUID at construction.
 * That GUID goes to the repository when a batch is requested and is stamped on every returned
 * message, so all batches fetched through one instance share it. Most methods catch and log
 * failures with the site name and then return null, an empty container or nothing; the two removal
 * methods have no catch.
 */
using Obverel.Domain.Business.OutgoingEmail.Models;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.DataAccess.Repository.Attachments.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.OAuth.Interfaces;
using Obverel.Domain.Models.OAuth;
using Obverel.Domain.SecureStorage.Interfaces;
using Obverel.Services.Email.Common.Interfaces;
using Obverel.Services.Email.Outgoing.Business.Containers;
using Obverel.Services.Email.Outgoing.Business.Interfaces;
using Microsoft.Extensions.Logging;

namespace Obverel.Services.Email.Outgoing.Business.Interactors
{
    public class OutgoingDataOperations : IOutgoingDataOperations
    {
        private readonly IOutgoingEmailRepository _outgoingEmailRepository;
        private readonly IOAuthProviderRepository _oAuthProviderRepository;
        private readonly IIssueAttachmentRepository _issueAttachmentRepository;
        private readonly IAttachmentsInteractor _attachmentsInteractor;
        private readonly IParametersRepository _parametersRepository;
        private readonly Guid _emailProcessingSessionUid;
        private readonly ILogger<OutgoingDataOperations> _logger;
        private readonly ISecureStorage _secureStorage;
        private readonly ISite _site;

        public OutgoingDataOperations(IOutgoingEmailRepository outgoingEmailRepository, IOAuthProviderRepository oAuthProviderRepository, ISite site, ILogger<OutgoingDataOperations> logger, ISecureStorage secureStorage, IAttachmentsInteractor attachmentsInteractor, IIssueAttachmentRepository issueAttachmentRepository, IParametersRepository parameterRepository)
        {
            _emailProcessingSessionUid = Guid.NewGuid();
            _outgoingEmailRepository = outgoingEmailRepository;
            _oAuthProviderRepository = oAuthProviderRepository;
            _logger = logger;
            _secureStorage = secureStorage;
            _site = site;
            _attachmentsInteractor = attachmentsInteractor;
            _issueAttachmentRepository = issueAttachmentRepository;
            _parametersRepository = parameterRepository;
        }

        public async Task GenerateCalendarEventReminderEmails()
        {
            try
            {
                await _outgoingEmailRepository.GenerateCalendarEventReminderEmails();
            }
            catch (Exception ex)
            {
                // Failures are logged with the site name and swallowed, so the caller cannot tell
                // whether reminders were generated.
                _logger.LogError(ex, "{0} - Error generating calendar events: {1}", _site.Name, ex.Message);
            }
        }

        public async Task<OutgoingEmailMessagesToBeProcessedContainer> RetrieveOutgoingEmailsToBeSent(int countOfMessagesToProcessPerIteration, OutgoingEmailServer outgoingEmailServer)
        {
            List<OutgoingEmailMessage>? resultSet = null;
            
            try
            {
                // The repository receives the session id, the batch size and the sender address,
                // display name and HTML flag taken from the server settings.
                var outgoingEmailMessages = await _outgoingEmailRepository.RetrieveOutgoingEmailsToBeSent(_emailProcessingSessionUid, countOfMessagesToProcessPerIteration, outgoingEmailServer.MailSenderEmailAddress, outgoingEmailServer.MailSenderFromName, outgoingEmailServer.ShouldUseHTMLEmailBodyFormatting);
                // Each repository row is mapped synchronously; Task.FromResult and Task.WhenAll
                // only gather the mapped values into an array. Attachments are looked up per
                // message by its source type and source id. If the repository returns null, the
                // null-conditional yields null, Task.WhenAll throws ArgumentNullException, and the
                // catch leads to an empty container.
                return new OutgoingEmailMessagesToBeProcessedContainer(await Task.WhenAll( outgoingEmailMessages?.Select(m => Task.FromResult( new OutgoingEmailMessage()

                    {
                        MessageID = m.MessageID,
                        ToEmailAddress = m.ToEmailAddress,
                        EmailSenderAddress = m.EmailSenderAddress,
                        EmailSenderName = m.EmailSenderName,
                        Subject = m.Subject,
                        MessageBody = m.Body,
                        Attachments = _attachmentsInteractor.GetAttachmentsBySource(m.SourceType, m.SourceId),
                        ProcessId = _emailProcessingSessionUid
                    }))!));
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "{0} - Error retrieving outgoing emails to be sent: {1}", _site.Name, ex.Message);
            }

            // Reached only after an exception, and then it always yields an empty container.
            return new (resultSet ?? Enumerable.Empty<OutgoingEmailMessage>());
        }

        public async Task<OutgoingEmailServer?> RetrieveOutgoingMailServer()
        {
            try
            {
                var mailServer = await _outgoingEmailRepository.RetrieveOutgoingMailServer();
                if (mailServer != null)
                {
                    string? clear = null;
                    // For a "gmailsmtp" server no password is read, and MailServerPassword stays
                    // null.
                    if (mailServer.ServerType != "gmailsmtp")
                    {
                        // Without a PasswordId the password is also left null.
                        if (mailServer.PasswordId.HasValue)
                        {
                            var decryptionResult = await _secureStorage.RetrieveAsStringAsync(mailServer.PasswordId.Value);
                            // A failed decryption gives an empty string rather than null.
                            clear = decryptionResult.WasDecryptionSuccessful ? decryptionResult.Data : string.Empty;
                        }
                    }
                    return new OutgoingEmailServer
                    {
                        MailServerID = mailServer.Id,
                        MailServer = mailServer.Server,
                        Port = mailServer.Port,
                        MailServerUserID = mailServer.UserId,
                        MailServerPassword = clear,
                        MailSenderEmailAddress = mailServer.SenderEmailAddress,
                        MailSenderFromName = mailServer.SenderFromName,
                        ShouldUseTLS = mailServer.IsTlsEnabled,
                        IsActive = mailServer.IsActive,
                        ServerType = mailServer.ServerType,
                        OAuthProviderId = mailServer.OAuthProviderId,
                        Office365ApplicationId = mailServer.Office365ApplicationId,
                        ShouldUseHTMLEmailBodyFormatting = await _parametersRepository.GetParameterValueAsBool(Globals.ApplicationParameter.Email_UseHTMLFormat, false),
                        DaysToRetainAfterProcessed = mailServer.DaysToRetainAfterProcessed,
                        AttachmentLinkMode = mailServer.AttachmentLinkMode,
                        DaysAttachmentsRemainUnauthenticated = mailServer.DaysAttachmentsRemainUnauthenticated,
                        MailSenderIdentifierType = mailServer.SenderIdentifierType
                    };
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "{0} - Error retrieving outgoing mail server information: {1}", _site.Name, ex.Message);
            }
            // Null means either no server row or an exception, and the caller cannot tell which.
            return null;
        }

        public async Task UpdateReturnCodesInDatabase(IEnumerable<SentOutgoingEmailResultCodeContainer> sentEmailReturnCodes)
        {
            try
            {
                // Select is deferred, so each result is converted only when the repository
                // enumerates resultsToUpdate.
                var resultsToUpdate = sentEmailReturnCodes.Select(s => new Domain.DataAccess.Models.OutgoingEmail.SentEmailResult()
                {
                    SimplifiedErrorMessage = s.SimplifiedErrorMessage,
                    ErrorMessage = s.ErrorMessage,
                    MessageId = s.MessageID,
                    SmtpOperationResultCode = EvaluateReturnCode(s.SmtpOperationResultCode)
                });
                await _outgoingEmailRepository.UpdateReturnCodesInDatabase(resultsToUpdate);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "{0} - Error updating EmailLogTemp with the return status codes: {1}", _site.Name, ex.Message);
            }
        }

        public async Task<OAuthProvider?> GetOAuthProvider(Guid oAuthProviderId)
        {
            try
            {
                // The filter matches a single id with MatchAny, so the one provider with that id
                // is expected.
                var oAuthProviders = await _oAuthProviderRepository.Get(new OAuthProviderFilter { Id = new() { Type = Domain.Models.Filters.FieldFilters.GuidMatchType.MatchAny, Values = new() { oAuthProviderId } } });
                if (oAuthProviders is not null && oAuthProviders.Any())
                {
                    // Single throws if more than one provider matches; that exception is caught,
                    // logged, and null is returned.
                    var oAuthProvider = oAuthProviders.Single();
                    // ClientId, ClientSecretId and RefreshTokenId are copied as is, and no secure
                    // storage is read here.
                    return new OAuthProvider
                    {
                        ClientId = oAuthProvider.ClientId,
                        ClientSecretId = oAuthProvider.ClientSecretId,
                        RefreshTokenId = oAuthProvider.RefreshTokenId
                    };
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "{0} - Error retrieving OAuth Provider information: {1}", _site.Name, ex.Message);
            }
            return null;
        }

        private static int? EvaluateReturnCode(Domain.Business.OutgoingEmail.Models.SmtpResultCode? resultCode)
        {
            // Null stays null; otherwise the enum's underlying integer is stored, so a member with
            // value 2 is written as 2.
            return resultCode is null ? null : (int)resultCode;
        }

        public async Task RemoveProcessedMessagesPastDaysToRetain(int daysToRetain)
        {
            // Zero or a negative value deletes nothing and logs an error. Repository exceptions
            // are not caught and reach the caller.
            if (daysToRetain > 0)
                await _outgoingEmailRepository.RemoveProcessedMessagesPastDaysToRetain(daysToRetain);
            else
                _logger.LogError("{0} - Error removing messages past retention days: {1}", _site.Name, "Invalid DaysToRetainAfterProcessed value.");
        }

        public async Task RemoveIssueAttachmentsEmailedAsLinksPastDaysToRemainUnauthenticated(int daysToRemainUnauthenticated)
        {
            // A positive value purges, zero does nothing and logs nothing, and a negative value
            // only logs an error. For example, 7 removes attachments past seven days, while -1
            // writes the error entry.
            if (daysToRemainUnauthenticated > 0)
                await _issueAttachmentRepository.RemoveIssueAttachmentsEmailedAsUnauthenticatedPastDaysToRemainUnauthenticated(daysToRemainUnauthenticated);
            else if (daysToRemainUnauthenticated != 0)
                _logger.LogError("{0} - Error removing messages past retention days: {1}", _site.Name, "Invalid DaysToRetainAfterProcessed value.");
            
        }
    }
}
