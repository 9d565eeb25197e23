/*
 * Runs one site's outgoing send pass end to end. The real OutgoingDataOperations,
 * AttachmentsInteractor, SmtpInteractorFactory and SiteSpecificProcessInteractor are wired
 * together, while the outgoing repository, SMTP client and Graph interactor are faked. SendPass
 * writes a stored attachment file into a temporary web root, makes the repository return one
 * message per recipient string, and copies every result passed to UpdateReturnCodesInDatabase into
 * _recorded. Each test sets how the SMTP or Graph fake captures or fails a send and runs SendPass
 * with server type "smtp" or "o365". It then checks the site statistics, the built messages and
 * the recorded result codes.
 */
using MailKit;
using MailKit.Net.Smtp;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Graph.Models;
using MimeKit;
using NSubstitute;
using NSubstitute.ExceptionExtensions;
using Obverel.Domain.Business.OAuth.Interfaces;
using Obverel.Domain.Business.OutgoingEmail.Interfaces;
using Obverel.Domain.Business.OutgoingEmail.Models;
using Obverel.Domain.Common.Wrappers;
using Obverel.Domain.DataAccess.Models.OutgoingEmail;
using Obverel.Domain.DataAccess.Repository.Attachments;
using Obverel.Domain.DataAccess.Repository.Attachments.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.OAuth.Interfaces;
using Obverel.Domain.Models.Email.Outgoing;
using Obverel.Domain.SecureStorage.Interfaces;
using Site = Obverel.Services.Email.Common.Configuration.Site;
using Obverel.Services.Email.Common.Infrastructure.Factories.Interfaces;
using Obverel.Services.Email.Common.Interactors.O365.Interfaces;
using Obverel.Services.Email.Outgoing.Business.Infrastructure.Factories;
using Obverel.Services.Email.Outgoing.Business.Infrastructure.Interfaces;
using Obverel.Services.Email.Outgoing.Business.Interactors;
using Xunit;
using static Obverel.Domain.Common.Globals.Globals;

namespace Obverel.Services.Email.Outgoing.Tests;

/// <summary>
/// One site's send pass, joined as the site container joins it, with the database, the SMTP server and Graph faked.
/// </summary>
public class OutgoingSendTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new class instance for each test, so every test gets its own temporary web
    /// root, and Dispose deletes it recursively.
    /// </summary>
    private readonly string _webRoot = Directory.CreateTempSubdirectory().FullName;
    private readonly IOutgoingEmailRepository _outgoing = Substitute.For<IOutgoingEmailRepository>();
    private readonly ISmtpClient _smtp = Substitute.For<ISmtpClient>();
    private readonly IGraphApiInteractor _graph = Substitute.For<IGraphApiInteractor>();
    /// <summary>
    /// Filled by the Arg.Do hook on UpdateReturnCodesInDatabase; results from several calls
    /// accumulate here.
    /// </summary>
    private readonly List<SentEmailResult> _recorded = new();

    public void Dispose() => Directory.Delete(_webRoot, true);

    private async Task<Business.Containers.OutgoingEmailProcessingResultCodeStatisticsContainer> SendPass(string serverType, params string[] recipients)
    {
        // The file name "stored.txt" matches the FileName of the attachment record below, while
        // "report.txt" is the name the tests expect on the sent message.
        Directory.CreateDirectory(Path.Combine(_webRoot, "Attachments"));
        File.WriteAllText(Path.Combine(_webRoot, "Attachments", "stored.txt"), "report");
        // Allows up to 10 messages per iteration and 2 in parallel, so the two-message tests may
        // send in either order.
        var site = new Site { Name = "test", WebRootPath = _webRoot, IsOutgoingActive = true, CountOfOutgoingMessagesToProcessPerIterationForSite = 10, SiteProcessingMaxDegreeOfParallelism = 2 };

        _outgoing.RetrieveOutgoingMailServer().Returns(new ViewOutgoingEmailSettings { Id = 1, Server = "smtp.test", Port = 25, ServerType = serverType, SenderEmailAddress = "desk@test.com", SenderFromName = "Desk", IsActive = true, DaysToRetainAfterProcessed = 5, SenderIdentifierType = MailSenderIdentifierType.Email });
        _outgoing.RetrieveOutgoingEmailsToBeSent(default, default, default, default, default).ReturnsForAnyArgs(recipients.Select((to, i) =>
            new EmailMessage { MessageID = i + 1, ToEmailAddress = to, Subject = $"Issue {i + 1}", Body = "body", EmailSenderAddress = "desk@test.com", EmailSenderName = "Desk", SourceType = 1, SourceId = 7 }).ToList());
        _outgoing.UpdateReturnCodesInDatabase(Arg.Do<IEnumerable<SentEmailResult>>(r => _recorded.AddRange(r)));

        var parameters = Substitute.For<IParametersRepository>();
        // Processing counts as enabled only when asked for this parameter with default false; any
        // other call returns the substitute's default of false.
        parameters.GetParameterValueAsBool(ApplicationParameter.OutgoingEmailProcessingEnabled, false).Returns(true);
        var attachmentRepository = Substitute.For<IEmailAttachmentRepository>();
        // Only GetAttachments(1, 7) is configured, which matches the source of every queued
        // message, so each one gets the single stored attachment.
        attachmentRepository.GetAttachments(1, 7).Returns(new[] { new EmailAttachmentRepository.EmailAttachment { FileName = "stored.txt", OrigFileName = "report.txt" } });
        var attachments = new AttachmentsInteractor(attachmentRepository, new EmailAttachmentIOWrapper(_webRoot), new FileSystemWrapper());

        var secureStorage = Substitute.For<ISecureStorage>();
        var data = new OutgoingDataOperations(_outgoing, Substitute.For<IOAuthProviderRepository>(), site, NullLogger<OutgoingDataOperations>.Instance, secureStorage, attachments, Substitute.For<IIssueAttachmentRepository>(), parameters);
        var smtpClientFactory = Substitute.For<ISmtpClientFactory>();
        smtpClientFactory.CreateClient().Returns(_smtp);
        var graphApiFactory = Substitute.For<IGraphApiFactory>();
        graphApiFactory.GetGraphApiInteractorForApplicationId(Arg.Any<Guid?>()).Returns(_graph);
        // The SMTP client factory always returns the same _smtp fake, and the Graph factory
        // returns _graph for any application id.
        var smtpInteractors = new SmtpInteractorFactory(NullLogger<ISmtpInteractor>.Instance, graphApiFactory, secureStorage, data, Substitute.For<IOAuthProviderFactory>(), smtpClientFactory, new SemaphoreSlimWrapper(1), site);

        var process = new SiteSpecificProcessInteractor(site, data, smtpInteractors, parameters);
        // Reads the mail server settings first and passes them to the send pass, whose statistics
        // the tests check.
        return await process.RetrieveEmailSendResultsForSite(await process.RetrieveOutgoingMailServerForDatabaseConnection(), CancellationToken.None);
    }

    [Fact]
    public async Task QueuedMessagesAreSentThroughSmtpWithTheirAttachment()
    {
        var sent = new List<MimeMessage>();
        // Calling the fake with Arg.Do sets up a hook that adds every message sent later during
        // the pass to sent.
        await _smtp.SendAsync(Arg.Any<FormatOptions>(), Arg.Do<MimeMessage>(sent.Add), Arg.Any<CancellationToken>(), Arg.Any<ITransferProgress>());

        var statistics = await SendPass("smtp", "a@test.com", "b@test.com");

        Assert.Equal(2, statistics.CountOfOutgoingEmailMessagesProcessedForSiteWithSuccessfulResultCode);
        // Sorted before comparing because parallel sends can finish in any order.
        Assert.Equal(new[] { "a@test.com", "b@test.com" }, sent.Select(m => m.To.Mailboxes.Single().Address).Order());
        Assert.All(sent, m => Assert.Equal("report.txt", m.Attachments.OfType<MimePart>().Single().FileName));
        Assert.Equal(2, _recorded.Count(r => r.SmtpOperationResultCode == (int)SmtpResultCode.Success));
        // Expects one connection per message: two connects for two messages.
        await _smtp.Received(2).ConnectAsync("smtp.test", 25, Arg.Any<MailKit.Security.SecureSocketOptions>(), Arg.Any<CancellationToken>());
    }

    [Fact]
    public async Task QueuedMessagesAreSentThroughGraphWithTheirAttachment()
    {
        var sent = new List<Message>();
        await _graph.SendMessage("desk@test.com", Arg.Do<Message>(sent.Add), Arg.Any<CancellationToken>());

        var statistics = await SendPass("o365", "a@test.com", "b@test.com");

        Assert.Equal(2, statistics.CountOfOutgoingEmailMessagesProcessedForSiteWithSuccessfulResultCode);
        Assert.Equal(new[] { "a@test.com", "b@test.com" }, sent.Select(m => m.ToRecipients.Single().EmailAddress.Address).Order());
        Assert.All(sent, m => Assert.Equal("report.txt", Assert.IsType<FileAttachment>(m.Attachments.Single()).Name));
        Assert.Equal(2, _recorded.Count(r => r.SmtpOperationResultCode == (int)SmtpResultCode.Success));
    }

    [Fact]
    public async Task SmtpFailureIsMappedToItsErrorCodeAndRecorded()
    {
        // Every send throws a command exception; the pass must map it to the SmtpCommandException
        // code and keep its message text.
        _smtp.SendAsync(Arg.Any<FormatOptions>(), Arg.Any<MimeMessage>(), Arg.Any<CancellationToken>(), Arg.Any<ITransferProgress>())
            .ThrowsAsync(new SmtpCommandException(SmtpErrorCode.RecipientNotAccepted, SmtpStatusCode.MailboxUnavailable, "mailbox unavailable"));

        var statistics = await SendPass("smtp", "a@test.com");

        Assert.Equal(1, statistics.CountOfOutgoingEmailMessagesProcessedForSiteWithFailureResultCode);
        var recorded = Assert.Single(_recorded);
        Assert.Equal((int)SmtpResultCode.SmtpCommandException, recorded.SmtpOperationResultCode);
        Assert.Contains("mailbox unavailable", recorded.ErrorMessage);
    }

    [Fact]
    public async Task MessageWithEmptyRecipientIsRefused()
    {
        // An empty recipient string must be refused before sending: one failure recorded as
        // InvalidMailAddressFormat, and SendAsync is never called.
        var statistics = await SendPass("smtp", "");

        Assert.Equal(1, statistics.CountOfOutgoingEmailMessagesProcessedForSiteWithFailureResultCode);
        Assert.Equal((int)SmtpResultCode.InvalidMailAddressFormat, Assert.Single(_recorded).SmtpOperationResultCode);
        await _smtp.DidNotReceiveWithAnyArgs().SendAsync(default, default(MimeMessage), default, default);
    }

    [Fact]
    public async Task RecipientListWithTrailingSeparatorIsSentThroughSmtp()
    {
        var sent = new List<MimeMessage>();
        await _smtp.SendAsync(Arg.Any<FormatOptions>(), Arg.Do<MimeMessage>(sent.Add), Arg.Any<CancellationToken>(), Arg.Any<ITransferProgress>());

        // A trailing ";" must not produce an empty recipient; the single message goes to exactly
        // one mailbox.
        var statistics = await SendPass("smtp", "a@test.com;");

        Assert.Equal(1, statistics.CountOfOutgoingEmailMessagesProcessedForSiteWithSuccessfulResultCode);
        Assert.Equal("a@test.com", Assert.Single(Assert.Single(sent).To.Mailboxes).Address);
    }

    [Fact]
    public async Task RecipientListWithDoubledSeparatorIsSentThroughGraph()
    {
        var sent = new List<Message>();
        await _graph.SendMessage("desk@test.com", Arg.Do<Message>(sent.Add), Arg.Any<CancellationToken>());

        // The empty entry between ";;" is skipped, and one Graph message goes to both recipients
        // in their listed order.
        var statistics = await SendPass("o365", "a@test.com;;b@test.com");

        Assert.Equal(1, statistics.CountOfOutgoingEmailMessagesProcessedForSiteWithSuccessfulResultCode);
        Assert.Equal(new[] { "a@test.com", "b@test.com" }, Assert.Single(sent).ToRecipients.Select(r => r.EmailAddress.Address));
    }
}
