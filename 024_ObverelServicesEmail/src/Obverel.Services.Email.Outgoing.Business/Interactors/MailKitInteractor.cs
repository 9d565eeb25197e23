using Obverel.Domain.Business.OAuth.Interfaces;
using Obverel.Domain.Business.OAuth.Providers.Interfaces;
using Obverel.Domain.Business.OutgoingEmail.Interfaces;
using Obverel.Domain.Business.OutgoingEmail.Models;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.SecureStorage;
using Obverel.Domain.SecureStorage.Interfaces;
using Obverel.Services.Email.Common.Configuration;
using Obverel.Services.Email.Common.Exceptions;
using Obverel.Services.Email.Common.Models;
using Obverel.Services.Email.Common.Utilities;
using Obverel.Services.Email.Incoming.EmailRetriever.Retrievers;
using Obverel.Services.Email.Incoming.EmailRetriever.Retrievers.Exceptions;
using Obverel.Services.Email.Outgoing.Business.Containers;
using Obverel.Services.Email.Outgoing.Business.Exceptions;
using Obverel.Services.Email.Outgoing.Business.Infrastructure;
using Obverel.Services.Email.Outgoing.Business.Infrastructure.Interfaces;
using Obverel.Services.Email.Outgoing.Business.Interactors.Interfaces;
using Obverel.Services.Email.Outgoing.Business.Interfaces;
using MailKit.Net.Smtp;
using MailKit.Security;
using Microsoft.Extensions.Logging;
using MimeKit;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Obverel.Services.Email.Outgoing.Business.Interactors;

/// <summary>
/// Sends outgoing email through MailKit. Each message in a batch gets its own SMTP connection, and
/// at most SiteProcessingMaxDegreeOfParallelism connections are open at the same time. Each
/// message's outcome is reported as a result container rather than thrown.
/// </summary>
public class MailKitInteractor : Obverel.Domain.Business.OutgoingEmail.Interfaces.ISmtpInteractor, IMailKitInteractor
{
    /// <summary>
    /// Because this is true, every disconnect sends QUIT before closing the connection.
    /// </summary>
    private const bool _shouldQuitSmtpConnection = true;
    private const string _noOauthProviderIdErrorMessage = "{0} - No OAuth Provider ID specified for this mailbox.";
    private const string _oauthProviderCanTBeFoundErrorMessage = "{0} - OAuth Provider can't be found for this mailbox.";
    private const string _refreshTokenCanTBeFoundErrorMessage = "{0} - Refresh Token can't be found for this mailbox.";

    private readonly ILogger _logger;
    private readonly ISecureStorage _secureStorage;
    private readonly IOutgoingDataOperations _outgoingDataOperations;
    private readonly IOAuthProvider _oAuthProvider;
    private readonly ISmtpClientFactory _smtpClientFactory;
    private readonly Obverel.Services.Email.Common.Configuration.Site _siteToProcess;

    /// <summary>
    /// Constructor for the <see cref="MailKitInteractor"/>.
    /// </summary>
    /// <param name="logger">The object used for logging.</param>
    /// <param name="secureStorage">The secure storage.</param>
    /// <param name="outgoingDataOperations">Data access operations object.</param>
    /// <param name="oAuthProviderFactory">The object used to build an OAuth Provider.</param>
    /// <param name="smtpClientFactory">The object used to build an SMTP Client instance.</param>
    /// <param name="siteToProcess">The configuration information for the job process.</param>
    /// <exception cref="ArgumentNullException">If the provided outgoing email operations object is null.</exception>
    public MailKitInteractor(ILogger logger, ISecureStorage secureStorage, IOutgoingDataOperations outgoingDataOperations, IOAuthProviderFactory oAuthProviderFactory, ISmtpClientFactory smtpClientFactory, Obverel.Services.Email.Common.Configuration.Site siteToProcess)
    {
        this._logger = logger;

        this._secureStorage = secureStorage ?? throw new ArgumentNullException(nameof(secureStorage));
        this._outgoingDataOperations = outgoingDataOperations ?? throw new ArgumentNullException(nameof(outgoingDataOperations));
        // The provider is always the Google one, whatever server type is later processed.
        this._oAuthProvider = (oAuthProviderFactory ?? throw new ArgumentNullException(nameof(oAuthProviderFactory))).GetOAuthProvider(Obverel.Domain.Models.AuthenticationProvider.ProviderType.Google);

        this._smtpClientFactory = smtpClientFactory ?? throw new ArgumentNullException(nameof(smtpClientFactory));

        this._siteToProcess = siteToProcess;
    }

    /// <summary>
    /// Generates a <see cref="MimeMessage"/> instance from the information in the provided <see cref="IMessage"/>.
    /// </summary>
    /// <param name="mailServer">The mail server information.</param>
    /// <param name="outgoingEmailMessage">The outgoing email information container with all relevant display data.</param>
    /// <returns>A configured instance of an <see cref="MimeMessage"/>.</returns>
    public MimeMessage GenerateMessageForSending(OutgoingEmailServer mailServer, OutgoingEmailMessage outgoingEmailMessage)
    {
        var message = new MimeMessage
        {
            Subject = outgoingEmailMessage.Subject,
            Body = GetMessageBody(mailServer, outgoingEmailMessage)
        };

        message.To.AddRange(CreateAddressListFromString(outgoingEmailMessage.ToEmailAddress));
        message.From.Add(new MailboxAddress(outgoingEmailMessage.EmailSenderName, outgoingEmailMessage.EmailSenderAddress));

        // Both the Importance and the Priority headers are raised, so high priority is shown
        // whichever header the receiving client reads.
        if (outgoingEmailMessage.IsHighPriority)
        {
            message.Importance = MessageImportance.High;
            message.Priority = MessagePriority.Urgent;
        }

        return message;
    }

    /// <summary>
    /// Provided with an outgoing email message information container, sends the email and provides the operation status.
    /// </summary>
    /// <param name="mailServer">The mail server information.</param>
    /// <param name="outgoingEmailMessage">The outgoing email information container with all relevant display data.</param>
    /// <param name="cancellationToken">The token used to cancel the operation.</param>
    /// <returns><see cref="Task{MessageResult}"/> - The status of the operation.</returns>
    /// <inheritdoc/>
    public async Task<MessageResult> SendIndividualEmailAndWaitForStatus(OutgoingEmailServer mailServer, OutgoingEmailMessage outgoingEmailMessage, CancellationToken cancellationToken)
    {
        try
        {
            // The single message is wrapped in a collection. The result is null only if
            // SendMessages returns an empty sequence.
            var messageSentInformation = (await this.SendMessages(mailServer, [outgoingEmailMessage], cancellationToken)).FirstOrDefault();
            if (messageSentInformation == null)
            {
                return new(false, "An unknown error occurred.");
            }

            // Any code other than Success counts as failure. This includes the ID-only container
            // returned when cancellation comes before the send.
            var success = messageSentInformation.SmtpOperationResultCode == SmtpResultCode.Success;
            return new(success, messageSentInformation.SimplifiedErrorMessage);
        }
        catch (Exception ex)
        {
            // This also catches the OAuth lookup exceptions that SendMessages lets through.
            return new(false, ex.Message);
        }
    }

    /// <summary>
    /// Provided with a collection of outgoing email message information containers, attempts to send them and returns a collection of
    /// sent operation results.
    /// </summary>
    /// <param name="mailServer">The mail server information.</param>
    /// <param name="emailBatch">The outgoing email messages.</param>
    /// <param name="cancellationToken">The token used to cancel the operation.</param>
    /// <returns><see cref="Task{IEnumerable{SentOutgoingEmailResultCodeContainer}"/> - The status of the operation.</returns>
    /// <inheritdoc/>
    public async Task<IEnumerable<SentOutgoingEmailResultCodeContainer>> SendMessages(OutgoingEmailServer mailServer, IEnumerable<OutgoingEmailMessage> emailBatch, CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            // If cancellation is requested before any work starts, each message gets a container
            // built from its ID alone. No connection is opened and no OAuth lookup happens.
            return emailBatch.Select(e => new SentOutgoingEmailResultCodeContainer(e.MessageID)).ToList();
        }

        // OAuth settings are loaded once per batch and shared by every message. This call sits
        // outside the per-message try, so a missing provider, provider ID or refresh token throws
        // out of SendMessages instead of producing per-message results.
        var providerSettings = await this.GetOauthProviderSettings(mailServer);
        // A zero or negative setting falls back to 1. For example, 0 or -3 gives one connection at
        // a time, which sends the batch serially.
        var maxDegreeOfParallelism = this._siteToProcess.SiteProcessingMaxDegreeOfParallelism > 0 ? this._siteToProcess.SiteProcessingMaxDegreeOfParallelism : 1;
        var emailPendingSendingMessages = emailBatch.OrderBy(e => e.MessageID).ToList();

        using var throttler = new SemaphoreSlim(maxDegreeOfParallelism);
        // The async lambda starts when ToList runs, so every message's task exists at once. The
        // semaphore decides how many reach ConfigureClient together. Results keep the MessageID
        // order from the sort above, not the caller's order.
        var tasks = emailPendingSendingMessages.Select(async message =>
        {
            try
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return new SentOutgoingEmailResultCodeContainer(message.MessageID);
                }

                // If the token is cancelled while waiting, the OperationCanceledException is
                // caught below and mapped to a per-message result like any other exception.
                await throttler.WaitAsync(cancellationToken);

                // This is a new connection per message. It connects, authenticates and fetches a
                // fresh OAuth access token each time. The using disposes the client after the
                // inner finally has disconnected it.
                using var smtpClient = await this.ConfigureClient(mailServer, providerSettings, message.ProcessId, cancellationToken);
                try
                {
                    return await this.SendSingleMessage(smtpClient, mailServer, message, cancellationToken);
                }
                finally
                {
                    if (smtpClient is not null && smtpClient.IsConnected)
                    {
                        await smtpClient.DisconnectAsync(quit: _shouldQuitSmtpConnection, cancellationToken);
                    }
                }
            }
            catch (Exception ex)
            {
                // Connection and authentication failures for this message arrive here. Turning
                // them into this message's result keeps one failure from stopping the other
                // messages.
                this._logger.LogError(ex, "{0} - Error: {1}", this._siteToProcess.Name, ex.Message);

                return GetOutgoingEmailExceptionReturnInformation(ex, message.MessageID);
            }
            finally
            {
                throttler.Release();
            }
        }).ToList();

        await Task.WhenAll(tasks);

        // Reading Result does not block here, because WhenAll has already awaited every task.
        return tasks.Select(a => a.Result).ToList();
    }

    /// <summary>
    /// Retrieves the OAuth Provider Settings if the mail server is using a Gmail OAuth provider.
    /// </summary>
    /// <param name="mailServer">The server to check for OAuth Provider settings.</param>
    /// <returns>The OAuth Provider Settings if there are any, <see langword="null"/> otherwise.</returns>
    private async Task<OAuthProviderSettings?> GetOauthProviderSettings(OutgoingEmailServer mailServer)
    {
        // The server type comparison ignores case, so "GmailSMTP" and "gmailsmtp" both use OAuth.
        // Any other type returns null and falls back to user ID and password authentication.
        if (mailServer.ServerType.ToLower() == "gmailsmtp")
        {
            return await this.GetOAuthProviderSettings(mailServer);
        }

        return null;
    }

    /// <summary>
    /// Provided with a <see cref="SmtpClient"/>, a mail server and information for the outgoing email information container,
    /// sends the email and provides the operation status.
    /// </summary>
    /// <param name="smtpClient">This is the current <see cref="SmtpClient"/> that is sending the single email message.</param>
    /// <param name="mailServer">The mail server information.</param>
    /// <param name="outgoingEmailMessage">The outgoing email information container with all relevant display data.</param>
    /// <param name="cancellationToken">The token used to cancel the operation.</param>
    /// <returns><see cref="SentOutgoingEmailResultCodeContainer"/> - The status of the operation.</returns>
    private async Task<SentOutgoingEmailResultCodeContainer> SendSingleMessage(
        ISmtpClient smtpClient,
        OutgoingEmailServer mailServer,
        OutgoingEmailMessage outgoingEmailMessage,
        CancellationToken cancellationToken)
    {
        var outgoingEmailMessageID = outgoingEmailMessage.MessageID;

        if (cancellationToken.IsCancellationRequested)
        {
            return new SentOutgoingEmailResultCodeContainer(outgoingEmailMessageID);
        }

        try
        {
            var message = this.GenerateMessageForSending(mailServer, outgoingEmailMessage);

            // Validation runs on the built MimeMessage, after splitting and trimming. It requires
            // at least one recipient and a valid From address.
            if (!DoesMimeMessageHaveValidFormatForSending(message))
            {
                // This exception is caught just below and mapped through the error definitions
                // like any send failure.
                throw new InvalidMailAddressFormatException();
            }

            await smtpClient.SendAsync(new FormatOptions(), message, cancellationToken);
        }
        catch (Exception ex)
        {
            // Every failure here becomes a result for this message, so SendSingleMessage does not
            // throw for generation, validation or send errors.
            return GetOutgoingEmailExceptionReturnInformation(ex, outgoingEmailMessageID);
        }

        // Success is reported only after SendAsync completes without an exception.
        return new SentOutgoingEmailResultCodeContainer(outgoingEmailMessageID, SmtpResultCode.Success);
    }

    /// <summary>
    /// Creates and connects an SMTP client, authenticating with OAuth for Gmail servers or with the mail server credentials otherwise.
    /// </summary>
    /// <param name="mailServer">The mail server configuration containing connection and authentication settings.</param>
    /// <param name="providerSettings">The OAuth Provider settings used for Gmail servers.</param>
    /// <param name="processingId">The processing ID to pair with logging messages.</param>
    /// <param name="cancellationToken">The <see cref="CancellationToken"/> used to initiate connecting to the mail server.</param>
    /// <returns><see cref="Task{ISmtpClient}"/> - The configured SMTP client.</returns>
    public async Task<ISmtpClient> ConfigureClient(OutgoingEmailServer mailServer, OAuthProviderSettings? providerSettings, Guid? processingId, CancellationToken cancellationToken)
    {
        var client = this._smtpClientFactory.CreateClient();
        // Handlers are attached before connecting so that the Connected event is logged.
        this.AddEventHandlers(client, processingId);

        try
        {
            await client.ConnectAsync(
                  host: mailServer.MailServer,
                  port: mailServer.Port,
                  options: mailServer.ShouldUseTLS ? SecureSocketOptions.StartTls : SecureSocketOptions.None,
                  cancellationToken: cancellationToken);

            // Authentication is attempted only when the server advertises AUTH. Otherwise the
            // connection is used unauthenticated, whatever credentials are configured.
            if (client.Capabilities.HasFlag(SmtpCapabilities.Authentication))
            {
                if (mailServer.ServerType.ToLower() == "gmailsmtp")
                {
                    // The null-forgiving operator relies on the caller passing the settings that
                    // SendMessages loads for the same "gmailsmtp" check. For a Gmail server,
                    // providerSettings must not be null.
                    var oauth2 = await this.GetOauthAuthMechanism(mailServer.MailSenderEmailAddress, providerSettings!);
                    await client.AuthenticateAsync(oauth2, cancellationToken);
                }
                else
                {
                    // A blank user ID skips password authentication even when the server offers
                    // it.
                    if (!string.IsNullOrWhiteSpace(mailServer.MailServerUserID))
                    {
                        await client.AuthenticateAsync(userName: mailServer.MailServerUserID, password: mailServer.MailServerPassword, cancellationToken: cancellationToken);
                    }
                }
            }
        }
        catch
        {
            // This disconnects and disposes a client that failed partway through connecting or
            // authenticating, so the caller never receives it. The bare throw keeps the original
            // stack trace.
            if (client != null)
            {
                if (client.IsConnected)
                {
                    await client.DisconnectAsync(quit: _shouldQuitSmtpConnection, cancellationToken: cancellationToken);
                }

                client.Dispose();
            }

            throw;
        }

        return client;
    }

    /// <summary>
    /// Adds event handlers to the SMTP client.
    /// </summary>
    /// <param name="client">The client to add event handlers to.</param>
    /// <param name="processingId">The current processing ID.</param>
    private void AddEventHandlers(ISmtpClient client, Guid? processingId)
    {
        client.Connected += (_, e) =>
        {
            this._logger.LogTrace("{0} - {1}: Mailbox connected to {2} on port {3}."
            , this._siteToProcess.Name
                , processingId ?? Guid.Empty
                , e.Host
                , e.Port);
        };

        client.Disconnected += (_, e) =>
        {
            this._logger.LogTrace("{0} - {1}: Mailbox disconnected from {2} on port {3}. Explicitly requested? {4}"
                , this._siteToProcess.Name
                , processingId ?? Guid.Empty
                , e.Host
                , e.Port
                , e.IsRequested);
        };

        client.MessageSent += (_, e) =>
        {
            this._logger.LogTrace("{0} - {1}: Message sent: {2} - {3}"
                , this._siteToProcess.Name
                , processingId ?? Guid.Empty
                , e.Response
                , e.Message.MessageId);
        };
    }

    /// <summary>
    /// Returns an instance of a <see cref="SaslMechanismOAuth2"/> instance to use for AUTH2 authentication.
    /// </summary>
    /// <param name="emailAddress">The email address to be used for generating the sasl mechanism.</param>
    /// <param name="providerSettings">The client ID, client secret and refresh token used to generate an access token.</param>
    /// <returns><see cref="Task{SaslMechanism}"/> - The configured instance.</returns>
    protected async Task<SaslMechanismOAuth2> GetOauthAuthMechanism(
        string emailAddress,
        OAuthProviderSettings providerSettings)
    {
        this._logger.LogTrace("{0} - Retrieving auth token for ClientID: `{1}`", this._siteToProcess.Name, providerSettings.ClientId);

        var accessToken = await this._oAuthProvider.GetAccessTokenFromRefreshToken(
               providerSettings.RefreshToken,
               providerSettings.ClientId,
               providerSettings.ClientSecret);

        return new SaslMechanismOAuth2(emailAddress, accessToken);
    }

    /// <summary>
    /// Loads the OAuth Provider information for the given mail server and returns the provider settings for it.
    /// </summary>
    /// <param name="mailServer">The server to look for the OAuth Provider values for.</param>
    /// <returns>The OAuth Provider settings for the given mail server.</returns>
    /// <exception cref="OAuthProviderNotFoundException"></exception>
    /// <exception cref="RefreshTokenNotFoundException"></exception>
    private async Task<OAuthProviderSettings> GetOAuthProviderSettings(OutgoingEmailServer mailServer)
    {
        if (!mailServer.OAuthProviderId.HasValue)
        {
            // The same constant serves as both the structured log template and the string.Format
            // pattern, so its only placeholder must stay {0}.
            this._logger.LogError(_noOauthProviderIdErrorMessage, this._siteToProcess.Name);
            throw new OAuthProviderNotFoundException(string.Format(_noOauthProviderIdErrorMessage, this._siteToProcess.Name));
        }

        OAuthProvider? oAuthProvider = await this._outgoingDataOperations.GetOAuthProvider(mailServer.OAuthProviderId.Value);

        if (oAuthProvider == null)
        {
            this._logger.LogError(_oauthProviderCanTBeFoundErrorMessage, this._siteToProcess.Name);
            throw new OAuthProviderNotFoundException(string.Format(_oauthProviderCanTBeFoundErrorMessage, this._siteToProcess.Name));
        }

        if (!oAuthProvider.RefreshTokenId.HasValue)
        {
            this._logger.LogError(_refreshTokenCanTBeFoundErrorMessage, this._siteToProcess.Name);
            throw new RefreshTokenNotFoundException(string.Format(_refreshTokenCanTBeFoundErrorMessage, this._siteToProcess.Name));
        }

        // An undecryptable client secret or refresh token reaches the settings as an empty string
        // rather than as an exception.
        return new OAuthProviderSettings
        {
            ClientId = oAuthProvider.ClientId,
            ClientSecret = await this.GetSecureData(oAuthProvider.ClientSecretId),
            RefreshToken = await this.GetSecureData(oAuthProvider.RefreshTokenId.Value)
        };
    }

    /// <summary>
    /// Retrieves and decrypts the secure data stored under the given ID.
    /// </summary>
    /// <param name="secureDataId">The ID of the secure data.</param>
    /// <returns>The decrypted data, or an empty string if it could not be decrypted.</returns>
    private async Task<string> GetSecureData(Guid secureDataId)
    {
        var clientSecretDecryptionResult = await this._secureStorage.RetrieveAsStringAsync(secureDataId);
        if (!clientSecretDecryptionResult.WasDecryptionSuccessful)
        {
            this._logger.LogInformation("{0} - Secure data unable to be decrypted.", this._siteToProcess.Name);
            // Failure is reported as an empty string and logged at information level. The caller
            // cannot tell it apart from stored empty data.
            return string.Empty;
        }

        return clientSecretDecryptionResult.Data;
    }

    /// <summary>
    /// Creates a collection of internet addresses from a list of email addresses separated by a comma or
    /// semicolon.
    /// </summary>
    /// <param name="characterSeparatedEmailAddresses">The raw string of comma or semicolon separated email
    /// addresses.</param>
    /// <returns><see cref="IEnumerable{InternetAddress}"/> - The list of internet addresses
    /// generated from the string.</returns>
    private static IEnumerable<InternetAddress> CreateAddressListFromString(string characterSeparatedEmailAddresses) =>
        characterSeparatedEmailAddresses
            .Split(new[] { ',', ';' })
            .Select(address => address.Trim())
            .Where(address => address.Length > 0)
            .Select(address => new MailboxAddress(address, address));

    /// <summary>
    /// Determines how the message should be sent, depending on <see cref="OutgoingEmailServer.ShouldUseHTMLEmailBodyFormatting"/>.
    /// </summary>
    /// <param name="builder">The body builder to populate with the message.</param>
    /// <param name="mailServer">The mail server information.</param>
    /// <param name="outgoingEmailMessage">The outgoing email message information to send out.</param>
    private void AddMessageTextForMessage(BodyBuilder builder, OutgoingEmailServer mailServer, OutgoingEmailMessage outgoingEmailMessage)
    {
        // The body goes into exactly one part, HTML or plain text. No alternative version in the
        // other format is produced.
        if (mailServer.ShouldUseHTMLEmailBodyFormatting)
        {
            builder.HtmlBody = outgoingEmailMessage.MessageBody;
        }
        else
        {
            builder.TextBody = outgoingEmailMessage.MessageBody;
        }
    }

    /// <summary>
    /// Sets the attachments in the provided <see cref="IMessage"/> to be attachments in the <see
    /// cref="MimeMessage"/>.
    /// </summary>
    /// <param name="builder">The body builder to populate with the message.</param>
    /// <param name="attachments">The collection of attachments to iterate through and add to the provided <paramref
    /// name="builder"/>.</param>
    private void AddAttachmentsForMessage(BodyBuilder builder, IEnumerable<IAttachment> attachments)
    {
        foreach (var attachment in attachments)
        {
            this.AddAttachmentsToBody(builder, attachment);
        }
    }

    /// <summary>
    /// Sets the inline attachments in the provided <see cref="IMessage"/> to be linked resources in the <see
    /// cref="MimeMessage"/>.
    /// </summary>
    /// <param name="builder">The body builder to populate with the message.</param>
    /// <param name="attachments">The collection of inline attachments to iterate through and add to the provided
    /// <paramref name="builder"/>.</param>
    private void AddInlineAttachmentsForMessage(BodyBuilder builder, IEnumerable<IAttachment> attachments)
    {
        // Content IDs number inline attachments in the order given, starting at zero. Three
        // attachments get "inline-0", "inline-1" and "inline-2". HTML bodies must reference these
        // IDs (for example "cid:inline-0").
        var inlineAttachmentIndex = 0;

        foreach (var attachment in attachments)
        {
            using var memoryStream = new MemoryStream(attachment.Contents);
            var currentMessageInlineAttachment = builder.LinkedResources.Add(attachment.DisplayFileName, memoryStream);
            currentMessageInlineAttachment.ContentId = $"inline-{inlineAttachmentIndex++}";
        }
    }

    /// <summary>
    /// Provided with an attachment container, converts the byte-array attachment contents to a memory stream and adds it as an
    /// attachment to the message body.
    /// </summary>
    /// <param name="builder">The message body builder to add the attachment to.</param>
    /// <param name="attachment">The attachment metadata and contents.</param>
    private void AddAttachmentsToBody(BodyBuilder builder, IAttachment attachment)
    {
        using var memoryStream = new MemoryStream(attachment.Contents);
        builder.Attachments.Add(attachment.DisplayFileName, memoryStream);
    }

    /// <summary>
    /// Generates a message body based on the provided container, considering the body, attachments and inline attachments.
    /// </summary>
    /// <param name="mailServer">The mail server information.</param>
    /// <param name="outgoingEmailMessage">The information container for the outgoing email.</param>
    /// <returns><see cref="MimeEntity"/> - The generated message body.</returns>
    private MimeEntity GetMessageBody(OutgoingEmailServer mailServer, OutgoingEmailMessage outgoingEmailMessage)
    {
        var builder = new BodyBuilder();

        // Text, regular attachments and inline resources are all placed on the builder before
        // ToMessageBody builds the MIME structure from them.
        this.AddMessageTextForMessage(builder, mailServer, outgoingEmailMessage);
        this.AddAttachmentsForMessage(builder, outgoingEmailMessage.Attachments);
        this.AddInlineAttachmentsForMessage(builder, outgoingEmailMessage.InlineAttachments);

        return builder.ToMessageBody();
    }

    /// <summary>
    /// Determines if all of the fields in the <see cref="MimeMessage"/> have a valid email address format.
    /// </summary>
    /// <param name="message">The <see cref="MimeMessage"/> to check for valid email address fields.</param>
    /// <returns><see langword="true"/> if they all have a valid email address format, <see langword="false"/>
    /// otherwise.</returns>
    private static bool DoesMimeMessageHaveValidFormatForSending(MimeMessage message) =>
        message.To.Count > 0
        && !DoAnyMailboxAddressesInMailboxAddressSetHaveAnInvalidEmailAddressFormat(message.From.Mailboxes)
        && !DoAnyMailboxAddressesInMailboxAddressSetHaveAnInvalidEmailAddressFormat(message.To.Mailboxes);

    /// <summary>
    /// Determines if any of the entries in the collection of <see cref="MailboxAddress"/> contain a value
    /// that is incorrectly formatted for sending emails.
    /// </summary>
    /// <param name="mailboxAddressCollection">The collection of <see cref="MailboxAddress"/> used to determine if any of them
    /// are incorrectly formatted.</param>
    /// <returns><see langword="true"/> if one or more email addresses is incorrectly formatted, <see langword="false"/>
    /// otherwise.</returns>
    private static bool DoAnyMailboxAddressesInMailboxAddressSetHaveAnInvalidEmailAddressFormat(IEnumerable<MailboxAddress> mailboxAddressCollection) =>
        mailboxAddressCollection.Any(addressField => !ValidationUtilities.IsEmailAddressValid(addressField.Address));

    /// <summary>
    /// Generates the SMTP outgoing email exception return information.
    /// </summary>
    /// <param name="exception">The exception raised while sending.</param>
    /// <param name="outgoingEmailMessageID">The ID of the outgoing email message.</param>
    /// <returns>The result code container describing the failure.</returns>
    private SentOutgoingEmailResultCodeContainer GetOutgoingEmailExceptionReturnInformation(Exception exception, int outgoingEmailMessageID)
    {
        var exceptionType = exception.GetType();

        string simplifiedErrorMessage;
        string errorMessage;
        SmtpResultCode smtpOperationResultCode;

        // The lookup uses the exact runtime type. A subclass of a mapped exception gets no entry
        // and falls to the general branch.
        if (ErrorDefinitions.SmtpErrorCodeMappings.TryGetValue(exceptionType, out var exceptionMappedErrors))
        {
            var exceptionMappingContainer = new ExceptionErrorCodeMappingParameterContainer(exception, exceptionMappedErrors.ExceptionErrorMessage, outgoingEmailMessageID, exceptionMappedErrors.SmtpOperationResultCode);
            simplifiedErrorMessage = ErrorDefinitions.SmtpErrorCodeMappings[exceptionType].ExceptionErrorCodeMappingParameterFunction.Invoke(exceptionMappingContainer);
            errorMessage = ErrorDefinitions.SmtpErrorCodeMappings[exceptionType].ExceptionErrorMessage;
            smtpOperationResultCode = ErrorDefinitions.SmtpErrorCodeMappings[exceptionType].SmtpOperationResultCode;
        }
        else
        {
            smtpOperationResultCode = SmtpResultCode.GeneralException;
            // Without a mapping, both messages hold the full chain of exception messages.
            errorMessage = simplifiedErrorMessage = exception.GetAllExceptionMessages();
        }

        // This falls back to the exception's own message when the mapping function returned null.
        this._logger.LogError(exception, "{0} - {1}", this._siteToProcess.Name, simplifiedErrorMessage ?? exception.Message);

        return new SentOutgoingEmailResultCodeContainer(outgoingEmailMessageID, smtpOperationResultCode, simplifiedErrorMessage, errorMessage);
    }
}
