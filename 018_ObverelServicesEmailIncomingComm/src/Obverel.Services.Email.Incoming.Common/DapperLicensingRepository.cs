/*
 * Reads licensing data from SQL Server through Dapper. Each call runs one query inside
 * PerformActionOnOpenConnection, which opens and then closes the shared connection only when it is
 * not already open. GetLicenseKeyDetails reads the license values from a database function, and
 * GetExistingAgentCount counts the agent users that currently exist.
 */
using System.Data;
using System.Threading.Tasks;
using Dapper;
using Obverel.Services.Email.Common.ExtensionMethods;
using Microsoft.Extensions.Logging;

namespace Obverel.Services.Email.Incoming.Common
{
    public class DapperLicensingRepository : DapperBase, ILicensingRepository
    {
        public DapperLicensingRepository(IDbConnection connection, ILogger<DapperLicensingRepository> logger) 
            : base(connection, logger)
        {
            Logger.LogEntry();

            Logger.LogExit();
        }

        /// <summary>
        /// The AS aliases name the LicenseKeyDetails members that each column fills; when the
        /// function returns no row, QueryFirstOrDefaultAsync yields null.
        /// </summary>
        const string _sqlToRetrieveLicenseDetails = @"SELECT IsProductivityModelEnabled, AgentsCount AS AgentLicenseCount, IsIncomingEmailModuleEnabled, LicenseExpirationDate AS ExpirationDate FROM dbo.clr_GetLicenseKeyDetails(NULL)";

        public async Task<LicenseKeyDetails> GetLicenseKeyDetails()
        {
            Logger.LogEntry();

            var result = await PerformActionOnOpenConnection(async connection =>
            {
                return await connection.QueryFirstOrDefaultAsync<LicenseKeyDetails>(_sqlToRetrieveLicenseDetails);
            });

            Logger.LogOutgoingValues(new { result });

            Logger.LogExit();

            return result;

        }

        /// <summary>
        /// Counts only users with UserTypeID 1 that are active, have RecordType 'User' and no
        /// SystemUser, and are not the 'Obverel~Support' account.
        /// </summary>
        const string _sqlToRetrieveAgentUserCount =
            "SELECT COUNT_BIG([UserNbr]) FROM [dbo].[Users] " +
            "WHERE [UserTypeID] = 1 /* Agent */ AND [Inactive] = 0 AND [RecordType] = 'User' AND SystemUser IS NULL AND UserID <> 'Obverel~Support'";

        public async Task<int> GetExistingAgentCount()
        {
            Logger.LogEntry();

            var result = await PerformActionOnOpenConnection(async connection =>
            {
                return await connection.QueryFirstOrDefaultAsync<int>(_sqlToRetrieveAgentUserCount);
            });

            Logger.LogExit();

            return result;
        }
    }
}
