/*
 * Stores and reads SecureDataContainer records in a ProtectedData table with Dapper SQL, passing
 * each query as a delegate to the base class's PerformActionOnOpenConnection along with the
 * injected connection.
 */
using Dapper;
using Obverel.Domain.DataAccess.Repository.SecureStorage;
using Obverel.Domain.Models.SecureStorage;
using Obverel.Services.Email.Incoming.Common;
using Microsoft.Extensions.Logging;
using System;
using System.Data;
using System.Threading.Tasks;

namespace Obverel.Services.Email.Incoming.EmailRetrieverService
{
    public class DapperProtectedDataRepository : DapperBase, IProtectedDataRepository
    {
        public DapperProtectedDataRepository(IDbConnection connection, ILogger<DapperProtectedDataRepository> logger) : base(connection, logger)
        {
        }

        public async Task DeleteAsync(Guid id)
        {
            // Dapper's ExecuteAsync returns the affected row count, which is discarded here, so
            // deleting an id with no row completes without error.
            await PerformActionOnOpenConnection(conn => conn.ExecuteAsync("DELETE FROM ProtectedData WHERE Id = @Id",
                new {
                    Id = id
                }));
        }

        public Task<SecureDataContainer> FindAsync(Guid id)
        {
            // QuerySingleAsync throws unless exactly one row matches, so an unknown id surfaces as
            // an exception rather than null.
            return PerformActionOnOpenConnection(conn => conn.QuerySingleAsync<SecureDataContainer>("SELECT Id, Data, Salt, Method, CreatedDate FROM ProtectedData WHERE Id = @Id",
                new
                {
                    Id = id
                }));
        }

        public Task InsertAndSaveAsync(SecureDataContainer data)
        {
            // Dapper binds each @ parameter from the same-named property of data, so
            // SecureDataContainer must expose Id, Data, Salt, Method and CreatedDate.
            return PerformActionOnOpenConnection(conn => conn.ExecuteAsync(@"INSERT INTO ProtectedData (Id, Data, Salt, Method, CreatedDate)
                VALUES(@Id, @Data, @Salt, @Method, @CreatedDate)", data));
        }

        public Task UpdateAndSaveAsync(SecureDataContainer data)
        {
            // An id with no matching row updates nothing and raises no error; CreatedDate is
            // overwritten along with the other columns.
            return PerformActionOnOpenConnection(conn => conn.ExecuteAsync(@"Update ProtectedData 
                SET Data = @Data,
                    Salt = @Salt,
                    Method = @Method,
                    CreatedDate = @CreatedDate
                Where Id = @Id", data));
        }
    }
}
