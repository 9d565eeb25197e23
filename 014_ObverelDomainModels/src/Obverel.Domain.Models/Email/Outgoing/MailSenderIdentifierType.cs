/*
 * Two sender identifier kinds; Email is 0, so it is the default value.
 */
namespace Obverel.Domain.Models.Email.Outgoing
{
    public enum MailSenderIdentifierType : int
    {
        Email = 0,
        PrincipalOrObjectId = 1,
    }
}
