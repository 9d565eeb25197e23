/*
 * Declares asynchronous reads and writes of stored user passwords, looked up by Guid or by user
 * number. It also runs a named stored procedure with a dictionary of parameters.
 */
using Obverel.Domain.Models.User;

namespace Obverel.Domain.DataAccess.Repository.Users.Interfaces;

public interface IUserPasswordRepository
{
    Task<ViewUserPassword?> GetPasswordById(Guid id);

    Task<IEnumerable<ViewUserPassword>> GetPasswordsByUserNbr(int userNbr);

    Task Update(ViewUserPassword userPassword);

    Task Insert(ViewUserPassword userPassword);

    Task Delete(ViewUserPassword userPassword);

    Task ExecuteStoredProcedure(string storedProcedureName, Dictionary<string, object> parameters);
}
