/*
 * Reads every row of the IEM_ExcludeText table with Dapper.Contrib and returns only the exclusion
 * strings. The RemoveExcludeText transform consumes this list through IIemExcludeTextRepository.
 * The private nested class exists only to map that table.
 */
using Dapper.Contrib.Extensions;
using Obverel.Services.Email.Common.ExtensionMethods;
using Obverel.Services.Email.Incoming.Common;
using Obverel.Services.Email.Incoming.MessageProcessor.Repositories.Interfaces;
using Microsoft.Extensions.Logging;

namespace Obverel.Services.Email.Incoming.MessageProcessor.Repositories
{
    public class DapperIemExcludeTextRepository : DapperBase, IIemExcludeTextRepository
    {
        public DapperIemExcludeTextRepository(System.Data.IDbConnection connection, ILogger<DapperIemExcludeTextRepository> logger)
            : base(connection, logger)
        {
            logger.LogEntry();
            logger.LogExit();
        }

        public async Task<System.Collections.Generic.IList<string>> GetIemExcludeTextItems()
        {
            Logger.LogEntry();

            // GetAllAsync loads whole rows and the projection keeps just ExcludeText. The ids are
            // dropped, and duplicate strings stay in the list.
            var results = (await PerformActionOnOpenConnection(async connection => await connection.GetAllAsync<IemExcludeText>())).Select(e => e.ExcludeText).ToList();

            Logger.LogOutgoingValues(new { results });

            Logger.LogExit();

            return results;
        }

        /// <summary>
        /// The Table attribute binds this class to IEM_ExcludeText. Key marks ExcludeTextId as the
        /// key column that Dapper.Contrib requires.
        /// </summary>
        [Table("IEM_ExcludeText")]
        private class IemExcludeText
        {
            [Key]
            public int ExcludeTextId { get; set; }

            public string ExcludeText { get; set; }
        }
    }
}
