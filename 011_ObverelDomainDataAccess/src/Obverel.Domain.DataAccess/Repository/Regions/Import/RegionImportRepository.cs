/*
 * Inserts many regions in one statement by serializing them to JSON and letting SQL Server's
 * OPENJSON turn the array into rows.
 */
using Dapper;
using Obverel.Domain.DataAccess.Repository.Regions.Import.Interface;
using static Obverel.Domain.Encoding.LegacyEncoding;
using Obverel.Domain.Models.Region;
using Microsoft.Extensions.Logging;
using System.Data;
using System.Text.Json;

namespace Obverel.Domain.DataAccess.Repository.Regions.Import;

public class RegionImportRepository(IDbConnection connection, ILogger<RegionImportRepository> logger)
    : DapperRepository(connection, logger), IRegionImportRepository
{
    private const string _jsonInsert = """
        INSERT INTO Regions (RegionCode, RegionName, CreatedBy, CreatedDate)
            SELECT Code, Name, @createdBy, GETDATE()
            FROM OPENJSON(@json)
            WITH (
                Code VARCHAR(25) '$.Code',
                Name VARCHAR(50) '$.Name'
            );
        """;

    public async Task ImportRegions(IEnumerable<CreateRegion> regionsToImport, string initiatingUserId)
    {
        // Code and Name are encoded with the same encoder RegionsRepository uses on Create, so
        // imported rows are stored in the same form. An empty input serializes to "[]" and inserts
        // no rows.
        _ = await _connection.ExecuteAsync(
            _jsonInsert,
            new
            {
                json = JsonSerializer.Serialize(regionsToImport.Select(r => new CreateRegion { Code = HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(r.Code), Name = HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(r.Name) })),
                createdBy = initiatingUserId,
            });
    }
}
