/*
 * Runs the incoming-email message processor from the test context's container against substitute
 * repositories, one mail per test, and checks which repository calls each kind of mail leads to.
 * The tests cover new issues versus notes, tokens, quick picks, sender mapping, attachments, HTML
 * replies and the error notification, and two of them build a survey sender and a name parser
 * directly.
 */
using System.Security.Cryptography;
using System.Text;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using NSubstitute;
using Obverel.Services.Email.Incoming.MessageProcessor;
using Obverel.Domain.DataAccess.Models.Legacy.Users;
using Obverel.Services.Email.Incoming.Common;
using Obverel.Services.Email.Incoming.Common.Configuration;
using Obverel.Services.Email.Incoming.MessageProcessor.EmailNotifications;
using Obverel.Services.Email.Incoming.MessageProcessor.MessageToken;
using Obverel.Services.Email.Incoming.MessageProcessor.Repositories;
using Obverel.Services.Email.Incoming.MessageProcessor.Repositories.Interfaces;
using Obverel.Services.Email.Incoming.Tests.MessageProcessor.UserMapping;
using Xunit;
using static Obverel.MessageProcessor.Tests.ProcessorTestContext;

namespace Obverel.MessageProcessor.Tests;

public class MessageProcessorTests
{
    /// <summary>
    /// xUnit makes a new class instance for each test, so substitutes set up in one test never
    /// reach another.
    /// </summary>
    private readonly ProcessorTestContext _context = new();

    private Task<(string resultMessage, int issueNbr)> Process(QueueItem mail) =>
        _context.Resolve<IMessageProcessor>().ProcessSingleMessage(mail);

    /// <summary>
    /// Builds the service's own registrations, not the context's, with validation on, so this test
    /// fails if a dependency cannot be resolved or a scoped service is taken from the root
    /// provider.
    /// </summary>
    [Fact]
    public void ProgramsOwnContainerBuilds() =>
        Program.ConfigureServices(ServiceConfiguration.BuildFromArguments(["no-site.config", Path.GetTempPath()]))
            .BuildServiceProvider(new ServiceProviderOptions { ValidateOnBuild = true, ValidateScopes = true }).Dispose();

    [Fact]
    public async Task NewSubjectBecomesNewIssue()
    {
        var (message, issueNbr) = await Process(Mail("Printer is on fire"));

        Assert.Equal(42, issueNbr);
        Assert.Contains("Created #", message);
        await _context.Issues.Received(1).SaveIssue(Arg.Is<NewIssue>(i => i.Subject == "Printer is on fire" && i.SubmittedBy.Id == Jane.Id));
    }

    [Fact]
    public async Task NewSubjectNamingAnIssueNumberBecomesNewIssue()
    {
        // Issue 1234 exists, yet a subject without a reply prefix still opens a new issue, so the
        // number alone is not enough to add a note.
        _context.ExistingIssue(1234);

        var (message, issueNbr) = await Process(Mail("Question about Issue #1234"));

        Assert.Equal(42, issueNbr);
        Assert.Contains("Created #", message);
        await _context.Issues.DidNotReceive().SaveNoteForIssue(Arg.Any<Note>(), Arg.Any<ExistingIssue>(), Arg.Any<bool>());
    }

    [Fact]
    public async Task ReplyWithIssueNumberBecomesNoteOnIt()
    {
        _context.ExistingIssue(7);

        // The reply prefix plus the issue number turns the body into a note on issue 7, saved with
        // false as its third argument, and no new issue is made.
        var (message, issueNbr) = await Process(Mail("RE: Issue #7 Printer is on fire", "It still burns"));

        Assert.Equal(7, issueNbr);
        Assert.Contains("Note added to #", message);
        await _context.Issues.Received(1).SaveNoteForIssue(Arg.Is<Note>(n => n.Text.Contains("It still burns")), Arg.Is<ExistingIssue>(i => i.IssueNbr == 7), false);
        await _context.Issues.DidNotReceive().SaveIssue(Arg.Any<NewIssue>());
    }

    [Fact]
    public async Task CloseTokenWithoutTheClosePermissionLeavesTheIssueOpen()
    {
        // Nothing here grants the close permission, so the [[close]] token must be ignored while
        // the reply is still saved as a note.
        _context.ExistingIssue(7);
        _context.Tokens(new TokenDefinition("close", TokenAction.CloseIssue));

        await Process(Mail("RE: Issue #7", "Done, thanks [[close]]"));

        await _context.Issues.Received(1).SaveNoteForIssue(Arg.Any<Note>(), Arg.Is<ExistingIssue>(i => i.IssueNbr == 7), Arg.Any<bool>());
        await _context.Issues.DidNotReceive().Close(Arg.Any<string>(), Arg.Any<int>(), Arg.Any<int?>());
    }

    [Fact]
    public async Task TokenSetsAField()
    {
        // With locations on and HQ mapped to location 5, the [[location:HQ]] token in the body
        // must set 5 on the new issue.
        _context.Tokens(new TokenDefinition("location", TokenAction.LocationId));
        _context.Parameters.AreLocationsEnabled().Returns(true);
        _context.Locations.FindById("HQ").Returns(new Location(5, "HQ", "Head office"));

        await Process(Mail("Printer is on fire", "[[location:HQ]]"));

        await _context.Issues.Received(1).SaveIssue(Arg.Is<NewIssue>(i => i.LocationIid == 5));
    }

    [Fact]
    public async Task QuickPickNameInsideALongerWordIsNotAWholeWordMatch()
    {
        _context.Mailbox = new(null, null, false, true, userName: "help@example.com");
        _context.QuickPicks.GetAllIdsAndNames().Returns([new QuickPickIdAndName(3, "Print")]);
        // Quick pick 3 can be fully loaded, so a match of "Print" inside "Printer" would put it on
        // the issue; the assertion shows only whole words match.
        _context.QuickPicks.GetById(3).Returns(new QuickPick(3, "Print", null, null, null, 9, null, null, null, null, null, null, null, null, null, null, null));

        await Process(Mail("Printer is on fire"));

        await _context.Issues.Received(1).SaveIssue(Arg.Is<NewIssue>(i => i.QuickPickId != 3));
    }

    [Fact]
    public async Task UnknownSenderIsMappedToTheMailboxSubmitAsUser()
    {
        // The sender is no known user, so the issue is filed as the mailbox's submit-as user, with
        // the stranger's address kept in the description.
        _context.Mailbox = new(null, null, false, false, submitAsUserId: "helpdesk", userName: "help@example.com");
        _context.Users.GetByUserId("helpdesk").Returns(new IemUser("helpdesk", "help@example.com", true, true, 1, ""));

        await Process(Mail("Printer is on fire", author: "stranger@example.com"));

        await _context.Issues.Received(1).SaveIssue(Arg.Is<NewIssue>(i => i.SubmittedBy.Id == "helpdesk" && i.Description.Contains("stranger@example.com")));
    }

    [Fact]
    public async Task ClosedIssueMatchingNoSurveyRuleCountsForNoSurvey()
    {
        // The only survey rule is limited to class 5, and none of the values passed for the closed
        // issue is 5, so no close count may be updated.
        var surveys = Substitute.For<ISurveyRepository>();
        var otherClassRule = new SurveyRule(3, 0, 1, classId: 5, issueTypeId: 0, subStatusId: 0);
        surveys.GetRules().Returns([otherClassRule]);
        surveys.GetRuleBySurveyId(3).Returns(otherClassRule);

        await new SurveySender(NullLogger<SurveySender>.Instance, surveys, _context.Parameters).SendSurveyInviteIfNeeded(7, 1, 2, null, Jane.Id);

        await surveys.DidNotReceive().UpdateCloseCount(Arg.Any<int>(), Arg.Any<int>());
    }

    [Fact]
    public void NamesOfNewUsersAreParsedFromTheSenderName()
    {
        var parser = new NameParser(_context.Parameters);

        // Both "Last, First" and "First Last" give Jane and Doe; a blank sender name falls back to
        // the address for both parts.
        Assert.Equal(("Jane", "Doe", NameParser.ParseMethod.ParsedName), parser.ParseName("Doe, Jane", "jane@example.com"));
        Assert.Equal(("Jane", "Doe", NameParser.ParseMethod.ParsedName), parser.ParseName("Jane Doe", "jane@example.com"));
        Assert.Equal(("jane@example.com", "jane@example.com", NameParser.ParseMethod.UseEmailAddress), parser.ParseName(" ", "jane@example.com"));
    }

    [Fact]
    public async Task BlockedAttachmentIsDropped()
    {
        var queueId = Guid.NewGuid();
        var good = new Attachment(Guid.NewGuid(), queueId, "notes.txt", 5);
        var blocked = new Attachment(Guid.NewGuid(), queueId, "virus.txt", 5);
        // The callback makes a fresh stream on every call, so a second read never gets one already
        // consumed.
        _context.Files.GetAttachmentDataStream(queueId, good.Id).Returns(_ => new MemoryStream(Encoding.ASCII.GetBytes("notes")));
        _context.Files.GetAttachmentDataStream(queueId, blocked.Id).Returns(_ => new MemoryStream(Encoding.ASCII.GetBytes("virus")));
        // The block list holds the hex SHA-256 of the content "virus", so the attachment is
        // blocked by what it contains, not its name.
        _context.BlockedAttachments.GetBlockedAttachmentHashes().Returns([Convert.ToHexString(SHA256.HashData(Encoding.ASCII.GetBytes("virus")))]);

        await Process(Mail("Printer is on fire", attachments: [good, blocked]));

        await _context.Issues.Received(1).MapAttachmentToIssue(42, Jane.Id, good);
        await _context.Issues.DidNotReceive().MapAttachmentToIssue(Arg.Any<int>(), Arg.Any<string>(), blocked);
    }

    [Fact]
    public async Task HtmlReplyIsSavedAsTextWithoutTheQuotedMessage()
    {
        _context.ExistingIssue(7);

        // Tags must be stripped and everything from the Original Message separator on dropped,
        // leaving only the new text.
        await Process(Mail("RE: Issue #7", "<p>Fixed <b>now</b></p><p>-----Original Message-----</p><p>Printer is on fire</p>", isHtml: true));

        await _context.Issues.Received(1).SaveNoteForIssue(
            Arg.Is<Note>(n => n.Text.Contains("Fixed now") && !n.Text.Contains("Printer is on fire") && !n.Text.Contains("<p>")),
            Arg.Any<ExistingIssue>(), Arg.Any<bool>());
    }

    [Fact]
    public async Task SenderWithoutPermissionGetsTheErrorNotification()
    {
        _context.ExistingIssue(7);
        _context.Issues.DoesUserHaveAccessToIssue(Jane.Id, 7).Returns(false);
        _context.Mailboxes.GetNotifyUserForMailbox(1).Returns("admin");
        _context.Users.GetEmailRecordsForUser("admin").Returns([new UserContactEmail { UserId = "admin", Email = "admin@example.com" }]);
        var mail = Mail("RE: Issue #7", "Let me in");

        // Lacking access makes processing throw; the test hands the message to the error notifier,
        // which must mail the mailbox's notify user at their recorded address.
        var error = await Assert.ThrowsAnyAsync<Exception>(() => Process(mail));
        await _context.Resolve<IQueueItemErrorNotifier>().SendErrorForQueueItem(error.Message, mail);

        await _context.Issues.DidNotReceive().SaveNoteForIssue(Arg.Any<Note>(), Arg.Any<ExistingIssue>(), Arg.Any<bool>());
        await _context.OutgoingEmails.Received(1).AddQueueNotification("admin", "admin@example.com", "Unable to process incoming email.",
            Arg.Is<string>(body => body.Contains("does not have permission")));
    }
}
