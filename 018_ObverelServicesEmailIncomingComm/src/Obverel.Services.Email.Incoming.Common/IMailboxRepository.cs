using System.Threading.Tasks;

namespace Obverel.Services.Email.Incoming.Common
{
  /// <summary> manage interaction with mailbox table</summary>
  public interface IMailboxRepository
  {
    /// <summary> Find the mailbox settings for a mailbox by its id</summary>
    Task<MailboxSettings> GetMailboxSettingsById(int mailboxId);

    /// <summary> Find the userid of the user to notify for a given mailbox</summary>
    Task<string> GetNotifyUserForMailbox(int mailboxId);
  }
}
