/*
 * Declares SMTP sending through a given server: one message awaited for its MessageResult, or a
 * batch returning a sequence of result-code containers, both taking a cancellation token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Obverel.Domain.Business.OutgoingEmail.Models;

namespace Obverel.Domain.Business.OutgoingEmail.Interfaces
{
    public interface ISmtpInteractor
    {
        Task<MessageResult> SendIndividualEmailAndWaitForStatus(OutgoingEmailServer mailServer, OutgoingEmailMessage outgoingEmailMessage, CancellationToken cancellationToken);

        Task<IEnumerable<SentOutgoingEmailResultCodeContainer>> SendMessages(OutgoingEmailServer mailServer, IEnumerable<OutgoingEmailMessage> emailBatch, CancellationToken cancellationToken);
    }
}
