/*
 * Builds the message processor's service container exactly as the program configures it, then
 * replaces its data and directory boundaries with NSubstitute fakes that tests can drive and
 * observe. The constructor sets the happy-path answers: an issue label, outgoing mail enabled,
 * Jane found by email, issue 42 saved and existing, and access granted. Tests adjust these answers
 * or Mailbox before calling Resolve. Each Resolve builds a new provider, but the substitutes are
 * shared by every Resolve on the same context, so calls made through a resolved service can be
 * checked on the properties afterwards.
 */
using Microsoft.Extensions.DependencyInjection;
using NSubstitute;
using Obverel.Services.Email.Incoming.MessageProcessor;
using Obverel.Domain.Business.ActiveDirectory.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.DataAccess.Models.Legacy.Users;
using Obverel.Domain.DataAccess.Repository.IdentityManagement.Interfaces;
using Obverel.Domain.DataAccess.Repository.Legacy.Email.Interfaces;
using Obverel.Services.Email.Incoming.Common;
using Obverel.Services.Email.Incoming.Common.Configuration;
using Obverel.Services.Email.Incoming.MessageProcessor.BlockedAttachments;
using Obverel.Services.Email.Incoming.MessageProcessor.MessageToken;
using Obverel.Services.Email.Incoming.MessageProcessor.Repositories.Interfaces;
using DataAccess = Obverel.Domain.DataAccess.Repository.Interfaces;

namespace Obverel.MessageProcessor.Tests;

/// <summary>
/// The program's own container, with the database and the LDAP directory faked. The licence cannot be read without a key and
/// the database, so its permission answers come from a stand-in that grants nothing.
/// </summary>
internal sealed class ProcessorTestContext
{
    /// <summary>
    /// A static user that tests send mail from by default; the constructor makes both her email
    /// lookup and the issues' CreatedBy point at her.
    /// </summary>
    public static readonly IemUser Jane = new("jdoe", "jane@example.com", true, true, 1, "");

    public IIssueRepository Issues { get; } = Substitute.For<IIssueRepository>();
    public IParametersRepository Parameters { get; } = Substitute.For<IParametersRepository>();
    public IUserRepository Users { get; } = Substitute.For<IUserRepository>();
    public IMailboxRepository Mailboxes { get; } = Substitute.For<IMailboxRepository>();
    public ITokenDefinitionRepository TokenDefinitions { get; } = Substitute.For<ITokenDefinitionRepository>();
    public IBlockedAttachmentsRepository BlockedAttachments { get; } = Substitute.For<IBlockedAttachmentsRepository>();
    public IFileSystemInteractor Files { get; } = Substitute.For<IFileSystemInteractor>();
    public IOutgoingEmailQueueRepository OutgoingEmails { get; } = Substitute.For<IOutgoingEmailQueueRepository>();
    public ILocationRepository Locations { get; } = Substitute.For<ILocationRepository>();
    public IQuickPickRepository QuickPicks { get; } = Substitute.For<IQuickPickRepository>();
    /// <summary>
    /// No answers are configured on the licence substitute, so its calls return NSubstitute's
    /// automatic values, such as false for yes/no checks.
    /// </summary>
    private readonly IApplicationLicenseInteractor _licence = Substitute.For<IApplicationLicenseInteractor>();
    /// <summary>
    /// The mailbox lookup reads this property through a lambda on each call, so assigning a new
    /// Mailbox after construction changes what later lookups return.
    /// </summary>
    public MailboxSettings Mailbox { get; set; } = new(null, null, false, false, userName: "help@example.com");

    /// <summary>
    /// These remaining interfaces only need to exist for the container to build, and each gets a
    /// bare substitute in Resolve. The DataAccess alias keeps that IUserRepository apart from the
    /// email one registered as Users.
    /// </summary>
    private static readonly Type[] _otherBoundaries =
    [
        typeof(IIssueEmailDistributionRepository), typeof(IIssueTypeRepository), typeof(IPriorityRepository),
        typeof(IOrganizationRepository), typeof(ISlaRepository), typeof(ISubStatusRepository),
        typeof(ISurveyRepository), typeof(IUserDefinedFieldRepository), typeof(ICustomScreenRepository),
        typeof(IIemExcludeTextRepository), typeof(IQueueRepository), typeof(ILicensingRepository), typeof(DataAccess.IUserRepository),
        typeof(IUserSpecificationSetGeneratorDispatcher), typeof(IUserSpecificationSetImportDispatcher), typeof(ILdapSettingsRepository)
    ];

    public ProcessorTestContext()
    {
        Parameters.GetIssueLabel().Returns("Issue");
        Parameters.IsOutgoingEmailEnabled().Returns(true);
        Users.GetByEmailAddressContains(Jane.EmailAddress).Returns([Jane]);
        Mailboxes.GetMailboxSettingsById(Arg.Any<int>()).Returns(_ => Mailbox);
        // A saved issue gets number 42, and ExistingIssue(42) makes that same issue readable as
        // open and created by Jane.
        Issues.SaveIssue(Arg.Any<NewIssue>()).Returns(42);
        ExistingIssue(42);
        Issues.DoesUserHaveAccessToIssue(Arg.Any<string>(), Arg.Any<int>()).Returns(true);
    }

    /// <summary>
    /// Each QueueItem gets a new Guid, configuration id 1, an empty recipient list and, when none
    /// are passed, no attachments.
    /// </summary>
    public static QueueItem Mail(string subject, string content = "Hello", bool isHtml = false, string author = "jane@example.com",
        IEnumerable<Attachment> attachments = null) =>
        new(Guid.NewGuid(), 1, content, isHtml, subject, author, "Jane Doe", [], attachments ?? []);

    /// <summary>
    /// Calling this again with another number configures another readable issue; numbers that were
    /// never configured get the substitute's automatic value.
    /// </summary>
    public void ExistingIssue(int issueNbr) =>
        Issues.GetExistingIssueByIssueId(issueNbr).Returns(new ExistingIssue { IssueNbr = issueNbr, Status = IssueStatus.Open, CreatedBy = Jane.Id });

    public void Tokens(params TokenDefinition[] definitions) => TokenDefinitions.GetTokenDefinitions().Returns(definitions.ToList());

    public T Resolve<T>()
    {
        // The program's own registrations are built from a configuration file name and the temp
        // folder as its arguments.
        var services = Program.ConfigureServices(ServiceConfiguration.BuildFromArguments(["no-site.config", Path.GetTempPath()]));
        // These singletons are added after the program's own registrations. The last registration
        // of a service wins when one instance is resolved, so they replace the program's versions.
        services.AddSingleton(Issues).AddSingleton(Parameters).AddSingleton(Users).AddSingleton(Mailboxes).AddSingleton(TokenDefinitions)
            .AddSingleton(BlockedAttachments).AddSingleton(Files).AddSingleton(OutgoingEmails).AddSingleton(Locations).AddSingleton(QuickPicks).AddSingleton(_licence);
        foreach (var boundary in _otherBoundaries)
            services.AddSingleton(boundary, Substitute.For([boundary], []));
        // GetRequiredService throws if T, or anything T needs, cannot be resolved.
        return services.BuildServiceProvider().GetRequiredService<T>();
    }
}
