/*
 * Runs a stored procedure that checks task assignment for one issue and one user, and returns its
 * single integer result, using the connection handed to the Dapper base class.
 */
using System.Data;
using Dapper;
using Obverel.Domain.DataAccess.Repository.Tasks.Interfaces;
using Obverel.Domain.Models.Tasks;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.DataAccess.Repository.Tasks;

public class IssueTaskRepository : DapperRepository, IIssueTaskRepository
{
    public IssueTaskRepository(IDbConnection connection, ILogger<IssueTaskRepository> logger) : base(connection, logger)
    {
    }

    public async Task<int> GetAssignedTasksOnIssue(int issueNbr, string userId)
    {
        // Dapper sends the anonymous object's IssueNbr and UserId properties as procedure
        // parameters and converts the first column of the first row to int.
        return await _connection.ExecuteScalarAsync<int>("sp_issuestasks_assignchk", new
        {
            IssueNbr = issueNbr,
            UserId = userId
        }, commandType: CommandType.StoredProcedure);
    }
}
