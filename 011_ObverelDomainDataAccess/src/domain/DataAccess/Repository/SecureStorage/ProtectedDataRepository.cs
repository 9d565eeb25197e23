/*
 * Stores, reads, updates and deletes SecureDataContainer values in the ProtectedData table, keyed
 * by a Guid Id. Each method builds a SqlKata query, compiles it through the inherited Compile, and
 * runs the SQL with its named bindings through Dapper on the shared connection. Two static
 * converters copy the same five fields between SecureDataContainer and the ProtectedData row model
 * in both directions.
 */
using Dapper;
using Obverel.Domain.Models.ProtectedData;
using Obverel.Domain.Models.SecureStorage;
using Microsoft.Extensions.Logging;
using SqlKata;
using System.Data;

namespace Obverel.Domain.DataAccess.Repository.SecureStorage;

public class ProtectedDataRepository(IDbConnection connection, 
                    ILogger<ProtectedDataRepository> logger) : DapperRepository(connection, logger), IProtectedDataRepository
{
    public async Task DeleteAsync(Guid id)
    {
        // Building the SQL Query
        var query = new Query("ProtectedData")
            .AsDelete().Where(nameof(ProtectedData.Id), id);

        var compiled = Compile(query);
        // Deleting an id with no row affects nothing and raises no error, because the affected-row
        // count from ExecuteAsync is discarded.
        await this._connection.ExecuteAsync(compiled.Sql, compiled.NamedBindings);
    }

    public async Task<SecureDataContainer?> FindAsync(Guid id)
    {
        // The pd alias prefixes the Id column.
        var query = new Query("ProtectedData AS pd")
                .Where("pd." + nameof(ProtectedData.Id), id);

        var compiled = Compile(query);
        // QuerySingleOrDefaultAsync gives null when no row matches, which passes through as a null
        // result, and throws if more than one row shares the id.
        var protectedData = await _connection.QuerySingleOrDefaultAsync<ProtectedData>(compiled.Sql, compiled.NamedBindings);
        return protectedData == null ? null : ConvertFromProtectedData(protectedData);
    }

    public async Task InsertAndSaveAsync(SecureDataContainer data)
    {
        var protectedData = ConvertToProtectedData(data);

        // Id is written from the container, so the caller supplies the Guid rather than the
        // database generating it.
        var query = new Query("ProtectedData")
            .AsInsert(new { protectedData.Id, protectedData.Data, protectedData.Salt, protectedData.Method, protectedData.CreatedDate });

        var compiled = Compile(query);
        await this._connection.ExecuteAsync(compiled.Sql, compiled.NamedBindings);
    }

    public async Task UpdateAndSaveAsync(SecureDataContainer data)
    {
        var protectedData = ConvertToProtectedData(data);

        // All stored fields except Id are overwritten and Id only selects the row; an unknown Id
        // updates nothing without error.
        var query = new Query("ProtectedData")
            .AsUpdate(new {protectedData.Data, protectedData.Salt, protectedData.Method, protectedData.CreatedDate})
            .Where(nameof(ProtectedData.Id), protectedData.Id);

        var compiled = Compile(query);
        await this._connection.ExecuteAsync(compiled.Sql, compiled.NamedBindings);
    }

    private static SecureDataContainer ConvertFromProtectedData(ProtectedData protectedData)
    {
        SecureDataContainer secureData = new SecureDataContainer(protectedData.Id, protectedData.Data, protectedData.Salt,
            protectedData.Method, protectedData.CreatedDate);

        return secureData;
    }

    private static ProtectedData ConvertToProtectedData(SecureDataContainer secureData)
    {
        return new()
        {
            Id = secureData.Id,
            Data = secureData.Data,
            Salt = secureData.Salt,
            Method = secureData.Method,
            CreatedDate = secureData.CreatedDate
        };
    }
}
