/*
 * Resolves organization IDs for an incoming email, either by the IemEmailDomain column or by
 * OrganizationName. Both lookups use inline SQL run through Dapper inside the base class's
 * PerformActionOnOpenConnection. Each returns every matching ID, so a caller may get zero, one or
 * several organizations back.
 */
using System.Data;
using Dapper;
using Obverel.Domain.DataAccess;
using Obverel.Services.Email.Common;
using Obverel.Services.Email.Incoming.Common;
using Obverel.Services.Email.Incoming.MessageProcessor.Repositories.Interfaces;
using Microsoft.Extensions.Logging;

namespace Obverel.Services.Email.Incoming.MessageProcessor.Repositories;
public class DapperOrganizationRepository : DapperBase, IOrganizationRepository
{
    private string _sqlToGetOrganizationByDomain = @"SELECT OrganizationId FROM Organizations WHERE IemEmailDomain = @emailDomain";

    private string _sqlToGetOrganizationByName = @"SELECT OrganizationId FROM Organizations WHERE OrganizationName = @emailDomainName";

    public DapperOrganizationRepository(IDbConnection connection, ILogger<DapperOrganizationRepository> logger)
        : base(connection, logger)
    {
    }
    /// <summary>
    /// Dapper maps the single OrganizationId column to int; when no domain matches, the result is
    /// an empty sequence rather than null.
    /// </summary>
    public async Task<IEnumerable<int>> GetOrganizationsWithIemDomain(string emailDomain)
    {
        Logger.LogEntry();
        Logger.LogIncomingValues(new { emailDomain });

        var organizationIds = await PerformActionOnOpenConnection(async (connection) =>
        {
            return await connection.QueryAsync<int>(_sqlToGetOrganizationByDomain, new
            {
                emailDomain,
            });
        });

        Logger.LogOutgoingValues(new { organizationIds });
        Logger.LogExit();
        return organizationIds;
    }

    /// <summary>
    /// Despite the parameter name, the value is compared with OrganizationName by SQL equality, and
    /// every matching ID is returned.
    /// </summary>
    public async Task<IEnumerable<int>> GetOrganizationsWithMatchingName(string emailDomainName)
    {
        Logger.LogEntry();
        Logger.LogIncomingValues(new { emailDomainName });

        var organizationIds = await PerformActionOnOpenConnection(async (connection) =>
        {
            return await connection.QueryAsync<int>(_sqlToGetOrganizationByName, new { emailDomainName, });
        });

        Logger.LogExit();
        Logger.LogOutgoingValues(new { organizationIds });
        return organizationIds;
    }
}
