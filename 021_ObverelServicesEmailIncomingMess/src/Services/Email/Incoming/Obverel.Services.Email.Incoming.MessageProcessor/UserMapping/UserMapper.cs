/*
 * Resolves an incoming queue item's sender, and optionally its CC addresses, to IemUser records.
 * Each address is looked up in the user repository, and the results are narrowed to users with an
 * exact, trimmed, case-insensitive match on one of their delimited stored addresses. When an issue
 * number is given, a match with access to that issue is preferred; otherwise the first match is
 * used. When nothing matches, IUserImporter.HandleUserNotFound decides the outcome from mailbox
 * settings. A sender that cannot be resolved raises ExistingUserNotFoundException, while
 * unresolved CC addresses are silently dropped.
 */
using Obverel.Services.Email.Common.ExtensionMethods;
using Obverel.Services.Email.Incoming.Common;
using Obverel.Services.Email.Incoming.MessageProcessor.Exceptions;
using Obverel.Domain.DataAccess.Repository.Legacy.Email.Interfaces;
using Obverel.Services.Email.Incoming.MessageProcessor.Repositories.Interfaces;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Obverel.Domain.DataAccess.Models.Legacy.Users;

namespace Obverel.Services.Email.Incoming.MessageProcessor.UserMapping
{
    public class UserMapper : IUserMapper
    {
        /// <summary>
        /// Pairs the resolved user with whether it was newly added; users found here are always
        /// marked false, and the importer sets the flag otherwise.
        /// </summary>
        public class MappedUser
        {
            public IemUser IemUser { get; }
            public bool AddedToDatabaseDuringMapping { get; }

            public MappedUser(IemUser iemUser, bool addedToDatabaseDuringMapping)
            {
                IemUser = iemUser;
                AddedToDatabaseDuringMapping = addedToDatabaseDuringMapping;
            }
        }

        /// <summary>
        /// A stored EmailAddress may hold several addresses separated by ";" or ",".
        /// </summary>
        private static readonly Regex _emailAddressDelimiterPattern = new Regex("[;,]", RegexOptions.Compiled);

        private readonly IUserRepository _userRepository;
        private readonly IIssueRepository _issueRepository;
        private readonly ILogger<UserMapper> _logger;
        private readonly IUserImporter _userImporter;

        /// <summary>
        /// CC settings are converted to this enum through an int cast, so these numeric values must
        /// match that setting's values.
        /// </summary>
        public enum UserMappingType
        {
            ExistingOnly = 1, Template = 2, Defaults = 3, SubmitAs = 4
        }

        /// <summary>
        /// Role labels passed to the importer for the user being mapped.
        /// </summary>
        public static class UserType
        {
            public const string Submitter = "Email Sender";
            public const string Cc = "CC";
        }

        public UserMapper(IUserRepository userRepository, IIssueRepository issueRepository, ILogger<UserMapper> logger, IUserImporter userImporter)
        {
            _logger = logger;
            _logger.LogEntry();

            _userRepository = userRepository ?? throw new ArgumentNullException(nameof(userRepository));
            _issueRepository = issueRepository ?? throw new ArgumentNullException(nameof(issueRepository));
            _userImporter = userImporter;

            _logger.LogExit();
        }

        public async Task<MappedUser> MapQueueItemToSubmittingUser(QueueItem queueItem, MailboxSettings mailboxSettings, int? issueNbr = null)
        {
            _logger.LogEntry();
            _logger.LogIncomingValues((queueItem, mailboxSettings, issueNbr));

            VerifyParametersNotNull(queueItem, mailboxSettings);

            var emailAddress = queueItem.Author;
            var possibleUsers = await _userRepository.GetByEmailAddressContains(emailAddress);
            // The repository results are narrowed so only exact address matches remain.
            var foundUsers = possibleUsers
                .Where(user => DoesUserHaveEmailAddress(user, emailAddress))
                .ToList();

            // A user who can see the given issue wins; otherwise the first exact match is used.
            var mappedUser = await GetFirstUserWithIssueVisibility(foundUsers, issueNbr) ??
                             foundUsers.FirstOrDefault();

            var userToReturn = mappedUser != null
                ? new MappedUser(mappedUser, false)
                : await HandleSubmittingUserNotFound(queueItem, mailboxSettings);

            // The importer can return a result with no user, for example under the
            // existing-users-only mapping, which fails the sender mapping here.
            if (userToReturn.IemUser == null)
            {
                throw new ExistingUserNotFoundException($"No Obverel user can be found/created for the submitting user: {emailAddress}");
            }

            _logger.LogOutgoingValues(userToReturn);

            _logger.LogExit();

            return userToReturn;
        }

        public async Task<IList<MappedUser>> MapQueueItemToCcUsers(QueueItem queueItem, MailboxSettings mailboxSettings, int? issueNbr = null)
        {
            _logger.LogEntry();
            _logger.LogIncomingValues((queueItem, mailboxSettings, issueNbr));

            VerifyParametersNotNull(queueItem, mailboxSettings);

            // Stays empty when the mailbox does not include CC users.
            IList<MappedUser> mappedUsers = Enumerable.Empty<MappedUser>().ToList();

            if (mailboxSettings.ShouldIncludeCcUsersOnDistributionList)
            {
                mappedUsers = await MapCcEmailAddressesToUsers(queueItem, mailboxSettings, issueNbr);
            }

            _logger.LogOutgoingValues(mappedUsers);

            _logger.LogExit();

            return mappedUsers;
        }

        private async Task<IemUser> GetFirstUserWithIssueVisibility(IEnumerable<IemUser> users, int? issueNbr)
        {
            // Returns null when there is no issue number, so callers fall back to the first match.
            return issueNbr != null
                ? await users.FirstOrDefaultAsync(async user => await _issueRepository.DoesUserHaveAccessToIssue(user.Id, issueNbr.Value))
                : null;
        }

        private async Task<IList<MappedUser>> MapCcEmailAddressesToUsers(QueueItem queueItem, MailboxSettings mailboxSettings, int? issueNbr)
        {
            var ccUsers = await queueItem.CcEmailAddresses.SelectAsync(email => MapCcEmailAddressToUser(mailboxSettings, email.Address, email.Name, issueNbr));
            // Removes CC addresses that could be neither found nor created.
            return ccUsers.Where(u => u?.IemUser != null).ToList();
        }

        private async Task<MappedUser> MapCcEmailAddressToUser(MailboxSettings mailboxSettings, string ccEmailAddress, string ccEmailName, int? issueNbr)
        {
            var possibleUsers = await _userRepository.GetByEmailAddressContains(ccEmailAddress);
            var foundUsers = possibleUsers
                .Where(user => DoesUserHaveEmailAddress(user, ccEmailAddress))
                .ToList();

            var mappedUser = await GetFirstUserWithIssueVisibility(foundUsers, issueNbr) ??
                             foundUsers.FirstOrDefault();

            if (mappedUser != null)
            {
                return new MappedUser(mappedUser, false);
            }

            // CC mapping passes no submit-as user and uses the CC-specific template, organization,
            // location and domain settings.
            return await _userImporter.HandleUserNotFound(
                ccEmailAddress,
                ccEmailName,
                (UserMappingType)(int)mailboxSettings.CcUserMappingType,
                mailboxSettings.ShouldSendNewCcUsersEmail,
                "",
                mailboxSettings.CcTemplateUserId,
                mailboxSettings.CcDefaultOrganizationId,
                mailboxSettings.CcDefaultLocationId,
                mailboxSettings.CcDetermineDomain,
                UserType.Cc);
        }

        private async Task<MappedUser> HandleSubmittingUserNotFound(QueueItem item, MailboxSettings mailboxSettings)
        {
            return await _userImporter.HandleUserNotFound(
                item.Author,
                item.AuthorName,
                GetMappingTypeForSubmitAsUser(mailboxSettings),
                mailboxSettings.ShouldSendUserCredentials,
                mailboxSettings.SubmitAsUserId,
                mailboxSettings.CreateUserFromTemplateId,
                mailboxSettings.DefaultOrganizationId,
                mailboxSettings.DefaultLocationId,
                mailboxSettings.DetermineDomain,
                UserType.Submitter);
        }

        /// <summary>
        /// The checks run in priority order. The existing-only flag beats a submit-as user, which
        /// beats a template, which beats a default organization above zero. If none applies,
        /// existing-only is used. With both a submit-as id and a template id set, SubmitAs is
        /// chosen.
        /// </summary>
        private static UserMappingType GetMappingTypeForSubmitAsUser(MailboxSettings mailboxSettings)
        {
            if (mailboxSettings.ExistingUsersOnly)
                return UserMappingType.ExistingOnly;
            if (!string.IsNullOrEmpty(mailboxSettings.SubmitAsUserId))
                return UserMappingType.SubmitAs;
            if (!string.IsNullOrEmpty(mailboxSettings.CreateUserFromTemplateId))
                return UserMappingType.Template;
            if (mailboxSettings.DefaultOrganizationId > 0)
                return UserMappingType.Defaults;

            return UserMappingType.ExistingOnly;
        }

        private void VerifyParametersNotNull(QueueItem queueItem, MailboxSettings mailboxSettings)
        {
            if (queueItem == null)
            {
                throw new ArgumentNullException(nameof(queueItem));
            }
            // A null mailbox is logged and reported as an ArgumentException instead of a
            // null-argument error.
            if (mailboxSettings == null)
            {
                _logger.LogError("Value of mailbox was null when processing queueItem");
                throw new ArgumentException("Unable to determine mailbox.  The mailbox was likely deleted.");
            }
        }

        private static bool DoesUserHaveEmailAddress(IemUser iemUser, string emailAddress)
        {
            var trimmedEmailAddress = emailAddress.Trim();
            var addressesInUser = _emailAddressDelimiterPattern.Split(iemUser.EmailAddress);
            return addressesInUser.Any(userEmailAddress => trimmedEmailAddress.Equals(userEmailAddress.Trim(), StringComparison.InvariantCultureIgnoreCase));
        }
    }
}
