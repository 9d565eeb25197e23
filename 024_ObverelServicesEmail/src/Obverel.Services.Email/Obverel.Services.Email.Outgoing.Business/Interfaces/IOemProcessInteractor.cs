/*
 * Declares one asynchronous, cancellable pass of outgoing email processing.
 */
namespace Obverel.Services.Email.Outgoing.Business.Interfaces;

public interface IOemProcessInteractor
{
    Task ProcessOutgoingEmail(CancellationToken cancellationToken);
}
