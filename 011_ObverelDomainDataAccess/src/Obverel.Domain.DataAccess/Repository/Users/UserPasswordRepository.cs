using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.Users.Interfaces;
using Obverel.Domain.Models.User;
using Microsoft.Extensions.Logging;
using SqlKata;

namespace Obverel.Domain.DataAccess.Repository.Users;

/// <summary>
/// Repository for accessing ViewUserPassword information from the UserPasswords table.
/// </summary>
public class UserPasswordRepository : DapperRepository, IUserPasswordRepository
{
    /// <summary>
    /// Initializes a new instance of the UserPasswordRepository class.
    /// </summary>
    /// <param name="connection">The database connection.</param>
    /// <param name="logger">The logging service.</param>
    public UserPasswordRepository(IDbConnection connection, ILogger<DapperRepository> logger) : base(connection,
        logger)
    {
    }

    /// <summary>
    /// Retrieves a user password by its unique identifier.
    /// </summary>
    /// <param name="id">The unique identifier of the user password.</param>
    /// <returns>The task with the user password, or null if not found.</returns>
    public async Task<ViewUserPassword?> GetPasswordById(Guid id)
    {
        // If several rows share the Id, only the first is returned. Returns null when none match.
        var query = GetBaseQuery().Where("Id", id);
        var compiledQuery = Compile(query);
        return await _connection.QueryFirstOrDefaultAsync<ViewUserPassword>(compiledQuery.Sql,
            compiledQuery.NamedBindings);
    }

    /// <summary>
    /// Retrieves all user passwords for a specific user number.
    /// </summary>
    /// <param name="userNbr">The user number to search for.</param>
    /// <returns>The task with a collection of user passwords for the specified user number.</returns>
    public async Task<IEnumerable<ViewUserPassword>> GetPasswordsByUserNbr(int userNbr)
    {
        // Returns an empty sequence, not null, when the user has no password rows.
        var query = GetBaseQuery().Where("UserNbr", userNbr);
        var compiledQuery = Compile(query);
        return await _connection.QueryAsync<ViewUserPassword>(compiledQuery.Sql,
            compiledQuery.NamedBindings);
    }

    /// <summary>
    /// The column list is explicit, so a new ViewUserPassword property stays unpopulated until its
    /// column is added here. Both reads share this list.
    /// </summary>
    private static Query GetBaseQuery()
    {
        return new Query("UserPasswords AS UP").Select("UP.Id", "UP.UserNbr", "UP.Hash", "UP.Salt",
            "UP.WorkFactor", "UP.HasherId", "UP.CreatedDate", "UP.IsPasswordExpirationForced");
    }

    /// <summary>
    /// Updates an existing user password in the database.
    /// </summary>
    /// <param name="userPassword">The user password entity with updated values.</param>
    /// <returns>A task that represents the asynchronous update operation.</returns>
    public async Task Update(ViewUserPassword userPassword)
    {
        // Id, UserNbr and CreatedDate are never changed here; only the hash material and the
        // expiration flag are. A missing Id updates nothing and raises no error.
        var updateQuery = new Query("UserPasswords")
            .AsUpdate(new
            {
                userPassword.Hash,
                userPassword.Salt,
                userPassword.WorkFactor,
                userPassword.HasherId,
                userPassword.IsPasswordExpirationForced
            })
            .Where("Id", userPassword.Id);
        var compiledQuery = Compile(updateQuery);

        await _connection.ExecuteAsync(compiledQuery.Sql, compiledQuery.NamedBindings);
    }

    /// <summary>
    /// Inserts a new user password into the database.
    /// </summary>
    /// <param name="userPassword">The user password entity to insert.</param>
    /// <returns>A task that represents the asynchronous insert operation.</returns>
    public async Task Insert(ViewUserPassword userPassword)
    {
        // Id and CreatedDate are taken from the caller, so they must be set before calling;
        // nothing is generated here.
        var insertQuery = new Query("UserPasswords")
            .AsInsert(new
            {
                userPassword.Id,
                userPassword.UserNbr,
                userPassword.Hash,
                userPassword.Salt,
                userPassword.WorkFactor,
                userPassword.HasherId,
                userPassword.CreatedDate,
                userPassword.IsPasswordExpirationForced
            });
        var compiledQuery = Compile(insertQuery);

        await _connection.ExecuteAsync(compiledQuery.Sql, compiledQuery.NamedBindings);
    }

    /// <summary>
    /// Deletes a user password from the database.
    /// </summary>
    /// <param name="userPassword">The user password entity to delete.</param>
    /// <returns>A task that represents the asynchronous delete operation.</returns>
    public async Task Delete(ViewUserPassword userPassword)
    {
        // Only the Id is used; the other fields of the passed entity are ignored.
        var deleteQuery = new Query("UserPasswords")
            .AsDelete()
            .Where("Id", userPassword.Id);
        var compiledQuery = Compile(deleteQuery);

        await _connection.ExecuteAsync(compiledQuery.Sql, compiledQuery.NamedBindings);
    }

    /// <summary>
    /// The name is run as a stored procedure, and each dictionary entry becomes a parameter named
    /// by its key.
    /// </summary>
    public async Task ExecuteStoredProcedure(string storedProcedureName, Dictionary<string, object> parameters)
    {
        await _connection.ExecuteAsync(storedProcedureName, parameters, commandType: CommandType.StoredProcedure);
    }
}
