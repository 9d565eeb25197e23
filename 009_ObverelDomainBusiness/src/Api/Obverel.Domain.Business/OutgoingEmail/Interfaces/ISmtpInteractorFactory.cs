/*
 * Chooses an ISmtpInteractor implementation from a server-type string.
 */
namespace Obverel.Domain.Business.OutgoingEmail.Interfaces
{
    public interface ISmtpInteractorFactory
    {
        ISmtpInteractor GetSmtpInteractor(string serverType);
    }
}
