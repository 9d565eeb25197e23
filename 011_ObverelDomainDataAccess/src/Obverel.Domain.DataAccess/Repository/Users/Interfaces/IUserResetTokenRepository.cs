/*
 * Declares asynchronous lookup of user reset tokens by record id, by token value or by user
 * number, along with insert and delete.
 */
using Obverel.Domain.Models.User;

namespace Obverel.Domain.DataAccess.Repository.Users.Interfaces;

public interface IUserResetTokenRepository
{
    Task<ViewUserResetToken?> GetById(Guid id);

    Task<ViewUserResetToken?> GetByToken(Guid token);

    Task<IEnumerable<ViewUserResetToken>> GetByUserNbr(int userNbr);

    Task Delete(ViewUserResetToken userResetToken);

    Task Insert(ViewUserResetToken userResetToken);
}
