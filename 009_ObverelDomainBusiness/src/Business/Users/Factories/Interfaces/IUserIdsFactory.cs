/*
 * Declares creation of IUserIds from a string id, an integer iid, or both together.
 */
using Obverel.Domain.Business.Users.Interfaces;


namespace Obverel.Domain.Business.Users.Factories.Interfaces
{
    public interface IUserIdsFactory
    {
        IUserIds Create(string id);
        IUserIds Create(int iid);
        IUserIds Create(string id, int iid);
    }
}
