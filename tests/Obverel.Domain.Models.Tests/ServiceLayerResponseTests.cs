/*
 * Tests the ServiceLayerResponse result type and the UDF value lookups used for database writes.
 * Transform maps the data only while the response is successful. PerformOperations runs async
 * steps in order into one response and stops at the first one that fails. The
 * Get…ValueForDatabaseOperation extensions pick a field by Id and return a default when no field
 * has that Id.
 */
using Obverel.Domain.Models.UserDefinedFields;
using Xunit;

namespace Obverel.Domain.Models.Tests;

public class ServiceLayerResponseTests
{
    [Fact]
    public void Transform_maps_data_only_while_successful()
    {
        var ok = new ServiceLayerResponse<int>(2).Transform(x => x * 10);
        // AddInfo<NotFound> marks the response as failed before Transform runs, so the mapped
        // value is not kept and Data stays default(int), which is 0.
        var failed = new ServiceLayerResponse<int>(2).AddInfo<NotFound>("missing").Transform(x => x * 10);

        Assert.True(ok.IsSuccess);
        Assert.Equal(20, ok.Data);
        Assert.True(failed.IsNotFound);
        Assert.False(failed.IsSuccess);
        Assert.Equal(0, failed.Data);
    }

    [Fact]
    public async Task Operations_stop_after_the_first_failure()
    {
        var ran = new List<int>();
        var response = new ServiceLayerResponse();

        // The second step returns a validation error. The third step must not run, so ran ends as
        // [1, 2], and the response takes over that error with its description.
        await response.PerformOperations(new List<Func<Task<ServiceLayerResponse>>>
        {
            () => { ran.Add(1); return Task.FromResult(new ServiceLayerResponse()); },
            () => { ran.Add(2); return Task.FromResult(new ServiceLayerResponse<object>().AddInfo<ValidationError>("bad") as ServiceLayerResponse); },
            () => { ran.Add(3); return Task.FromResult(new ServiceLayerResponse()); },
        });

        Assert.Equal(new[] { 1, 2 }, ran);
        Assert.True(response.IsValidationError);
        Assert.Equal("bad", Assert.Single(response.GetErrors).Description);
    }

    [Fact]
    public void Udf_values_for_the_database_default_when_absent()
    {
        var udfs = new List<UserDefinedFieldValue>
        {
            new TextUserDefinedFieldValue { Id = 1, Value = "text" },
            new DateUserDefinedFieldValue { Id = 4, Value = new DateTime(2024, 5, 6, 13, 14, 15) },
            new ListUserDefinedFieldValue { Id = 5, Value = 42 },
        };

        Assert.Equal("text", udfs.GetTextValueForDatabaseOperation(1));
        // A missing text field gives an empty string, while a missing list field gives null (Id 6
        // below).
        Assert.Equal(string.Empty, udfs.GetTextValueForDatabaseOperation(2));
        // The date lookup drops the time of day, so 13:14:15 on 6 May becomes midnight of that
        // day.
        Assert.Equal(new DateTime(2024, 5, 6), udfs.GetDateValueForDatabaseOperation(4));
        Assert.Equal(42, udfs.GetListValueForDatabaseOperation(5));
        Assert.Null(udfs.GetListValueForDatabaseOperation(6));
    }
}
