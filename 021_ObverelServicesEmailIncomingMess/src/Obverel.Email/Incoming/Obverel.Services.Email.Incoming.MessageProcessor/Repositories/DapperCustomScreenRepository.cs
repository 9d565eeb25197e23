/*
 * Loads the field definitions of the custom screens that apply to one issue type by calling the
 * sp_CustomScreen_Sel stored procedure through Dapper. The call runs inside
 * PerformActionOnOpenConnection from DapperBase. GetCustomScreen builds a fixed parameter set,
 * runs the query, puts the rows into a list, logs them and returns them.
 */
using Dapper;
using Obverel.Services.Email.Common.ExtensionMethods;
using Obverel.Services.Email.Incoming.Common;
using Obverel.Services.Email.Incoming.MessageProcessor.Repositories.Interfaces;
using Microsoft.Extensions.Logging;
using System.Data;

namespace Obverel.Services.Email.Incoming.MessageProcessor.Repositories
{
    public class DapperCustomScreenRepository : DapperBase, ICustomScreenRepository
    {
        public DapperCustomScreenRepository(IDbConnection connection, ILogger<DapperBase> logger) : base(connection, logger)
        {
            logger.LogEntry();
            logger.LogExit();
        }

        public async Task<IEnumerable<CustomScreenDefinition>> GetCustomScreen(int issueTypeId)
        {
            Logger.LogEntry();

            var parameters = GenerateParametersForCustomScreenSelect(issueTypeId);

            // ToList reads every row into a list before it is logged and returned, so both see the
            // same rows. An issue type with no matching rows gives an empty list.
            var customScreens = (await PerformActionOnOpenConnection(async connection => (await connection.QueryAsync<CustomScreenDefinition>("sp_CustomScreen_Sel", parameters, commandType: CommandType.StoredProcedure)))).ToList();

            Logger.LogOutgoingValues(new { customScreens });
            Logger.LogExit();

            return customScreens;
        }

        /// <summary>
        /// Inactive false, CustomScreenID 0 and Fields true are the same on every call. Only
        /// IssueTypeID changes.
        /// </summary>
        private static DynamicParameters GenerateParametersForCustomScreenSelect(int issueTypeId)
        {
            var parameters = new DynamicParameters();

            parameters.Add("Inactive", false);
            parameters.Add("CustomScreenID", 0);
            parameters.Add("Fields", true);
            parameters.Add("IssueTypeID", issueTypeId);

            return parameters;
        }
    }
}
