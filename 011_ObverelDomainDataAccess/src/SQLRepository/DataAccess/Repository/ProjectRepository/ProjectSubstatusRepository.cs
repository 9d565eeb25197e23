/*
 * Sets a project substatus active or inactive by storing the inverted Inactive flag. It then reads
 * the flag back and returns it as the active state.
 */
using Obverel.Domain.DataAccess.Repository.Common.Interfaces;
using Obverel.Domain.DataAccess.Repository.ProjectSubstatusRepository.Interfaces;
using Dapper;
using Obverel.Domain.Models.Projects;
using Microsoft.Extensions.Logging;


using System.Data;


namespace Obverel.Domain.DataAccess.Repository.ProjectSubstatusRepository;
public class ProjectSubstatusRepository : DapperRepository, IProjectSubstatusRepository, IActivatable
{
    public ProjectSubstatusRepository(IDbConnection connection, ILogger<ProjectSubstatusRepository> logger)
        : base(connection, logger)
    {
    }

    public async Task<bool> SetActiveStatus(int id, bool isActive, string initiatingUserId)
    {
        //Works around a bug/quirk in the application where the update is "isActive" and the View is "Inactive"
        var query = new SqlKata.Query("ProjectsSubstatus")
            .AsUpdate(new
            {
                Inactive = !isActive
            })
            .Where("ProjSubstatusID", id);

        var compiled = Compile(query);
        await _connection.ExecuteAsync(compiled.Sql, compiled.NamedBindings);

        // 1 XOR Inactive flips the stored bit, so Inactive 1 reads back as false, and the result
        // reflects the row after the update. An id with no row reads back as false.
        var getQuery = new SqlKata.Query("ProjectsSubstatus")
            .SelectRaw("1 ^ Inactive")
            .Where("ProjSubstatusID", id);

        var compiledGet = Compile(getQuery);
        var active = await _connection.ExecuteScalarAsync<bool>(compiledGet.Sql, compiledGet.NamedBindings);

        return active;
    }
}
