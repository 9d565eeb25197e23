/*
 * Carries a user's two identifiers: string Id and integer Iid.
 */
namespace Obverel.Domain.Business.Users.Interfaces
{
    public interface IUserIds
    {
        string Id { get; }
        int Iid { get; }
    }
}
