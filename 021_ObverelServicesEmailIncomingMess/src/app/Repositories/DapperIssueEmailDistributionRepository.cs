/*
 * Reads and writes issue subscriptions through Dapper, building each statement with SqlKata and
 * compiling it through the base class before running it on the shared connection. Default
 * notification settings are stored as JSON in SubscriptionDefaults. AddUserToDistributionList
 * loads those defaults, the creator id and the user's number, then inserts one subscription row
 * holding a copy of that JSON. IsUserAlreadyOnDistributionList counts matching rows; the insert
 * does no such check itself.
 */
using Dapper;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Services.Email.Common.ExtensionMethods;
using Obverel.Services.Email.Incoming.Common;
using Obverel.Services.Email.Incoming.MessageProcessor.Repositories.Interfaces;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using SqlKata;
using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace Obverel.Services.Email.Incoming.MessageProcessor.Repositories
{
    public class DapperIssueEmailDistributionRepository : DapperBase, IIssueEmailDistributionRepository
    {
        /// <summary>
        /// Value written to and filtered on Subscriptions.TypeIid, so the count and the insert
        /// agree on which subscription rows belong to issues.
        /// </summary>
        private const int _issueSubscriptionTypeIid = 2;
        private readonly IUserRepository _userRepository;

        public DapperIssueEmailDistributionRepository(
            IUserRepository userRepository,
            IDbConnection connection,
            ILogger<DapperIssueEmailDistributionRepository> logger)
            : base(connection, logger)
        {
            _userRepository = userRepository;
        }

        public async Task<Subscriptions> GetDefault()
        {
            Logger.LogEntry();

            var query = new Query("SubscriptionDefaults")
                .Select("MetaData")
                .Where("Type", "Default");
            var sql = Compile(query);

            // Only the MetaData of the first matching row is read if several defaults exist.
            var result = JsonConvert.DeserializeObject<Subscriptions>(
                await _connection.QueryFirstOrDefaultAsync<string>(sql.Sql, sql.NamedBindings)
            );

            Logger.LogOutgoingValues(new { result });
            Logger.LogExit();
            return result;
        }

        public async Task<bool> IsUserAlreadyOnDistributionList(string userId, int? issueNbr)
        {
            Logger.LogEntry();
            Logger.LogIncomingValues(new { userId, issueNbr });

            // The join maps the string user id to the numeric UserNbr stored in Subscriptions; any
            // count above zero gives true, so duplicate rows still yield true.
            var query = new Query("Subscriptions as s")
                .AsCount()
                .Join("Users", "Users.UserNbr", "s.UserIid", "=", "inner join")
                .Where("Users.UserId", userId)
                .Where("s.TypeIid", _issueSubscriptionTypeIid)
                .Where("s.ValueIid", issueNbr);
            var sql = Compile(query);

            var result = await _connection.ExecuteScalarAsync<int>(sql.Sql, sql.NamedBindings) > 0;

            Logger.LogOutgoingValues(new { result });
            Logger.LogExit();
            return result;
        }

        public async Task AddUserToDistributionList(string userId, int? issueNbr)
        {
            Logger.LogEntry();
            Logger.LogIncomingValues(new { userId, issueNbr });

            // All three lookups finish before the insert is built; the defaults are read fresh on
            // each call.
            var defaultEmailNotification = await GetDefault();
            var iemUser = await GetIemSystemUser(_connection);
            var userNbr = await _userRepository.GetUserNumber(userId);

            var query = new Query("Subscriptions")
                .AsInsert(new
                {
                    UserIid = userNbr,
                    TypeIid = _issueSubscriptionTypeIid,
                    ValueIid = issueNbr,
                    IsSuspended = false,
                    SCreatedBy = iemUser,
                    DCreatedOn = DateTime.Now,
                    Metadata = JsonConvert.SerializeObject(defaultEmailNotification)
                });
            var sql = Compile(query);

            await _connection.ExecuteAsync(sql.Sql, sql.NamedBindings);

            Logger.LogExit();
        }

        /// <summary>
        /// Returns the first column of the first row, or null when no such user row exists.
        /// </summary>
        private static async Task<string> GetIemSystemUser(IDbConnection connection)
        {
            return await connection.ExecuteScalarAsync<string>(
                "(SELECT UserID FROM Users WHERE SystemUser = 'IEM')");
        }
    }
}
