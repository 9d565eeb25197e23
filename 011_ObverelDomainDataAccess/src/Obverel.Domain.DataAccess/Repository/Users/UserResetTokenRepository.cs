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
/// Repository for managing user reset token operations.
/// </summary>
public class UserResetTokenRepository : DapperRepository, IUserResetTokenRepository
{
    /// <summary>
    /// Represents a view of user reset token information along with paging details.
    /// </summary>
    private class PagedViewUserResetToken : ViewUserResetToken, IPagedSql
    {
        /// <summary>
        /// Gets or sets the total number of items available.
        /// </summary>
        public int TotalItems { get; set; }
    }

    /// <summary>
    /// Initializes a new instance of the UserResetTokenRepository class.
    /// </summary>
    /// <param name="connection">The database connection.</param>
    /// <param name="logger">The logging service.</param>
    public UserResetTokenRepository(IDbConnection connection,
        ILogger<UsersLoginHistories.UsersLoginHistoryRepository> logger)
        : base(connection, logger)
    {
    }

    /// <summary>
    /// Retrieves a user reset token by its identifier.
    /// </summary>
    /// <param name="id">The user reset token identifier.</param>
    /// <returns>The task with the user reset token, or null if not found.</returns>
    public Task<ViewUserResetToken?> GetById(Guid id)
    {
        // Select() with no columns reads every column; Dapper maps them to ViewUserResetToken by
        // name. These methods return the Dapper task without awaiting it, so an exception while
        // building the query surfaces at call time.
        var query = new Query("UserResetToken")
            .Select().Where("Id", id);
        var compiledQuery = Compile(query);
        return _connection.QueryFirstOrDefaultAsync<ViewUserResetToken>(compiledQuery.Sql, compiledQuery.NamedBindings);
    }

    /// <summary>
    /// Retrieves a user reset token by its token value.
    /// </summary>
    /// <param name="token">The token value.</param>
    /// <returns>The task with the user reset token, or null if not found.</returns>
    public Task<ViewUserResetToken?> GetByToken(Guid token)
    {
        // If several rows carry the same token, only the first is returned. Returns null when none
        // match.
        var query = new Query("UserResetToken")
            .Select().Where("Token", token);
        var compiledQuery = Compile(query);
        return _connection.QueryFirstOrDefaultAsync<ViewUserResetToken>(compiledQuery.Sql, compiledQuery.NamedBindings);
    }

    /// <summary>
    /// Retrieves all reset tokens for a specific user.
    /// </summary>
    /// <param name="userNbr">The user number.</param>
    /// <returns>The collection of user reset tokens for the user.</returns>
    public Task<IEnumerable<ViewUserResetToken>> GetByUserNbr(int userNbr)
    {
        // Returns an empty sequence when the user has no tokens.
        var query = new Query("UserResetToken")
            .Select().Where("UserNbr", userNbr);
        var compiledQuery = Compile(query);
        return _connection.QueryAsync<ViewUserResetToken>(compiledQuery.Sql, compiledQuery.NamedBindings);
    }

    /// <summary>
    /// Deletes a user reset token from the database.
    /// </summary>
    /// <param name="userResetToken">The user reset token to delete.</param>
    /// <returns>A task representing the asynchronous delete operation.</returns>
    public Task Delete(ViewUserResetToken userResetToken)
    {
        // Only the Id of the passed token is used to find the row.
        var deleteQuery = new Query("UserResetToken")
            .AsDelete()
            .Where("Id", userResetToken.Id);
        var compiledQuery = Compile(deleteQuery);
        return _connection.ExecuteAsync(compiledQuery.Sql, compiledQuery.NamedBindings);
    }

    /// <summary>
    /// Inserts a new user reset token into the database.
    /// </summary>
    /// <param name="userResetToken">The user reset token to insert.</param>
    /// <returns>A task representing the asynchronous insert operation.</returns>
    public Task Insert(ViewUserResetToken userResetToken)
    {
        // Id, Token and CreatedDate all come from the caller; none are generated here.
        var insertQuery = new Query("UserResetToken")
            .AsInsert(new
            {
                userResetToken.Id,
                userResetToken.UserNbr,
                userResetToken.CreatedDate,
                userResetToken.Token,
                userResetToken.Context
            });
        var compiledQuery = Compile(insertQuery);
        return _connection.ExecuteAsync(compiledQuery.Sql, compiledQuery.NamedBindings);
    }
}
