using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using Obverel.Domain.DataAccess.Models;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Microsoft.Extensions.Logging;
using SqlKata;

namespace Obverel.Domain.DataAccess.Repository;

/// <summary>
///     Data-access encapsulation of version functionality using raw SQL.
/// </summary>
public class VersionRepository : DapperRepository, IVersionRepository
{
    /// <summary>
    /// Initializes a new instance of the <see cref="VersionRepository"/> class.
    /// </summary>
    /// <param name="connection">The database connection.</param>
    /// <param name="logger">The logger instance for logging operations.</param>
    public VersionRepository(IDbConnection connection, ILogger<VersionRepository> logger)
        : base(connection, logger)
    {
    }

    /// <summary>
    /// Gets the current product version.
    /// </summary>
    /// <returns>A task that represents the asynchronous operation. The task result contains the current product version.</returns>
    public Task<ProductVersion> GetCurrentProductVersion()
    {
        // The row with the highest VersionID counts as current. The aliases match the
        // ProductVersion property names Dapper maps to.
        var query = new Query("Versions").Select("VersionID", "VersionName", "FromVersion AS DisplayName",
            "BuildNbr AS Build", "Variant").OrderByDesc("VersionID").Limit(1);
        var result = Compile(query);
        // QuerySingleAsync throws when Versions is empty.
        return _connection.QuerySingleAsync<ProductVersion>(result.Sql, result.NamedBindings);
    }
}
