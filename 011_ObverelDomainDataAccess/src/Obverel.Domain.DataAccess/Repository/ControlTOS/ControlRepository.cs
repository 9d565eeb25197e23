/*
 * Reads one row of the Control table's TOS acceptance and Hosted columns as a Control object.
 */
using System.Threading.Tasks;
using Dapper;
using Obverel.Domain.DataAccess.Repository.ControlTOS.Interfaces;
using Obverel.Domain.Models.ControlTOS;
using Microsoft.Extensions.Logging;
using SqlKata;
using System.Data;

namespace Obverel.Domain.DataAccess.Repository.ControlTOS;

public class ControlRepository : DapperRepository, IControlRepository
{
    public ControlRepository(IDbConnection connection, ILogger<ControlRepository> logger) : base(connection, logger)
    {
    }

    public async Task<Control> Get()
    {
        // Limit(1) restricts the query to one row, and QueryFirstOrDefaultAsync returns the type's
        // default instead of throwing when the table is empty; each alias matches its column, so
        // the names Dapper maps onto Control are fixed in the query.
        var query = new Query("Control")
                .Select(
                    "ControlID AS ControlID",
                    "TOSAcceptedDate AS TOSAcceptedDate",
                    "TOSAcceptedBy AS TOSAcceptedBy",
                    "Hosted AS Hosted"
                )
            .Limit(1);
        
        var result = Compile(query);

        return await _connection.QueryFirstOrDefaultAsync<Control>(result.Sql, result.NamedBindings);
    }
}
