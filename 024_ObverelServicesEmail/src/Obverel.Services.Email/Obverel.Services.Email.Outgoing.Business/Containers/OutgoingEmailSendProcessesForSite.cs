/*
 * Bundles what is needed to send one site's outgoing mail: the data-operations interactor, the
 * SMTP interactor and the site's outgoing server settings. Each is set once in the constructor and
 * then exposed through a read-only property, so the three stay paired for the object's lifetime.
 */
using Obverel.Domain.Business.OutgoingEmail.Interfaces;
using Obverel.Domain.Business.OutgoingEmail.Models;
using Obverel.Services.Email.Outgoing.Business.Interfaces;
namespace Obverel.Services.Email.Outgoing.Business.Containers;

public class OutgoingEmailSendProcessesForSite
{
    private readonly IOutgoingDataOperations _databaseInteractor;
    private readonly ISmtpInteractor _smtpClientInteractor;
    private readonly OutgoingEmailServer _outgoingEmailServer;


    public OutgoingEmailSendProcessesForSite(IOutgoingDataOperations databaseInteractor, ISmtpInteractor smtpClientInteractor, OutgoingEmailServer outgoingEmailServer)
    {
        _databaseInteractor = databaseInteractor;
        _smtpClientInteractor = smtpClientInteractor;
        _outgoingEmailServer = outgoingEmailServer;
    }

    public IOutgoingDataOperations DatabaseInteractor => _databaseInteractor;
    public ISmtpInteractor SmtpClientInteractor => _smtpClientInteractor;
    public OutgoingEmailServer OutgoingEmailServer => _outgoingEmailServer;
}
