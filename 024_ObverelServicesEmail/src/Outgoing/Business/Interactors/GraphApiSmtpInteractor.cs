/*
 * Sends outgoing email for one configured site through Microsoft Graph. SendMessages finds the
 * Graph user id for the mailbox once per batch, either by taking the configured sender address or
 * by looking it up. It then starts one task per message, limits how many proceed at once with a
 * semaphore, and turns each outcome into a result container keyed by message id. SendSingleMessage
 * builds a Graph message with GenerateMessageForSending, checks the address formats and hands it
 * to the Graph interactor. Exceptions that are not Graph errors are turned into result codes
 * through the SmtpErrorCodeMappings table.
 */
using Obverel.Domain.Business.OutgoingEmail.Interfaces;
using Obverel.Domain.Business.OutgoingEmail.Models;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.Common.Wrappers.Interfaces;
using Obverel.Domain.Models.Email.Outgoing;
using Site = Obverel.Services.Email.Common.Configuration.Site;
using Obverel.Services.Email.Common.Infrastructure.Factories;
using Obverel.Services.Email.Common.Infrastructure.Factories.Interfaces;
using Obverel.Services.Email.Common.Interactors.O365.Interfaces;
using Obverel.Services.Email.Common.Utilities;
using Obverel.Services.Email.Outgoing.Business.Containers;
using Obverel.Services.Email.Outgoing.Business.Exceptions;
using static Obverel.Services.Email.Outgoing.Business.Infrastructure.ErrorDefinitions;
using Obverel.Services.Email.Outgoing.Business.Interactors.Interfaces;
using Microsoft.Extensions.Logging;
using Microsoft.Graph;
using Microsoft.Graph.Models;
using Microsoft.Graph.Models.ODataErrors;

namespace Obverel.Services.Email.Outgoing.Business.Interactors;

public class GraphApiSmtpInteractor : ISmtpInteractor, IGraphApiSmtpInteractor
{
    private readonly ILogger<ISmtpInteractor>                _logger;
    private readonly IGraphApiFactory                        _graphApiFactory;
    private readonly ISemaphoreSlimWrapper                   _semaphoreSlimWrapper;
    /// <summary>
    /// Supplies the site name used in log entries and the maximum degree of parallelism for a
    /// batch.
    /// </summary>
    private readonly Site                                    _siteToProcess;

    public GraphApiSmtpInteractor(ILogger<ISmtpInteractor> logger, IGraphApiFactory graphApiFactory, ISemaphoreSlimWrapper semaphoreSlimWrapper, Site siteToProcess)
    {
        _logger               = logger;
        _graphApiFactory      = graphApiFactory;
        _semaphoreSlimWrapper = semaphoreSlimWrapper;
        _siteToProcess        = siteToProcess;
    }

    /// <summary>
    /// Maps the outgoing email onto a Graph message. The body is sent as HTML or plain text
    /// depending on the server setting, and regular and inline attachments go into the same
    /// Attachments list, regular ones first.
    /// </summary>
    public Microsoft.Graph.Models.Message GenerateMessageForSending(OutgoingEmailServer mailServer, OutgoingEmailMessage emailMessage)
    {
        Microsoft.Graph.Models.Message message = new()
        {
            ToRecipients      = CreateAddressListFromString(emailMessage.ToEmailAddress).ToList(),
            HasAttachments    = emailMessage.Attachments.Any(),
            Attachments       = new List<Microsoft.Graph.Models.Attachment>(),
            Subject           = emailMessage.Subject,
            Body              = new ItemBody { Content = emailMessage.MessageBody, ContentType = mailServer.ShouldUseHTMLEmailBodyFormatting ? BodyType.Html : BodyType.Text },
            CreatedDateTime   = DateTimeOffset.UtcNow,
            Importance        = emailMessage.IsHighPriority ? Importance.High : Importance.Normal,
        };
        // From and Sender are set only for this identifier type and share one Recipient instance.
        // For the Email type neither is set, which is why SendSingleMessage tells the validator to
        // skip the From address.
        if (mailServer.MailSenderIdentifierType == MailSenderIdentifierType.PrincipalOrObjectId)
        {
            Recipient from = new() { EmailAddress = new EmailAddress { Name = emailMessage.EmailSenderName, Address = emailMessage.EmailSenderAddress } };
            message.From   = from;
            message.Sender = from;
        }

        if (emailMessage.Attachments.Any())
        {
            foreach (IAttachment emailMessageAttachment in emailMessage.Attachments)
            {
                message.Attachments.Add(new FileAttachment
                {
                    Name = emailMessageAttachment.DisplayFileName, ContentBytes = emailMessageAttachment.Contents, Size = emailMessageAttachment.Contents.Length
                });
            }
        }

        if (emailMessage.InlineAttachments.Any())
        {
            // Content ids are numbered per message in attachment order, starting again at 0 for
            // each message, so three inline files get inline-0, inline-1 and inline-2.
            int inlineAttachmentId = 0;
            foreach (IAttachment inlineAttachment in emailMessage.InlineAttachments)
            {
                message.Attachments.Add(new FileAttachment
                {
                    Name = inlineAttachment.DisplayFileName, ContentBytes = inlineAttachment.Contents, Size = inlineAttachment.Contents.Length, IsInline = true, ContentId = $"inline-{inlineAttachmentId++}"
                });
            }
        }

        return message;
    }

    public async Task<MessageResult> SendIndividualEmailAndWaitForStatus(OutgoingEmailServer mailServer, OutgoingEmailMessage outgoingEmailMessage, CancellationToken cancellationToken)
    {
        try
        {
            // Sends a one-element batch through the same path as bulk sending and uses its single
            // result; the null check guards against an empty result list.
            SentOutgoingEmailResultCodeContainer? sendMessageResult = (await SendMessages(mailServer, [outgoingEmailMessage], cancellationToken)).FirstOrDefault();
            if (sendMessageResult == null)
            {
                return new MessageResult(false, "An unknown error occurred.");
            }

            // Success is reported only for the Success code. A message skipped because of
            // cancellation carries a null code, so it reports false with an empty message.
            return new MessageResult(sendMessageResult.SmtpOperationResultCode == SmtpResultCode.Success, sendMessageResult.SimplifiedErrorMessage);
        }
        catch (Exception e)
        {
            // Any exception that escapes SendMessages, such as one from the factory lookup,
            // becomes a failed result carrying the exception message instead of being rethrown.
            return new MessageResult(false, e.Message);
        }
    }

    public async Task<IEnumerable<SentOutgoingEmailResultCodeContainer>> SendMessages(OutgoingEmailServer mailServer, IEnumerable<OutgoingEmailMessage> emailBatch, CancellationToken cancellationToken)
    {
        // If cancellation was requested before any work starts, each message gets a result with a
        // null result code and empty strings, marking it as not attempted rather than failed.
        if (cancellationToken.IsCancellationRequested)
        {
            return emailBatch.Select(e => new SentOutgoingEmailResultCodeContainer(e.MessageID, null, string.Empty, string.Empty)).ToList();
        }

        // One interactor and one user id are obtained per batch and shared by every send task
        // below.
        IGraphApiInteractor graphApiInteractor = _graphApiFactory.GetGraphApiInteractorForApplicationId(mailServer.Office365ApplicationId);
        string              graphApiUserId     = "";
        // With the Email identifier type the sender address itself serves as the Graph user id, so
        // no lookup call is made.
        if (mailServer.MailSenderIdentifierType == MailSenderIdentifierType.Email)
        {
            graphApiUserId = mailServer.MailSenderEmailAddress;
            _logger.LogTrace("using email address as userId ({userId}) for {siteName} - {mailbox}", graphApiUserId, _siteToProcess.Name, mailServer.MailServerID);
        }
        else
        {
            try
            {
                _logger.LogTrace("Getting userId from email address for {siteName} - {mailbox}", _siteToProcess.Name, mailServer.MailServerID);
                graphApiUserId = await graphApiInteractor.GetUserIdByMailAddress(mailServer.MailSenderEmailAddress);
                _logger.LogTrace("Found userId ({userId}) for {siteName} - {mailbox}", graphApiUserId, _siteToProcess.Name, mailServer.MailServerID);
            }
            catch (ODataError graphException)
            {
                string detailedExceptionMessage = graphException.GetAllExceptionMessages();
                _logger.LogError(graphException, "{siteName} - ({mailbox}) Problem occurred getting user", _siteToProcess.Name, mailServer.MailServerID);

                // A failed user lookup fails the whole batch. Every message gets the Graph service
                // exception code, the OData error code, and the combined chain of exception
                // messages.
                return emailBatch.Select(e => new SentOutgoingEmailResultCodeContainer(e.MessageID, SmtpResultCode.MicrosoftGraphApiServiceException, graphException.Error.Code, detailedExceptionMessage)).ToList();
            }
            catch (Exception exception)
            {
                _logger.LogError(exception, "{siteName} - ({mailbox}) Problem occurred getting user", _siteToProcess.Name, mailServer.MailServerID);
                return emailBatch.Select(e => new SentOutgoingEmailResultCodeContainer(e.MessageID, SmtpResultCode.MicrosoftGraphApiServiceException, exception.Message, exception.Message)).ToList();
            }
        }

        // Zero or negative settings fall back to 1, so 0 gives a limit of 1 and 4 gives 4.
        int maxThreads                    = _siteToProcess.SiteProcessingMaxDegreeOfParallelism > 0 ? _siteToProcess.SiteProcessingMaxDegreeOfParallelism : 1;
        // Sorting by MessageID fixes the order of both the tasks and the returned results, so ids
        // 7, 3 and 5 come back as 3, 5 and 7.
        List<OutgoingEmailMessage> emails = emailBatch.OrderBy(e => e.MessageID).ToList();

        using ISemaphoreSlimWrapper throttler = _semaphoreSlimWrapper.Create(maxThreads);

        // The async lambda starts every task immediately, and ToList materialises the list so each
        // task is created exactly once. The throttler then limits how many get past WaitAsync at
        // the same time.
        List<Task<SentOutgoingEmailResultCodeContainer>> tasks = emails
            .Select(async message =>
            {
                try
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        return new SentOutgoingEmailResultCodeContainer(message.MessageID, null, string.Empty, string.Empty);
                    }

                    // If the token is cancelled while waiting, WaitAsync throws and the general
                    // catch below maps that exception into this message's result.
                    await throttler.WaitAsync(cancellationToken);
                    return await SendSingleMessage(graphApiInteractor, graphApiUserId, mailServer, message, cancellationToken);
                }
                catch (ODataError graphException)
                {
                    _logger.LogError(graphException, "{siteName} - ({mailbox}) Problem sending message for messageId: {messageId}", _siteToProcess.Name, mailServer.MailServerID, message.MessageID);
                    return new SentOutgoingEmailResultCodeContainer(message.MessageID, SmtpResultCode.MicrosoftGraphApiServiceException, graphException.Error.Code, graphException.Error.Message);
                }
                catch (Exception outgoingEmailException)
                {
                    // Non-Graph failures, including InvalidMailAddressFormatException raised by
                    // SendSingleMessage, go through the mapping table to get their code and
                    // message.
                    return GetOutgoingEmailExceptionReturnInformation(outgoingEmailException, message.MessageID);
                }
                finally
                {
                    throttler.Release();
                }
            })
            .ToList();

        // Each lambda catches its own exceptions and returns a container, so the tasks complete
        // with values and reading Result afterwards does not block.
        await Task.WhenAll(tasks);
        return tasks.Select(a => a.Result).ToList();
    }

    /// <summary>
    /// Checks cancellation again because time may pass between the batch starting and this message
    /// getting a throttle slot.
    /// </summary>
    private async Task<SentOutgoingEmailResultCodeContainer> SendSingleMessage(IGraphApiInteractor graphApiInteractor, string apiUserId, OutgoingEmailServer mailServer, OutgoingEmailMessage emailMessage, CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return new SentOutgoingEmailResultCodeContainer(emailMessage.MessageID, null, string.Empty, string.Empty);
        }

        // For the Email type no From address is set on the message, so it must be left out of
        // validation.
        bool ignoreFromAddress = mailServer.MailSenderIdentifierType == MailSenderIdentifierType.Email;

        Microsoft.Graph.Models.Message message = GenerateMessageForSending(mailServer, emailMessage);
        // A format failure is raised as an exception rather than returned as a result, so that it
        // reaches the error mapping in SendMessages.
        if (!DoesMimeMessageHaveValidFormatForSending(message, ignoreFromAddress))
        {
            throw new InvalidMailAddressFormatException();
        }

        await graphApiInteractor.SendMessage(apiUserId, message, cancellationToken);
        return new SentOutgoingEmailResultCodeContainer(emailMessage.MessageID, SmtpResultCode.Success, string.Empty, string.Empty);
    }

    private static bool DoesMimeMessageHaveValidFormatForSending(Microsoft.Graph.Models.Message message, bool ignoreFromAddress)
    {
        // Copies the To list so that adding From for validation does not change the message that
        // is sent.
        var mailboxAddressList = new List<Recipient>(message.ToRecipients);

        if (!ignoreFromAddress)
        {
            mailboxAddressList.Add(message.From);
        }

        var doesEmailMessageHaveAnyInvalidMailAddressFormat = DoAnyMailboxAddressesInMailboxAddressSetHaveAnInvalidEmailAddressFormat(mailboxAddressList);

        // Requires at least one To recipient; an empty ToEmailAddress, or one such as ",;",
        // produces no recipients and fails validation.
        return message.ToRecipients.Count > 0 && !doesEmailMessageHaveAnyInvalidMailAddressFormat;
    }

    private static bool DoAnyMailboxAddressesInMailboxAddressSetHaveAnInvalidEmailAddressFormat(IEnumerable<Recipient> mailboxAddressCollection)
    {
        // Fails if any collected address is rejected by ValidationUtilities.IsEmailAddressValid.
        return mailboxAddressCollection.Select(r => r.EmailAddress.Address).Any(address => !ValidationUtilities.IsEmailAddressValid(address));
    }

    private static IEnumerable<Recipient> CreateAddressListFromString(string characterSeparatedEmailAddresses)
    {
        char[] splitChars = [',', ';'];
        return characterSeparatedEmailAddresses.Split(splitChars, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Select(address => new Recipient { EmailAddress = new EmailAddress { Name = address.Trim(), Address = address.Trim() } });
    }

    private SentOutgoingEmailResultCodeContainer GetOutgoingEmailExceptionReturnInformation(Exception exception, int outgoingEmailMessageID)
    {
        Type exceptionType = exception.GetType();
        string   errorCode;
        string   errorMessage;
        SmtpResultCode smtpResultCode;
        // Looks up the mapping entry by the exception's runtime type.
        if (SmtpErrorCodeMappings.TryGetValue(exceptionType, out OutgoingEmailExceptionContainer container))
        {
            var parameterContainer = new ExceptionErrorCodeMappingParameterContainer(exception, container.ExceptionErrorMessage, outgoingEmailMessageID, container.SmtpOperationResultCode);
            // The error code is computed by the entry's function from the exception, the message
            // id and the entry's settings. The error message and result code come straight from
            // the entry.
            errorCode     = SmtpErrorCodeMappings[exceptionType].ExceptionErrorCodeMappingParameterFunction(parameterContainer);
            errorMessage  = SmtpErrorCodeMappings[exceptionType].ExceptionErrorMessage;
            smtpResultCode = SmtpErrorCodeMappings[exceptionType].SmtpOperationResultCode;
        }
        else
        {
            // Unmapped exception types get the general code, with both the error code and the
            // error message set to the combined exception messages.
            smtpResultCode = SmtpResultCode.GeneralException;
            errorMessage   = errorCode = exception.GetAllExceptionMessages();
        }

        // Logs the failure for every mapped or unmapped exception before returning the container
        // for this message.
        _logger.LogError(exception, "{siteName} - Problem sending message for messageId: {messageId}", _siteToProcess.Name, outgoingEmailMessageID);
        return new SentOutgoingEmailResultCodeContainer(outgoingEmailMessageID, smtpResultCode, errorCode, errorMessage);
    }
}
