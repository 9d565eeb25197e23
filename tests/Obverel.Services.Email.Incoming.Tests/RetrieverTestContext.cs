/*
 * Builds the incoming email retriever's real service container through Program.ConfigureServices,
 * then swaps its repositories, password storage, POP3 client and Graph client factory for
 * NSubstitute fakes. The constructor gives those fakes default answers. It also routes queue
 * appends and queue notifications into the Queued and Notifications lists, so tests can assert on
 * what the retriever stored or announced. A test usually builds settings with Mailbox and seeds
 * the POP3 fake with PopMailboxHolds or builds a Graph client with GraphClient. It then calls
 * ProcessorFor to get the processor that the factory picks for that mailbox.
 */
using System.Net;
using System.Text;
using MailKit;
using MailKit.Net.Pop3;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Graph;
using Microsoft.Kiota.Abstractions.Authentication;
using MimeKit;
using NSubstitute;
using Obverel.Domain.DataAccess.Models.Legacy.Users;
using Obverel.Domain.DataAccess.Repository.Legacy.Email.Interfaces;
using Obverel.Services.Email.Common.Infrastructure.Factories.Interfaces;
using Obverel.Services.Email.Common.Interactors.Interfaces;
using Obverel.Services.Email.Common.Models;
using Obverel.Services.Email.Incoming.Common;
using Obverel.Services.Email.Incoming.Common.Configuration;
using Obverel.Services.Email.Incoming.EmailRetriever;
using Obverel.Services.Email.Incoming.EmailRetriever.BlockedKeyword;
using Obverel.Services.Email.Incoming.EmailRetrieverService;

namespace Obverel.Services.Email.Incoming.Tests;

/// <summary>
/// The retriever's own container with its outer boundaries faked: the database repositories, the POP3 client
/// and the HTTP transport of the Microsoft Graph client.
/// </summary>
public class RetrieverTestContext
{
    public IQueueRepository Queue { get; } = Substitute.For<IQueueRepository>();
    public IParametersRepository Parameters { get; } = Substitute.For<IParametersRepository>();
    public IUserRepository Users { get; } = Substitute.For<IUserRepository>();
    public IOutgoingEmailQueueRepository OutgoingEmail { get; } = Substitute.For<IOutgoingEmailQueueRepository>();
    public IBlockedKeywordsRepository BlockedKeywords { get; } = Substitute.For<IBlockedKeywordsRepository>();
    public ISecurePasswordStorage Passwords { get; } = Substitute.For<ISecurePasswordStorage>();
    public IPop3Client Pop { get; } = Substitute.For<IPop3Client>();
    public List<QueueItem> Queued { get; } = new();
    public List<(string Email, string Message)> Notifications { get; } = new();
    public List<string> GraphRequests { get; } = new();

    public RetrieverTestContext()
    {
        // Every Append call adds its QueueItem to Queued; the string second argument is not kept.
        Queue.When(q => q.Append(Arg.Any<QueueItem>(), Arg.Any<string>())).Do(c => Queued.Add(c.Arg<QueueItem>()));
        Queue.GetQueueItemSummary().Returns(Enumerable.Empty<QueueItemSummary>());
        Parameters.IsAttachmentsEnabled().Returns(true);
        Parameters.IsOutgoingEmailEnabled().Returns(true);
        Users.GetEmailRecordsForUser("admin").Returns(new[] { new UserContactEmail { UserId = "admin", Email = "admin@example.test" } });
        // Stores the second and fourth arguments (indexes 1 and 3) of each notification as the
        // Email and Message pair; the other two arguments are dropped.
        OutgoingEmail.When(o => o.AddQueueNotification(Arg.Any<string>(), Arg.Any<string>(), Arg.Any<string>(), Arg.Any<string>()))
            .Do(c => Notifications.Add((c.ArgAt<string>(1), c.ArgAt<string>(3))));
        BlockedKeywords.GetAllFromAddressKeywords().Returns(Enumerable.Empty<BlockedKeyword>());
        BlockedKeywords.GetAllSubjectKeywords().Returns(Enumerable.Empty<BlockedKeyword>());
        // Any password id decrypts to "secret" with a true success flag.
        Passwords.DecryptPassword(Arg.Any<Guid>()).Returns(("secret", true));
    }

    /// <summary>
    /// Every call gives mailbox 7 with fresh Guids for the password and the Office 365 application;
    /// only serverType varies, and the factory uses it to choose the processor.
    /// </summary>
    public static MailServerRetrievalSettings Mailbox(string serverType) => new()
    {
        MailboxId = 7, ServerType = serverType, MailServer = "mail.example.test", UserId = "helpdesk@example.test",
        PasswordID = Guid.NewGuid(), NotifyUser = "admin", Office365ApplicationId = Guid.NewGuid()
    };

    public static MimeMessage Message(string from, string subject, string attachmentName)
    {
        var body = new BodyBuilder { TextBody = "Please help." };
        // Attachment content is the UTF-8 text "attached " plus its name, for example "attached
        // a.pdf".
        body.Attachments.Add(attachmentName, Encoding.UTF8.GetBytes("attached " + attachmentName));
        return new MimeMessage(new[] { MailboxAddress.Parse(from) }, new[] { MailboxAddress.Parse("helpdesk@example.test") }, subject, body.ToMessageBody());
    }

    public void PopMailboxHolds(params MimeMessage[] messages)
    {
        // Reports UIDL support, an empty authentication mechanism set and a live connection before
        // any message is served.
        Pop.Capabilities.Returns(Pop3Capabilities.UIDL);
        Pop.AuthenticationMechanisms.Returns(new HashSet<string>());
        Pop.IsConnected.Returns(true);
        // Uids are "uid0", "uid1" and so on by position, and GetMessageAsync(i) returns
        // messages[i], so each uid and its message share an index.
        Pop.GetMessageUidsAsync(Arg.Any<CancellationToken>()).Returns(messages.Select((_, i) => "uid" + i).ToList());
        for (var i = 0; i < messages.Length; i++)
        {
            Pop.GetMessageAsync(i, Arg.Any<CancellationToken>(), Arg.Any<ITransferProgress>()).Returns(messages[i]);
        }
    }

    /// <summary>Answers the Graph API requests of the given paths with the given JSON.</summary>
    public GraphServiceClient GraphClient(Dictionary<string, string> responses) =>
        new(new HttpClient(new FakeGraphHandler(responses, GraphRequests)), new AnonymousAuthenticationProvider());

    /// <summary>
    /// graphClient may stay null for POP3 mailboxes; the factory fake hands it out for any
    /// application id, including null.
    /// </summary>
    public IEmailProcessor ProcessorFor(MailServerRetrievalSettings mailbox, GraphServiceClient graphClient = null)
    {
        var graphFactory = Substitute.For<IGraphServiceClientFactory>();
        graphFactory.CreateClient(Arg.Any<Guid?>()).Returns(graphClient);
        // The fakes are registered after ConfigureServices, and GetRequiredService resolves the
        // last registration of a type, so they replace the real services; Pop is transient but
        // always returns the same substitute.
        var services = Program.ConfigureServices(ServiceConfiguration.BuildFromArguments(new[] { "none.config", Path.GetTempPath() }))
            .AddSingleton(Queue).AddSingleton(Parameters).AddSingleton(Users).AddSingleton(OutgoingEmail)
            .AddSingleton(BlockedKeywords).AddSingleton(Passwords).AddSingleton(graphFactory).AddTransient(_ => Pop)
            .BuildServiceProvider();
        return services.GetRequiredService<IEmailProcessorFactory>().GetEmailProcessorForMailbox(mailbox);
    }

    private class FakeGraphHandler(Dictionary<string, string> responses, List<string> requests) : HttpMessageHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Removing "/v1.0" makes the dictionary keys and the recorded entries plain paths; a
            // GET to /v1.0/users/x becomes "GET /users/x" in GraphRequests.
            var path = request.RequestUri!.AbsolutePath.Replace("/v1.0", "");
            requests.Add($"{request.Method} {path}");
            // Only GET requests read from responses, and a GET for an unlisted path throws
            // KeyNotFoundException; every other method gets an empty JSON object with status 200.
            var json = request.Method == HttpMethod.Get ? responses[path] : "{}";
            return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(json, Encoding.UTF8, "application/json") });
        }
    }
}
