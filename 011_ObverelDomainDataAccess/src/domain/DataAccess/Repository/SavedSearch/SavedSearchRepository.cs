/*
 * Reads one saved search from ReportDefinitions by id, renaming ReportID, ReportName, UserID and
 * IsPublic to the ViewSavedSearch property names.
 */
using System.Data;
using Dapper;
using Obverel.Domain.DataAccess.Repository.SavedSearch.Interfaces;
using Obverel.Domain.Models.SavedSearch;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.DataAccess.Repository.SavedSearch;

public class SavedSearchRepository(
    IDbConnection connection,
    ILogger<DapperRepository> logger
) : DapperRepository(connection, logger), ISavedSearchRepository
{
    public async Task<ViewSavedSearch?> GetById(int id)
    {
        // Ids of zero or below return null without querying; for a positive id with no row,
        // QueryFirstOrDefaultAsync also gives null.
        if (id <= 0)
        {
            return null;
        }
        return await _connection.QueryFirstOrDefaultAsync<ViewSavedSearch>("""
                    SELECT ReportID AS ID, ReportName AS [Name], UserID [UserId], IsPublic [IsShared]
                        FROM ReportDefinitions
                        WHERE ReportId = @id
                """, new
            { id }
        );
    }
}
