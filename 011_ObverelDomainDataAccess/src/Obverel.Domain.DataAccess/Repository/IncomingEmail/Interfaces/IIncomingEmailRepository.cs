/*
 * Activatable mailbox settings access: paged search, create returning an int, update, and a
 * SetActiveStatus call that reports a bool. It also looks up a mailbox's password id as a nullable
 * Guid.
 */
using Obverel.Domain.DataAccess.Repository.Common.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Email.Incoming;
using System;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository.IncomingEmail.Interfaces
{
    public interface IIncomingEmailRepository: IActivatable
    {
        Task<Guid?> GetPasswordIdForMailbox(int mailboxId);
        Task<bool> SetActiveStatus(int id, bool isActive, string initiatingUserId);

        Task<Paged<ViewIncomingEmailSettings>> Search(IncomingEmailSettingsFilter filter);

        Task<int> Create(CreateIncomingEmailSettings incomingEmailSettings, string initiatingUserId);

        Task Update(UpdateIncomingEmailSettings incomingEmailSettings, string initiatingUserId);
    }
}
