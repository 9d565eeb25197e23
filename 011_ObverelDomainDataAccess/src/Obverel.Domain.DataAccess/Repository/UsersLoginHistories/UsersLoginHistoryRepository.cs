/*
 * Writes one login attempt (user id, date and success flag) to UsersLoginHistory. The insert is
 * built with SqlKata and compiled through the base class, which produces SQL and named bindings
 * that Dapper then executes.
 */
using Dapper;
using Obverel.Domain.DataAccess.Repository.UsersLoginHistories.Interfaces;
using Obverel.Domain.Models.User;
using Microsoft.Extensions.Logging;
using System.Data;
using SqlKata;

namespace Obverel.Domain.DataAccess.Repository.UsersLoginHistories;

public class UsersLoginHistoryRepository : DapperRepository, IUsersLoginHistoryRepository
{
	public UsersLoginHistoryRepository(IDbConnection connection, ILogger<UsersLoginHistoryRepository> logger)
		: base(connection, logger)
	{
	}

	public async Task Create(UsersLoginHistory usersLoginHistory)
	{
		var query = new Query("UsersLoginHistory")
			.AsInsert(new
			{
				UserID = usersLoginHistory.UserID,
				LoginDate = usersLoginHistory.LoginDate,
				LoginSuccess = usersLoginHistory.LoginSuccess
			}, true);

		var compiled = Compile(query);

		// AsInsert was given returnId true, so the compiled SQL also returns the new row's id;
		// that scalar is discarded here.
		await _connection.ExecuteScalarAsync<int>(compiled.Sql, compiled.NamedBindings);
	}
}
