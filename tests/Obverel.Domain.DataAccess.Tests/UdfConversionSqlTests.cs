using Microsoft.Extensions.Logging.Abstractions;
using Obverel.Domain.DataAccess.Repository.Issues.UserDefined;
using Xunit;

namespace Obverel.Domain.DataAccess.Tests;

public class UdfConversionSqlTests
{
    private readonly FakeConnection _db = new();

    // A single-select list becomes a multi-select one: the field type written is the multi-select key (10) that the
    // multi-select list repositories write and look UDFs up by.
    [Fact]
    public async Task ConvertingASingleSelectListWritesTheMultiSelectFieldType()
    {
        var repository = new UserDefinedFieldsRepository(_db, NullLogger<UserDefinedFieldsRepository>.Instance);

        await repository.ConvertSingleSelectToMultiSelect(4, "admin");

        // The new field type is the first bound value, so the test reads it from p0.
        Assert.StartsWith("UPDATE [UDFields] SET [FieldType] = @p0", _db.Last.CommandText);
        Assert.Equal(10, _db.Last["p0"]);
    }
}
