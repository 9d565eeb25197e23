/*
 * Reads and writes rows of the IEM_EmailTokens table by building each statement with SqlKata,
 * turning it into SQL and named bindings through the base class's Compile, and running it with
 * Dapper on the inherited connection. The select queries alias IEM_EmailTokenID to Id so that rows
 * map onto IncomingEmailTokens. Both delete paths go through CompileDeleteForAdminAuditing, which
 * receives the key column name and the initiating user. SetActiveStatus runs two statements in
 * turn, an update and then a read-back of the stored flag.
 */
using Dapper;
using Obverel.Domain.DataAccess.Repository.Common.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models.Email;
using Microsoft.Extensions.Logging;
using System.Data;

namespace Obverel.Domain.DataAccess.Repository
{
    public class IemEmailTokenRepository(IDbConnection connection, ILogger<DapperRepository> logger) : DapperRepository(connection, logger), IIemEmailTokenRepository, IActivatable
    {
        /// <summary>
        /// Returns every token row, active or inactive, with no ORDER BY, so the row order is left
        /// to the database.
        /// </summary>
        public async Task<IEnumerable<IncomingEmailTokens>> GetAllEmailTokens()
        {
            var queryData = Compile(
               new SqlKata.Query("IEM_EmailTokens AS iem")
               .Select("iem.{IEM_EmailTokenID AS Id, Action, MappingName, AcceptType, IsCommand, IsRemovable, Active, ModifiedBy}")
           );
            return await _connection.QueryAsync<IncomingEmailTokens>(queryData.Sql, queryData.NamedBindings);
        }

        /// <summary>
        /// Yields null when no row has the id, because QueryFirstOrDefaultAsync returns the default
        /// value for an empty result.
        /// </summary>
        public async Task<IncomingEmailTokens?> GetTokenByID(int id)
        {
            var queryData = Compile(
               new SqlKata.Query("IEM_EmailTokens AS iet")
               .Select("iet.{IEM_EmailTokenID AS Id, Action, MappingName, AcceptType, IsCommand, IsRemovable, Active, ModifiedBy}")
               .Where("iet.IEM_EmailTokenID", id)
           );
            return await _connection.QueryFirstOrDefaultAsync<IncomingEmailTokens>(queryData.Sql, queryData.NamedBindings);
        }

        /// <summary>
        /// Updates the row whose key equals token.Id and never changes the key itself; ModifiedBy
        /// is taken from the token object.
        /// </summary>
        public async Task UpdateToken(IncomingEmailTokens token, string initiatingUserId)
        {
            var queryData = Compile(
               new SqlKata.Query("IEM_EmailTokens")
               .Where("IEM_EmailTokenID", token.Id)
               .AsUpdate(new
               {
                   token.Action,
                   token.MappingName,
                   token.AcceptType,
                   token.IsCommand,
                   token.IsRemovable,
                   token.Active,
                   token.ModifiedBy
               }
               )
           );

            await _connection.ExecuteAsync(queryData.Sql, queryData.NamedBindings);
        }

        /// <summary>
        /// Inserts without IEM_EmailTokenID, so the key value comes from the database, and the new
        /// id is not read back.
        /// </summary>
        public async Task InsertToken(IncomingEmailTokens token, string initiatingUserId)
        {
            var queryData = Compile(
                new SqlKata.Query("IEM_EmailTokens")
                .AsInsert(new
                {
                    token.Action,
                    token.MappingName,
                    token.AcceptType,
                    token.IsCommand,
                    token.IsRemovable,
                    token.Active,
                    token.ModifiedBy
                })
            );

            await _connection.ExecuteAsync(queryData.Sql, queryData.NamedBindings);
        }

        /// <summary>
        /// Matches the row on token.Id alone; the SQL that runs is whatever
        /// CompileDeleteForAdminAuditing builds from this query, the key column and
        /// initiatingUserId.
        /// </summary>
        public async Task DeleteToken(IncomingEmailTokens token, string initiatingUserId)
        {
            var queryData = CompileDeleteForAdminAuditing(
                new SqlKata.Query("IEM_EmailTokens")
                .Where("IEM_EmailTokenID", token.Id)
                .AsDelete(),
                "IEM_EmailTokenID",
                initiatingUserId
                );

            await _connection.ExecuteAsync(queryData.Sql, queryData.NamedBindings);
        }

        /// <summary>
        /// Counts the other rows that share the mapping name and leaves out the token's own id, so
        /// a token being edited does not clash with itself. For example, tokenId 5 with name "X"
        /// returns true when only row 5 has "X".
        /// </summary>
        public async Task<bool> IsUnique(int tokenId, string tokenMappingName)
        {
            var queryData = Compile(
                new SqlKata.Query("IEM_EmailTokens")
                .Where("IEM_EmailTokenID", "!=", tokenId)
                .Where("MappingName", tokenMappingName)
                .AsCount()
           );

            return await _connection.ExecuteScalarAsync<int>(queryData.Sql, queryData.NamedBindings) == 0;
        }

        /// <summary>
        /// The update also stamps ModifiedBy with initiatingUserId. The follow-up read returns the
        /// Active value as stored. When no row has the id, the read finds nothing and
        /// ExecuteScalarAsync&lt;bool&gt; returns false.
        /// </summary>
        public async Task<bool> SetActiveStatus(int id, bool isActive, string initiatingUserId)
        {
            var activatingQuery = new SqlKata.Query("IEM_EmailTokens")
                .AsUpdate(new
                {
                    Active = isActive,
                    ModifiedBy = initiatingUserId,
                })
                .Where("IEM_EmailTokenID", id);

            var compiledQuery = Compile(activatingQuery);
            await _connection.ExecuteAsync(compiledQuery.Sql, compiledQuery.NamedBindings);

            var resultQuery = new SqlKata.Query("IEM_EmailTokens")
                .SelectRaw("Active")
                .Where("IEM_EmailTokenID", id);

            var compiledResultQuery = Compile(resultQuery);
            return await _connection.ExecuteScalarAsync<bool>(compiledResultQuery.Sql, compiledResultQuery.NamedBindings);
        }

        /// <summary>
        /// Matches tokens whose Action text after the first colon equals "UDF-" plus the id, so id
        /// 12 matches "Field:UDF-12". When Action has no colon, CHARINDEX gives 0 and the whole
        /// Action is compared. The value is bound as a parameter.
        /// </summary>
        public async Task DeleteUserDefinedFieldToken(int userDefinedFieldIid, string initiatingUserId)
        {
            var queryData = CompileDeleteForAdminAuditing(
                new SqlKata.Query("IEM_EmailTokens")
                    .WhereRaw(
                        "SUBSTRING(Action, CHARINDEX(':', Action) + 1, LEN(Action)) = ?",
                        $"UDF-{userDefinedFieldIid}"
                    ),
                "IEM_EmailTokenID",
                initiatingUserId);

            await _connection.ExecuteAsync(queryData.Sql, queryData.NamedBindings);
        }
    }
}
