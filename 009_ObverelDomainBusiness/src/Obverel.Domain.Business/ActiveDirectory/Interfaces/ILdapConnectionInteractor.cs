/*
 * Tests whether a server accepts the given credentials, using LdapSecurity.None unless another
 * value is passed.
 */
using Obverel.Domain.Business.ActiveDirectory.Models;

namespace Obverel.Domain.Business.ActiveDirectory.Interfaces
{
    public interface ILdapConnectionInteractor
    {
        bool CanConnect(string server, string username, string password, LdapSecurity security = LdapSecurity.None);
    }
}
