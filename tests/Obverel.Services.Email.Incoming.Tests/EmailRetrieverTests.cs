/*
 * End-to-end tests of the incoming email retriever, run through RetrieverTestContext. Mailbox
 * content or scripted Graph HTTP responses go in. What comes out is checked: the items appended to
 * the queue, the notifications sent and the calls made on the mail client. Each test sets up the
 * content first, then builds a processor for a mailbox configuration and runs ProcessEmails once.
 * The cases cover attachment extraction, blocked keywords and mail loops, and a mailbox whose
 * password cannot be decrypted.
 */
using System.Text;
using MailKit;
using MimeKit;
using NSubstitute;
using Obverel.Services.Email.Common.Exceptions;
using Obverel.Services.Email.Incoming.Common;
using Obverel.Services.Email.Incoming.EmailRetriever.BlockedKeyword;
using Xunit;

namespace Obverel.Services.Email.Incoming.Tests;

public class EmailRetrieverTests
{
    /// <summary>
    /// xUnit creates a new class instance for each test, so every test starts with its own context
    /// and an empty queue.
    /// </summary>
    private readonly RetrieverTestContext _context = new();

    [Fact]
    public async Task Pop3MailboxWithTwoMessagesEndsInTwoQueuedItemsWithTheirAttachments()
    {
        _context.PopMailboxHolds(
            RetrieverTestContext.Message("ann@example.test", "Printer broken", "printer.txt"),
            RetrieverTestContext.Message("bob@example.test", "VPN down", "vpn.log"));

        var count = await _context.ProcessorFor(RetrieverTestContext.Mailbox("pop")).ProcessEmails();

        Assert.Equal(2, count);
        Assert.Equal(new[] { "ann@example.test", "bob@example.test" }, _context.Queued.Select(q => q.Author));
        // Every queued item must carry SourceSpecificConfigurationId 7, taken from the mailbox
        // configuration rather than from the message.
        Assert.All(_context.Queued, q => Assert.Equal(7, q.SourceSpecificConfigurationId));
        var attachment = Assert.IsType<DataAttachment>(Assert.Single(_context.Queued[1].Attachments));
        Assert.Equal("vpn.log", attachment.Name);
        Assert.Equal("attached vpn.log", Encoding.UTF8.GetString(attachment.Data));
        // Each POP message is deleted exactly once, by its zero-based index.
        await _context.Pop.Received(1).DeleteMessageAsync(0, Arg.Any<CancellationToken>());
        await _context.Pop.Received(1).DeleteMessageAsync(1, Arg.Any<CancellationToken>());
    }

    [Fact]
    public async Task Office365MailboxWithTwoMessagesEndsInTwoQueuedItemsWithTheirAttachments()
    {
        var mailbox = RetrieverTestContext.Mailbox("o365");
        mailbox.UserId = "u1";
        var user = "/users/u1";
        // With PrincipalOrObjectId and UserId "u1", requests address /users/u1, which is why every
        // scripted response path starts with that segment.
        mailbox.MailSenderIdentifierType = Obverel.Domain.Models.Email.Outgoing.MailSenderIdentifierType.PrincipalOrObjectId;
        // Responses are keyed by request path. The inbox listing returns two ids, and each id is
        // then fetched on its own together with its attachments.
        var responses = new Dictionary<string, string> { [$"{user}/mailFolders/inbox/messages"] = """{"value":[{"id":"m1"},{"id":"m2"}]}""" };
        foreach (var id in new[] { "m1", "m2" })
        {
            // The triple-dollar raw strings keep single braces as literal JSON, while triple
            // braces interpolate the id.
            responses[$"{user}/messages/{id}"] = $$$"""{"id":"{{{id}}}","subject":"Subject {{{id}}}","body":{"contentType":"html","content":"<p>{{{id}}}</p>"},"from":{"emailAddress":{"address":"{{{id}}}@example.test","name":"Sender"}},"sentDateTime":"2024-05-01T10:00:00Z"}""";
            // contentBytes holds the id in Base64, so the second message's attachment decodes back
            // to "m2".
            responses[$"{user}/messages/{id}/attachments"] = $$$"""{"value":[{"@odata.type":"#microsoft.graph.fileAttachment","id":"a","name":"{{{id}}}.txt","contentBytes":"{{{Convert.ToBase64String(Encoding.UTF8.GetBytes(id))}}}"}]}""";
        }

        var count = await _context.ProcessorFor(mailbox, _context.GraphClient(responses)).ProcessEmails();

        Assert.Equal(2, count);
        Assert.Equal(new[] { "Subject m1", "Subject m2" }, _context.Queued.Select(q => q.Subject));
        Assert.True(_context.Queued[0].IsHtmlContent);
        var attachment = Assert.IsType<DataAttachment>(Assert.Single(_context.Queued[1].Attachments));
        Assert.Equal(("m2.txt", "m2"), (attachment.Name, Encoding.UTF8.GetString(attachment.Data)));
        // One PATCH request is expected for each of the two messages.
        Assert.Equal(2, _context.GraphRequests.Count(r => r.StartsWith("PATCH")));
    }

    [Fact]
    public async Task PartNamedOnlyByItsContentTypeIsQueuedAsAnAttachment()
    {
        // The part has no Content-Disposition filename; its name exists only as the Content-Type
        // name parameter, yet it must still be queued as scan.pdf.
        var scan = new MimePart("application", "pdf") { Content = new MimeContent(new MemoryStream(Encoding.UTF8.GetBytes("scanned"))) };
        scan.ContentType.Name = "scan.pdf";
        _context.PopMailboxHolds(new MimeMessage(new[] { MailboxAddress.Parse("ann@example.test") }, new[] { MailboxAddress.Parse("helpdesk@example.test") },
            "Scanner output", new Multipart("mixed") { new TextPart("plain") { Text = "See the scan." }, scan }));

        await _context.ProcessorFor(RetrieverTestContext.Mailbox("pop")).ProcessEmails();

        var attachment = Assert.IsType<DataAttachment>(Assert.Single(Assert.Single(_context.Queued).Attachments));
        Assert.Equal(("scan.pdf", "scanned"), (attachment.Name, Encoding.UTF8.GetString(attachment.Data)));
    }

    [Fact]
    public async Task MessagesWithBlockedKeywordOrMailLoopAreRefusedAndNotified()
    {
        var mailbox = RetrieverTestContext.Mailbox("pop");
        mailbox.LoopViolationCount = 1;
        mailbox.LoopViolationTimeInMinutes = 60;
        // The keyword is lowercase while the subject says LOTTERY, so blocking must match
        // regardless of case.
        _context.BlockedKeywords.GetAllSubjectKeywords().Returns(new[] { new BlockedKeyword("lottery", false) });
        _context.Queue.GetQueueItemSummary().Returns(new[] { new QueueItemSummary("loop@example.test", DateTime.Now.AddMinutes(-5), 7) });
        _context.PopMailboxHolds(
            RetrieverTestContext.Message("ann@example.test", "You won the LOTTERY", "a.txt"),
            RetrieverTestContext.Message("loop@example.test", "Auto reply", "b.txt"));
        var errors = new List<string>();
        // Captures the second argument of every Append, the refusal reason, in message order, so
        // errors[0] belongs to the keyword message and errors[1] to the loop message.
        _context.Queue.When(q => q.Append(Arg.Any<QueueItem>(), Arg.Any<string>())).Do(c => errors.Add(c.ArgAt<string>(1)));

        await _context.ProcessorFor(mailbox).ProcessEmails();

        Assert.Contains("blocked keyword(s): lottery", errors[0]);
        Assert.Contains("loop violation", errors[1]);
        Assert.Equal(2, _context.Notifications.Count);
        Assert.All(_context.Notifications, n => Assert.Equal("admin@example.test", n.Email));
        // The first notification must quote the blocked subject.
        Assert.Contains("You won the LOTTERY", _context.Notifications[0].Message);
    }

    [Fact]
    public async Task MailboxWhosePasswordCannotBeDecryptedIsReportedToItsNotifyUser()
    {
        _context.PopMailboxHolds(RetrieverTestContext.Message("ann@example.test", "Hello", "a.txt"));
        // A (null, false) answer means the mailbox password could not be decrypted.
        _context.Passwords.DecryptPassword(Arg.Any<Guid>()).Returns((null, false));

        // The exception leaves ProcessEmails only after the mailbox's notify user has been told,
        // and nothing gets queued.
        await Assert.ThrowsAsync<SecureDataNotFoundException>(() => _context.ProcessorFor(RetrieverTestContext.Mailbox("pop")).ProcessEmails());

        var notification = Assert.Single(_context.Notifications);
        Assert.Equal("admin@example.test", notification.Email);
        Assert.Contains("Unable to decrypt password for mailbox.", notification.Message);
        Assert.Empty(_context.Queued);
    }
}
