/*
 * Runs a named stored procedure through the shared Dapper base class and returns its rows as
 * ComboOptionValueContainer objects.
 */
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Obverel.Domain.DataAccess.Repository.ComboOptionValueContainers.Interfaces;
using Obverel.Domain.Models.ComboOptionValueContainers;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.DataAccess.Repository.ComboOptionValueContainers;

public class ComboOptionValueContainerRepository : DapperRepository, IComboOptionValueContainerRepository
{
    public ComboOptionValueContainerRepository(IDbConnection connection, ILogger<ComboOptionValueContainerRepository> logger) : base(connection, logger)
    {
    }

    public async Task<IEnumerable<ComboOptionValueContainer>> ExecuteStoredProcedure(string storedProcedureName)
    {
        // The two null arguments are passed through unchanged, and CommandType.StoredProcedure
        // makes the name run as a procedure call rather than as SQL text.
        return await ExecuteQuery<ComboOptionValueContainer>(storedProcedureName, null, null, CommandType.StoredProcedure);
    }
}
