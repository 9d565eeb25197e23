/*
 * Wraps a sequence of outgoing email servers; the sequence is stored as passed and never
 * enumerated here, so a deferred query runs each time MailServers is read.
 */
using Obverel.Domain.Business.OutgoingEmail.Models;
namespace Obverel.Services.Email.Outgoing.Business.Containers;

public class RetrievedOutgoingEmailServers
{
    private readonly IEnumerable<OutgoingEmailServer> _mailServers;

    public RetrievedOutgoingEmailServers(IEnumerable<OutgoingEmailServer> mailServers)
    {
        _mailServers = mailServers;
    }

    public IEnumerable<OutgoingEmailServer> MailServers => _mailServers;
}
