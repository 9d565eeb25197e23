/*
 * Sets the active flag of a software license row in InvSWLicenses and returns the resulting state
 * as read back from the database.
 */
using System.Data;
using Dapper;
using Obverel.Domain.DataAccess.Repository.Common.Interfaces;
using Obverel.Domain.DataAccess.Repository.SoftwareLicensesSearchResults.Interfaces;
using Microsoft.Extensions.Logging;
using SqlKata;
using System.Threading.Tasks;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.Models;

namespace Obverel.Domain.DataAccess.Repository.SoftwareLicensesSearchResults
{
    public class SoftwareLicensesSearchResultsRepository : DapperRepository, ISoftwareLicensesSearchResultsRepository, IActivatable
    {
        public SoftwareLicensesSearchResultsRepository(IDbConnection connection, ILogger<SoftwareLicensesSearchResultsRepository> logger ) : base(connection, logger) {}

        public async Task<bool> SetActiveStatus(int id, bool isActive, string initiatingUserId)
        {
            // The stored column is Inactive, so the requested active state is inverted before
            // writing.
            Query updateQuery = new Query("InvSWLicenses")
                .AsUpdate(
                    new
                    {
                        Inactive = (!isActive)
                    }
                )
                .Where("InvSWLicenseID", id);

            SqlResult updateCompiledSql = Compile(updateQuery);
            
            await _connection.ExecuteAsync(updateCompiledSql.Sql, updateCompiledSql.NamedBindings);
                        
            // Reads the flag back after the update: 1 ^ Inactive flips the bit, so a stored
            // Inactive of 0 yields 1 (active, true) and 1 yields 0. The returned value therefore
            // reflects what the table holds rather than just echoing isActive.
            Query query = new Query("InvSWLicenses")
                .SelectRaw("1 ^ Inactive")
                .Where("InvSWLicenseID", id);

            SqlResult compiledSql = Compile(query);
            
            bool newValue = await _connection.ExecuteScalarAsync<bool>(compiledSql.Sql, compiledSql.NamedBindings);
            
            return newValue;
        }
    }
}
