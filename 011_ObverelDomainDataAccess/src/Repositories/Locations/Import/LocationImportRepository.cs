/*
 * Bulk-creates locations by serializing the whole collection to JSON and letting SQL Server shred
 * it with OPENJSON in a single INSERT…SELECT. All rows therefore go in one statement and one round
 * trip. Every row gets the same CreatedBy value and a server-side GETDATE() timestamp.
 */
using Dapper;
using Obverel.Domain.DataAccess.Repository.Locations.Import.Interfaces;
using Obverel.Domain.Models.Location;
using Microsoft.Extensions.Logging;
using System.Data;
using System.Text.Json;

namespace Obverel.Domain.DataAccess.Repository.Locations.Import;

public class LocationImportRepository : DapperRepository, ILocationImportRepository
{
    public LocationImportRepository(IDbConnection connection, ILogger<LocationImportRepository> logger) : base(connection, logger) { }

    public async Task ImportLocations(IEnumerable<CreateLocation> locations, string initiatingUserId)
    {
        // An empty collection serializes to [] and inserts no rows.
        await _connection.ExecuteAsync(_jsonInsert, new
        {
            json = JsonSerializer.Serialize(locations),
            createdBy = initiatingUserId
        });
    }

    /// <summary>
    /// The WITH clause maps JSON property paths to typed columns. The paths must match the names
    /// JsonSerializer writes for CreateLocation properties, such as Id, Udf1 and OrganizationId. A
    /// path absent from an element yields NULL for that column.
    /// </summary>
    private const string _jsonInsert = @"INSERT INTO Locations (LocationID, LocationName, LocationAddress1, LocationAddress2, LocationCity, LocationState, LocationZip, LocationCountry, LocationPhone, LocationPhone2, LocationFax, LocationEmail, LocationContactPerson, RegionID, UserDef1, UserDef2, UserDef3, OrganizationID, CreatedBy, CreatedDate)
            SELECT ID, Name, Address1, Address2, City, State, Zip, Country, Phone, Phone2, Fax, Email, ContactPerson, RegionID, UserDef1, UserDef2, UserDef3, OrganizationID, @createdBy, GETDATE()
            FROM OPENJSON(@json)
            WITH (
                ID VARCHAR(25) '$.Id',
                Name VARCHAR(50) '$.Name',
                Address1 VARCHAR(50) '$.Address1',
                Address2 VARCHAR(50) '$.Address2',
                City VARCHAR(50) '$.City',
                State VARCHAR(50) '$.State',
                Zip VARCHAR(50) '$.Zip',
                Country VARCHAR(50) '$.Country',
                Phone VARCHAR(50) '$.Phone',
                Phone2 VARCHAR(50) '$.Phone2',
                Fax VARCHAR(50) '$.Fax',
                Email VARCHAR(100) '$.Email',
                ContactPerson VARCHAR(50) '$.ContactPerson',
                RegionID INT '$.RegionId',
                UserDef1 VARCHAR(50) '$.Udf1',
                UserDef2 VARCHAR(50) '$.Udf2',
                UserDef3 VARCHAR(50) '$.Udf3',
                OrganizationID INT '$.OrganizationId'
            );";
}
