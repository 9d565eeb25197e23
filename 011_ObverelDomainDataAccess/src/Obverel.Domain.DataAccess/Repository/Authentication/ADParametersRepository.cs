/*
 * Looks up one ADParameters row by its numeric ID, using a hand-written SQL text query run through
 * the base repository on the injected connection.
 */
using System.Data;
using Dapper;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Models;
using Obverel.Domain.DataAccess.Repository.Authentication.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authentication;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using SqlKata;

namespace Obverel.Domain.DataAccess.Repository.Authentication;

public class ADParametersRepository : DapperRepository, IADParametersRepository
{
    public ADParametersRepository(
        IDbConnection connection, 
        ILogger<ADParametersRepository> logger) 
        : base(connection, logger)
    {
    }
    
    public async Task<ADParameters?> GetById(int id)
    {
        // The [Id] alias lets the ADParametersID column bind to the model's Id, and the anonymous
        // object supplies the @ADParametersID parameter.
        return await QueryFirstOrDefaultAsync<ADParameters>(
            "SELECT ADParametersID AS [Id], [Server] FROM ADParameters WHERE ADParametersID = @ADParametersID",
            new { ADParametersID = id },
            commandType: CommandType.Text);
    }
}
