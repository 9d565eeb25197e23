/*
 * Declares per-site work: cancellably turning one server's send results into statistics, and
 * fetching the outgoing server for the current database connection.
 */
using Obverel.Domain.Business.OutgoingEmail.Models;
using Obverel.Services.Email.Outgoing.Business.Containers;

namespace Obverel.Services.Email.Outgoing.Business.Interfaces;

public interface ISiteSpecificProcessInteractor
{
    Task<OutgoingEmailProcessingResultCodeStatisticsContainer> RetrieveEmailSendResultsForSite(OutgoingEmailServer mailServer, CancellationToken cancellationToken);
    Task<OutgoingEmailServer> RetrieveOutgoingMailServerForDatabaseConnection();
}
