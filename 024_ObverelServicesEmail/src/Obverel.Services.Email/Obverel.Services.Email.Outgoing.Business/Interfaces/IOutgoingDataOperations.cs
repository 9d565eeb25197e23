/*
 * Declares the data operations behind outgoing email: fetching a per-server batch of queued
 * messages capped by a per-iteration count, fetching the server, recording send result codes,
 * finding an OAuth provider that may be absent, generating calendar reminder emails, and purging
 * old messages and attachments by day counts.
 */
using Obverel.Domain.Business.OutgoingEmail.Models;
using Obverel.Services.Email.Outgoing.Business.Containers;
namespace Obverel.Services.Email.Outgoing.Business.Interfaces;

public interface IOutgoingDataOperations
{
    Task<OutgoingEmailMessagesToBeProcessedContainer> RetrieveOutgoingEmailsToBeSent(int countOfOutgoingMessagesToProcessPerIterationForSite, OutgoingEmailServer outgoingEmailServer);
    Task<OutgoingEmailServer> RetrieveOutgoingMailServer();
    Task UpdateReturnCodesInDatabase(IEnumerable<SentOutgoingEmailResultCodeContainer> sentEmailReturnCodes);
    Task<OAuthProvider?> GetOAuthProvider(Guid oAuthProviderId);
    Task GenerateCalendarEventReminderEmails();
    Task RemoveProcessedMessagesPastDaysToRetain(int daysToRetain);
    Task RemoveIssueAttachmentsEmailedAsLinksPastDaysToRemainUnauthenticated(int daysAttachmentsRemainUnauthenticated);
}
