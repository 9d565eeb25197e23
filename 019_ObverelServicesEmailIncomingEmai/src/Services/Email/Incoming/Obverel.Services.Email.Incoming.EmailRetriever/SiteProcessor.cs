/*
 * Runs one retrieval pass over every configured mailbox when the incoming email feature is
 * enabled. The public ProcessAllMailboxes loads all mailboxes, keeps those that pass
 * IsValidMailbox, then processes the kept ones one after another through a processor from the
 * factory, adding up the email counts each returns. Exceptions during processing are caught per
 * mailbox in ProcessEmails and logged. Except when no email is found, they are also sent to the
 * error notifier, and that mailbox counts as 0 emails. A final debug line reports counts, elapsed
 * time and throughput.
 */
#region

using System.Diagnostics;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.DataAccess.Repository.Legacy.Email.Interfaces;
using Obverel.Services.Email.Common;
using Obverel.Services.Email.Common.Exceptions;
using Obverel.Services.Email.Common.Interactors.Interfaces;
using Obverel.Services.Email.Common.Models;
using Microsoft.Extensions.Logging;
using Obverel.Services.Email.Incoming.EmailRetriever.Retrievers.Pop;
using Obverel.Services.Email.Common.ExtensionMethods;
using System.Linq;

#endregion

namespace Obverel.Services.Email.Incoming.EmailRetriever;

public class SiteProcessor
{
    private readonly IMailboxConnectionSettingsRepository
        _mailboxRepository;

    private readonly IEmailProcessorFactory _emailProcessorFactory;
    private readonly IParametersRepository _parameterRepository;
    private readonly IMailboxErrorNotifier _mailboxErrorNotifier;
    private readonly IUserRepository _userRepository;
    private readonly ILogger<SiteProcessor> _logger;
    private readonly ILicenseComplianceDetailsInteractor _licensingRepository;

    public SiteProcessor(
        IMailboxConnectionSettingsRepository mailboxRepository,
        IEmailProcessorFactory emailProcessorFactory,
        IParametersRepository parametersRepository,
        IMailboxErrorNotifier mailboxErrorNotifier,
        IUserRepository userRepository,
        ILicenseComplianceDetailsInteractor licensingRepository,
        ILogger<SiteProcessor> logger)
    {
        // The logger is assigned before the argument checks so LogEntry can run first; it is the
        // one dependency not checked for null.
        _logger = logger;
        _logger.LogEntry();
        _mailboxRepository =
            mailboxRepository ?? throw new ArgumentNullException(nameof(mailboxRepository));
        _emailProcessorFactory = emailProcessorFactory ??
                                 throw new ArgumentNullException(nameof(emailProcessorFactory));
        _parameterRepository = parametersRepository ??
                               throw new ArgumentNullException(nameof(parametersRepository));
        _mailboxErrorNotifier = mailboxErrorNotifier ??
                                throw new ArgumentNullException(nameof(mailboxErrorNotifier));
        _userRepository = userRepository ?? throw new ArgumentNullException(nameof(userRepository));
        _licensingRepository = licensingRepository ??
                               throw new ArgumentNullException(nameof(licensingRepository));

        _logger.LogExit();
    }

    public async Task ProcessAllMailboxes()
    {
        // When the feature is off, nothing is loaded or validated and no timing line is written.
        if (!await _parameterRepository.IsIncomingEmailEnabled())
        {
            _logger.LogInformation(
                "The Email Retriever did not run because the Incoming Email feature was disabled");
            return;
        }

        var siteProcessingStopWatch = Stopwatch.StartNew();

        var availableMailboxes = await GetAvailableMailboxes();
        // Both counts come from the private overload; mailboxCount is the number of mailboxes that
        // passed validation, including those whose processing then failed.
        var (mailboxCount, emailCount) = await ProcessAllMailboxes(availableMailboxes);

        siteProcessingStopWatch.Stop();
        // The rate divides an int by a double of seconds, so it is floating-point; a 3-email pass
        // taking 1.5 seconds logs 2.0 emails/second.
        _logger.LogDebug(
            "Retrieved {emailCount} email(s) from {mailboxCount} mailbox(es) in {siteProcessingTime:s\\.f} seconds -- {singleEmailProcessingTime:F1} emails/second",
            emailCount,
            mailboxCount,
            siteProcessingStopWatch.Elapsed,
            emailCount / siteProcessingStopWatch.Elapsed.TotalSeconds);
    }

    /// <summary>
    /// Mailboxes are validated sequentially, each awaiting its own checks, and the repository's
    /// order is kept.
    /// </summary>
    private async Task<List<MailServerRetrievalSettings>> GetAvailableMailboxes()
    {
        IList<MailServerRetrievalSettings> activeMailboxes =
            new List<MailServerRetrievalSettings>();
        var mailboxes = await _mailboxRepository.GetAllMailboxes();

        foreach (var mailbox in mailboxes)
            if (await IsValidMailbox(mailbox))
                activeMailboxes.Add(mailbox);

        // The collection expression copies the kept mailboxes into a new List to match the return
        // type.
        return [.. activeMailboxes];
    }

    /// <summary>
    /// The checks run in a fixed order and the first failure decides; every failure except the
    /// inactive case sends a notification naming that mailbox. Because the license check comes
    /// first and is fetched again for each mailbox, a noncompliant license rejects every mailbox,
    /// inactive ones included, and notifies for each.
    /// </summary>
    private async Task<bool> IsValidMailbox(MailServerRetrievalSettings mailbox)
    {
        if (await IsLicenseOutOfCompliance())
        {
            _logger.LogError("IEM issue processing failed. License out of compliance.");
            await _mailboxErrorNotifier.SendMailboxErrorNotification(mailbox,
                "IEM issue processing failed. License out of compliance.");

            return false;
        }

        if (mailbox.Inactive)
        {
            _logger.LogDebug("Skipped inactive mailbox (id:{mailboxId}, server:{mailboxAddress})",
                mailbox.MailboxId, mailbox.MailServer);
            return false;
        }

        if (!IsAcceptedServerType(mailbox))
        {
            _logger.LogDebug(
                "Mailbox has unsupported server type (id:{mailboxId}, server:{mailboxAddress}, server type:{serverType})",
                mailbox.MailboxId, mailbox.MailServer, mailbox.ServerType);

            await _mailboxErrorNotifier.SendMailboxErrorNotification(mailbox,
                $"The mailbox server type ({mailbox.ServerType}) is not supported.");
            return false;
        }

        // Only a group with no members fails here; a blank value or a name that is not a group
        // passes.
        if (await IsEmptyGroup(mailbox.AssignTo))
        {
            _logger.LogDebug(
                "Mailbox default assign to group ({AssignTo}) is an empty group.  Assign to groups must have at least one member.",
                mailbox.AssignTo);
            await _mailboxErrorNotifier.SendMailboxErrorNotification(mailbox,
                $"The mailbox default assign to group ({mailbox.AssignTo}) is an empty group.  Assign to groups must have at least one member.");
            return false;
        }

        // A blank template means none is configured, so the database lookup is skipped.
        if (!string.IsNullOrEmpty(mailbox.UserTemplate) &&
            !await _userRepository.TemplateExists(mailbox.UserTemplate))
        {
            _logger.LogDebug(
                "Mailbox default submitter template {UserTemplate} does not exist in the database.",
                mailbox.UserTemplate);
            await _mailboxErrorNotifier.SendMailboxErrorNotification(mailbox,
                $"The mailbox default submitter template ({mailbox.UserTemplate}) does not exist in the database.");
            return false;
        }

        return true;
    }

    private async Task<bool> IsEmptyGroup(string? assignTo)
    {
        _logger.LogTrace("Checking if {assignedToUser} is an empty group", assignTo);
        // The && chain stops early: a blank assignTo never reaches the repository, and member ids
        // are fetched only for a confirmed group.
        return !string.IsNullOrEmpty(assignTo) &&
               await _userRepository.IsGroup(assignTo) &&
               !(await _userRepository.GetGroupMemberIds(assignTo)).Any();
    }

    /// <summary>
    ///     Determines if the specified mail server is accepted
    /// </summary>
    /// <param name="mailbox">
    ///     Mailbox to check.
    /// </param>
    /// <returns>True if the server is in the list of acceptable servers</returns>
    private bool IsAcceptedServerType(MailServerRetrievalSettings mailbox)
    {
        // List.Contains uses default string equality, which is ordinal and case-sensitive, so
        // "IMAP" or a null ServerType is rejected.
        var acceptedServers = new List<string> { "imap", "pop", "exchange", "o365", "gmailimap", "gmailpop" };
        return acceptedServers.Contains(mailbox.ServerType);
    }

    private async Task<(int mailboxCount, int emailCount)>
        ProcessAllMailboxes(IList<MailServerRetrievalSettings> mailboxes)
    {
        _logger.LogDebug("Processing {mailboxCount} valid mailboxes", mailboxes.Count());

        var mailboxCount = 0;
        var emailCount = 0;
        // Mailboxes are processed one at a time, and the counter rises before processing, so a
        // mailbox whose processing fails still counts.
        foreach (MailServerRetrievalSettings mailbox in mailboxes)
        {
            mailboxCount++;

            var retrievedEmails = await ProcessSingleMailbox(mailbox);
            emailCount += retrievedEmails;
        }

        return (mailboxCount, emailCount);
    }

    private async Task<int> ProcessSingleMailbox(MailServerRetrievalSettings currentMailbox)
    {
        _logger.LogDebug("Started processing mailbox id {mailboxId}", currentMailbox.MailboxId);
        return await ProcessEmails(currentMailbox);
    }

    private async Task<bool> IsLicenseOutOfCompliance()
    {
        var complianceResult = await _licensingRepository.GetComplianceDetails();

        // HasErrors is tested first, so a failed compliance lookup counts as out of compliance and
        // Data is not read.
        return complianceResult.HasErrors || complianceResult.Data.IsOutOfCompliance;
    }

    private async Task<int> ProcessEmails(MailServerRetrievalSettings currentMailbox)
    {
        try
        {
            // The using declaration disposes the scope when the try block exits, so log lines from
            // the catch and finally blocks are written outside it.
            using var scope = _logger.BeginScope("Processing mailbox with id {mailboxId}",
                currentMailbox.MailboxId);

            var retriever =
                _emailProcessorFactory.GetEmailProcessorForMailbox(currentMailbox);

            return await retriever.ProcessEmails();
        }
        catch (NoEmailFoundException)
        {
            // An empty mailbox is logged only, with no error notification.
            _logger.LogInformation("No emails were found for mail server with id {mailboxId}",
                currentMailbox.MailboxId);
        }
        catch (MailServerAuthenticationException mailServerAuthenticationException)
        {
            // Authentication, server-not-found, unsupported-server and missing secure data
            // failures each log at information and error level and send the exception message to
            // the notifier.
            _logger.LogInformation("Unable to authenticate connection to mail server with id {mailboxId}",
                currentMailbox.MailboxId);

            _logger.LogError(mailServerAuthenticationException, mailServerAuthenticationException.Message);
            await _mailboxErrorNotifier.SendMailboxErrorNotification(currentMailbox,
                mailServerAuthenticationException.Message);
        }
        catch (ServerNotFoundException notFoundException)
        {
            _logger.LogInformation("Unable to connect to mail server with id {mailboxId}",
                currentMailbox.MailboxId);

            _logger.LogError(notFoundException, notFoundException.Message);
            await _mailboxErrorNotifier.SendMailboxErrorNotification(currentMailbox,
                notFoundException.Message);
        }
        catch (ServerNotSupportedException notSupportedException)
        {
            _logger.LogInformation("Unable to get emails from email server with id {mailboxId}",
                currentMailbox.MailboxId);

            _logger.LogError(notSupportedException, notSupportedException.Message);
            await _mailboxErrorNotifier.SendMailboxErrorNotification(currentMailbox,
                notSupportedException.Message);
        }
        catch (SecureDataNotFoundException secureDataNotFoundException)
        {
            _logger.LogInformation("Unable to decrypt password for {mailboxId}.", currentMailbox.MailboxId);
            _logger.LogError(secureDataNotFoundException, secureDataNotFoundException.Message);
            await _mailboxErrorNotifier.SendMailboxErrorNotification(currentMailbox,
                secureDataNotFoundException.Message);
        }
        catch (Exception ex)
        {
            // Any other exception is handled the same way, so an unexpected failure in one mailbox
            // reports its message and returns 0 rather than propagating to the loop.
            _logger.LogInformation("Unexpected exception while getting emails from email server with id {mailboxId}",
                currentMailbox.MailboxId);
            _logger.LogError(ex, ex.Message);
            await _mailboxErrorNotifier.SendMailboxErrorNotification(currentMailbox, ex.Message);
        }
        finally
        {
            _logger.LogDebug("Finished processing mailbox id {mailboxId}", currentMailbox.MailboxId);
        }

        // Reached only after a catch block, so any handled failure counts as 0 emails in the
        // totals.
        return 0;
    }
}
