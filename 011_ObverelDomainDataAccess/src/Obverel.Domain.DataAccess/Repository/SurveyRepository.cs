/*
 * Persists survey data with SqlKata queries that the base repository compiles and Dapper runs.
 * Attachments and responses are plain inserts. The sur_id_generation table hands out IDs per
 * category: a caller reads the next ID with GetNextAvailableId, then claims it with
 * UpdateNextAvailableId, which fails if another caller claimed it first.
 */
using Dapper;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models.Surveys;
using Microsoft.Extensions.Logging;
using SqlKata;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository
{
    public class SurveyRepository : DapperRepository, ISurveyRepository
    {
        public SurveyRepository(IDbConnection connection, ILogger<SurveyRepository> logger) : base(connection, logger)
        {
        }

        public async Task InsertAttachment(SurveyAttachment attachment)
        {
            // SqlKata takes the anonymous object's property names as the column names, so renaming
            // a property renames the target column.
            var query = new Query("Sur_Attachments").AsInsert(new
            {
                attachment.SurveyId,
                attachment.ResponseId,
                attachment.ItemId,
                attachment.FileName,
                attachment.OriginalFileName,
                attachment.CreatedBy,
                attachment.CreatedDate,
                attachment.FileSizeInKb
            });

            var sql = Compile(query);
            await _connection.ExecuteAsync(sql.Sql, sql.NamedBindings);
        }

        public async Task InsertSurveyResponse(SurveyResponse response)
        {
            var query = new Query("sur_response").AsInsert(new
            {
                response.ResponseId,
                response.SurveyId,
                response.EmailAddressId,
                response.AnonymousUserId,
                response.UserName,
                response.ResponseStartDate,
                response.ResponseEndDate,
                response.IpAddress,
                response.CompletedYesNo,
                response.IssueNumber
            });

            var sql = Compile(query);
            await _connection.ExecuteAsync(sql.Sql, sql.NamedBindings);
        }

        public async Task<int?> GetNextAvailableId(string category)
        {
            var query = new Query("sur_id_generation")
                .Select("next_available_id")
                .Where("name", category);

            var sql = Compile(query);
            // Yields null when no row has this category name.
            return await _connection.ExecuteScalarAsync<int?>(sql.Sql, sql.NamedBindings);
        }

        public async Task UpdateNextAvailableId(int id, string category)
        {
            // The update only matches while the stored value still equals id. For example, two
            // callers both read 41; the first moves it to 42, and the second's update then touches
            // no rows.
            var query = new Query("sur_id_generation")
                .AsUpdate(new Dictionary<string, object>
                {
                    { "next_available_id", id + 1 }
                })
                .Where("next_available_id", id)
                 .Where("name", category);

            var sql = Compile(query);
            var affected = await _connection.ExecuteAsync(sql.Sql, sql.NamedBindings);
            // Zero rows also results when the category does not exist, so that case throws the
            // same exception.
            if (affected == 0)
            {
                throw new DBConcurrencyException($"The next available id {id} for category '{category}' has already been taken.");
            }
        }
    }
}
