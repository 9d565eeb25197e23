using Obverel.Domain.Business.OutgoingEmail.Models;
using Microsoft.Graph;

namespace Obverel.Services.Email.Outgoing.Business.Interactors.Interfaces;

public interface IGraphApiSmtpInteractor
{
    Message GenerateMessageForSending(OutgoingEmailServer mailServer, OutgoingEmailMessage emailMessage);
}
