/*
 * Answers membership questions against the vwUserAndGroupTypes view and removes users from
 * agent-only groups through a stored procedure. Each check compiles a SqlKata count query through
 * the base repository and treats any count above zero as true.
 */
using Dapper;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Microsoft.Extensions.Logging;
using SqlKata;
using System.Data;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository
{
    public class UserAndGroupTypesRepository : DapperRepository, IUserAndGroupTypesRepository
    {
        public UserAndGroupTypesRepository(IDbConnection connection, ILogger<UserAndGroupTypesRepository> logger) : base(connection, logger)
        {
        }

        public async Task<bool> DoesGroupExist(string groupId)
        {
            var query = new Query("vwUserAndGroupTypes")
                .AsCount()
                    .Where("GroupID", groupId);

            var clause = Compile(query);

            var exists = await _connection
                .ExecuteScalarAsync<int>(clause.Sql, clause.NamedBindings);
            return exists > 0;
        }

        public async Task<bool> DoesUserExistInAgentOnlyGroup(string userId)
        {
            var query = new Query("vwUserAndGroupTypes")
                .AsCount()
                    .Where("UserID", userId)
                    .Where("GroupUserTypeID", (int)Obverel.Domain.Models.User.UserType.Agent);

            var clause = Compile(query);

            var exists = await _connection
                .ExecuteScalarAsync<int>(clause.Sql, clause.NamedBindings);
            return exists > 0;
        }

        public async Task RemoveUserFromAllAgentsOnlyGroups(string userId)
        {
            // Dapper passes UserId as the procedure's parameter because commandType marks the text
            // as a stored procedure name.
            await _connection.ExecuteAsync(
                "[dbo].[spRemoveUserFromAllAgentsOnlyGroups]",
                new
                {
                    UserId = userId
                },
                commandType: CommandType.StoredProcedure);
        }
    }
}
