/*
 * Reads escalation rules by id through the base open, run and close helper, and switches a rule's
 * active status with SqlKata commands on the shared connection.
 */
using Dapper;
using Obverel.Domain.DataAccess.Models;
using Obverel.Domain.DataAccess.Repository.Common.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Microsoft.Extensions.Logging;
using System;
using System.Data;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository
{
    public class EscalationRuleRepository : DapperRepository, IEscalationRuleRepository, IActivatable
    {

        public EscalationRuleRepository(IDbConnection connection, ILogger<EscalationRuleRepository> logger) 
            : base(connection, logger)
        {
        }

        /// <summary>
        /// Columns are aliased to Id and Name so Dapper can map them by name; when no rule matches,
        /// first-or-default gives the type's default.
        /// </summary>
        public async Task<EscalationRule> GetById(int escalationRuleId)
            => await QueryFirstOrDefaultAsync<EscalationRule>(@"SELECT EscalationRuleID AS [Id], EscName AS [Name] FROM EscalationRules WHERE EscalationRuleID = @Id", new { Id = escalationRuleId });

        /// <summary>
        /// Same update-then-read-back steps as for departments: Inactive holds the inverse of
        /// isActive, and 1 ^ Inactive returns true for an active rule.
        /// </summary>
        public async Task<bool> SetActiveStatus(int id, bool isActive, string initiatingUserId)
        {
            var query = new SqlKata.Query("EscalationRules")
                .AsUpdate(new
                {
                    Inactive = !isActive,
                    ModifiedBy = initiatingUserId,
                    ModifiedDate = DateTime.Now
                })
                .Where("EscalationRuleID", id);

            var queryResult = Compile(query);
            await _connection.ExecuteAsync(queryResult.Sql, queryResult.NamedBindings);

            var selectQuery = new SqlKata.Query("EscalationRules")
                .SelectRaw("1 ^ Inactive")
                .Where("EscalationRuleID", id);

            var selectQueryResult = Compile(selectQuery);
            return await _connection.ExecuteScalarAsync<bool>(selectQueryResult.Sql, selectQueryResult.NamedBindings);
        }
    }
}
