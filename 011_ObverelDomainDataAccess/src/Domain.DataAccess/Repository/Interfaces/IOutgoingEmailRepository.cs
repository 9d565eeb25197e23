using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Obverel.Domain.DataAccess.Models.OutgoingEmail;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Email.Outgoing;

namespace Obverel.Domain.DataAccess.Repository.Interfaces
{
    public interface IOutgoingEmailRepository
    {
        Task<Paged<ViewOutgoingEmailSettings>> Search(OutgoingEmailSettingsFilter filter);
        Task<int> Create(CreateOutgoingEmailSettings outgoingEmailSettings, string initiatingUserId);
        Task Update(UpdateOutgoingEmailSettings outgoingEmailSettings, string initiatingUserId);

        /// <summary>
        /// Updates the password used by the outgoing SMTP account (using the same
        /// password as incoming email, if shared).
        /// </summary>
        /// <param name="mailboxId">The mailbox/server ID.</param>
        /// <param name="passwordId">A GUID pointing to the location of the encrypted password.</param>
        /// <param name="initiatingUserId">The user issuing the request.</param>
        /// <returns>An awaitable task.</returns>
        Task UpdatePasswordId(int mailboxId, Guid passwordId, string initiatingUserId);

        Task GenerateCalendarEventReminderEmails();
        /// <summary>
        /// The sender address, display name and HTML choice are parameters here, so the caller has
        /// to supply them for every batch.
        /// </summary>
        Task<IEnumerable<EmailMessage>> RetrieveOutgoingEmailsToBeSent(
            Guid processingSessionId, 
            int countOfMessagesToProcessPerIteration,
            string mailSenderMailAddress,
            string mailSenderFromName,
            bool useHtmlEmail);
        /// <summary>
        /// The nullable mark applies to the Task itself, so callers have to check the task for null
        /// before awaiting it.
        /// </summary>
        Task<ViewOutgoingEmailSettings>? RetrieveOutgoingMailServer();
        /// <summary>
        /// This takes the SentEmailResult values produced by sending, so it follows the retrieval
        /// of the same batch.
        /// </summary>
        Task UpdateReturnCodesInDatabase(IEnumerable<SentEmailResult> sentEmailReturnCodes);
        /// <summary>
        /// The retention window is given as a whole number of days.
        /// </summary>
        Task RemoveProcessedMessagesPastDaysToRetain(int numberOfDaysToRetain);
    }
}
