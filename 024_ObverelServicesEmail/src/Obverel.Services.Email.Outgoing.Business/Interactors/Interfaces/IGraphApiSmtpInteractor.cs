/*
 * Declares how an outgoing message and its server settings become a Microsoft Graph Message ready
 * for sending.
 */
using Obverel.Domain.Business.OutgoingEmail.Models;
using Microsoft.Graph;
using Microsoft.Graph.Models;

namespace Obverel.Services.Email.Outgoing.Business.Interactors.Interfaces;

public interface IGraphApiSmtpInteractor
{
    Message GenerateMessageForSending(OutgoingEmailServer mailServer, OutgoingEmailMessage emailMessage);
}
