/*
 * Declares the outgoing-email settings workflow: processing settings to a string result, building
 * a server from stored data plus form fields, picking a first-or-default server, and composing
 * test and issue messages.
 */
using System.Threading.Tasks;
using Obverel.Domain.Business.OutgoingEmail.Models;

namespace Obverel.Domain.Business.OutgoingEmail.Interfaces
{
    public interface IOutgoingEmailInteractor
    {
        Task<string> ProcessEmailSettings();
        Task<OutgoingEmailServer> GetOutgoingEmailServerFromDatastoreAndFormFields();
        OutgoingEmailMessage GetOutgoingEmailTestMessage(string emailSenderName, string emailSenderAddress);
        Task<OutgoingEmailServer> GetFirstOrDefaultMailServer();

        Task<OutgoingEmailMessage> GetEmailIssueMessage();

        string GetInfoMessageTypeIdentifier();
    }
}
