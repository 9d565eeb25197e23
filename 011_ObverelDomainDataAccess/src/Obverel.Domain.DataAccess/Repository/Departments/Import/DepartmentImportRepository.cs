/*
 * Bulk-inserts departments in one SQL Server statement: it serializes them to a JSON array and
 * splits that array into rows on the server with OPENJSON.
 */
using System.Data;
using System.Text.Json;
using Dapper;
using Obverel.Domain.DataAccess.Repository.Departments.Import.Interfaces;
using Obverel.Domain.Models.Department;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.DataAccess.Repository.Departments.Import;

public class DepartmentImportRepository(IDbConnection connection, ILogger<DepartmentImportRepository> logger) : DapperRepository(connection, logger), IDepartmentImportRepository
{
    /// <summary>
    /// OPENJSON reads each element's Name and IsInternal properties, so the serialized
    /// CreateDepartment must use those names. Name is read as VARCHAR(50), and CreatedDate comes
    /// from the server clock.
    /// </summary>
    private const string _jsonInsert = @"INSERT INTO Departments (DepartmentName, Internal, CreatedBy, CreatedDate)
            SELECT Name, IsInternal, @createdBy, GETDATE()
            FROM OPENJSON(@json)
            WITH (
                Name VARCHAR(50) '$.Name',
                IsInternal BIT '$.IsInternal'
            );";
    
    /// <summary>
    /// Every inserted row gets the same CreatedBy, and an empty sequence serializes to [] and
    /// inserts nothing.
    /// </summary>
    public async Task ImportDepartments(IEnumerable<CreateDepartment> departments, string initiatingUserId)
    {
        await _connection.ExecuteAsync(_jsonInsert, new
        {
            json = JsonSerializer.Serialize(departments), 
            createdBy = initiatingUserId
        });
    }
}
