/*
 * Reads template records, which are rows in the Users table with RecordType Template and no
 * SystemUser value. Each lookup starts from GetBaseQuery, adds its own filter, compiles the
 * SqlKata query through the base repository and maps the aliased columns onto Template with
 * Dapper. DoesExist applies the same two conditions in a count query.
 */
using Dapper;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models.Template;
using Microsoft.Extensions.Logging;
using SqlKata;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository
{
    public class TemplateRepository : DapperRepository, ITemplateRepository, IExistingEntityRepository<string>
    {
        public TemplateRepository(IDbConnection connection, ILogger<TemplateRepository> logger) : base(connection, logger)
        {
        }

        public Task<IEnumerable<Template>> Get(TemplateFilter filter)
        {
            var query = GetBaseQuery()
                .AddFilters(filter);

            var compiled = Compile(query);

            return _connection.QueryAsync<Template>(compiled.Sql, compiled.NamedBindings);
        }

        public Task<Template?> GetByIidAsync(int userNumber)
        {
            var query = GetBaseQuery()
                .Where("u.UserNbr", userNumber);

            var compiled = Compile(query);

            // QuerySingleOrDefaultAsync yields null when no row matches and throws when more than
            // one does.
            return _connection.QuerySingleOrDefaultAsync<Template>(compiled.Sql, compiled.NamedBindings);
        }

        /// <summary>
        /// Blocking counterpart of GetByIidAsync, running the same query synchronously.
        /// </summary>
        public Template? GetByIid(int userNumber)
        {
            var query = GetBaseQuery()
                .Where("u.UserNbr", userNumber);

            var compiled = Compile(query);

            return _connection.QuerySingleOrDefault<Template>(compiled.Sql, compiled.NamedBindings);
        }

        public Task<Template?> GetById(string userId)
        {
            var query = GetBaseQuery()
                .Where("u.UserId", userId);

            var compiled = Compile(query);

            return _connection.QuerySingleOrDefaultAsync<Template>(compiled.Sql, compiled.NamedBindings);
        }

        public async Task<bool> DoesExist(string id)
        {
            // The RecordType and SystemUser conditions must stay in step with GetBaseQuery, or
            // DoesExist could report an ID that the Get methods cannot load.
            var query = new Query("Users")
                .AsCount()
                    .Where("RecordType", "Template")
                    .WhereNull("SystemUser")
                    .Where("UserID", id);

            var clause = Compile(query);

            var exists = await _connection
                .ExecuteScalarAsync<int>(clause.Sql, clause.NamedBindings);
            return exists > 0;
        }

        private Query GetBaseQuery()
        {
            // Dapper maps result columns to members by name, so these aliases decide which
            // Template members receive the values.
            return new Query("Users AS u")
                .Select(
                    "u.UserId AS Id",
                    "u.UserNbr AS Iid",
                    "u.PrimaryOrganizationId AS PrimaryOrganizationId",
                    "u.DisplayName AS DisplayName")
                .Where("u.RecordType", "Template")
                .WhereNull("u.SystemUser");
        }
    }
}
