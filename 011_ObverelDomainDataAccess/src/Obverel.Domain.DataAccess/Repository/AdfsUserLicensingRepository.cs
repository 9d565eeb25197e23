/*
 * Counts active agent user accounts for licensing by running one scalar query through the base
 * class's PerformActionOnOpenConnection wrapper.
 */
using System.Data;
using Dapper;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Transactions;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.DataAccess.Repository;

public class AdfsUserLicensingRepository : DapperRepository, IAdfsUserLicensingRepository
{
    /// <summary>
    /// Agents are rows with UserTypeID 1 that are active, of record type 'User', not system users
    /// and not the named support account; COUNT_BIG returns a single row even when nothing matches.
    /// </summary>
    private const string _sqlToRetrieveAgentUserCount = @"SELECT COUNT_BIG([UserNbr]) FROM [dbo].[Users] WHERE [UserTypeID] = 1 /* Agent */ AND [Inactive] = 0 AND [RecordType] = 'User' AND SystemUser IS NULL AND UserID <> 'Obverel~Support'";

    public AdfsUserLicensingRepository(IDbConnection connection, ILogger<AdfsUserLicensingRepository> logger) : base(connection, logger)
    {
    }

    public async Task<int> GetExistingAgentCount()
    {
        return await PerformActionOnOpenConnection(async connection =>
        {
            return await connection.QueryFirstOrDefaultAsync<int>(_sqlToRetrieveAgentUserCount);
        });
    }
}
