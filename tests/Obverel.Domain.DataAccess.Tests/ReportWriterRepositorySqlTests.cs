/*
 * Checks the SQL that ReportWriterRepository sends through FakeConnection and how it maps the rows
 * it gets back. The search test queues one result table, then runs GetReports with a name filter,
 * paging and a sort. It inspects the last command's text and parameter values and the decoded
 * page. The conversion test queues one scalar, runs the two conversion calls in order, and
 * inspects the commands they created by position.
 */
using System.Data;
using Microsoft.Extensions.Logging.Abstractions;
using Obverel.Domain.DataAccess.Repository.ReportWriter;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.ReportWriter;
using Obverel.Domain.Models.UserDefinedFields;
using Xunit;

namespace Obverel.Domain.DataAccess.Tests;

/// <summary>Report Writer: the saved-report search and the report writer side of a UDF's single to multi select conversion.</summary>
public class ReportWriterRepositorySqlTests
{
    private readonly FakeConnection _db = new();

    [Fact]
    public async Task GetReports_FiltersByEncodedNameSortsPagesAndDecodes()
    {
        // The row holds the name with a doubled apostrophe, the form the search is expected to
        // send as its parameter. TotalItems 1 becomes page.TotalItems, and the row's "O''Neil"
        // must come back to the caller as "O'Neil".
        _db.Results.Enqueue(FakeConnection.Rows([("ReportId", 4), ("QueryId", 2), ("Name", "O''Neil"), ("TotalItems", 1)]));
        var repository = new ReportWriterRepository(_db, NullLogger<ReportWriterRepository>.Instance);
        var filter = new ReportFilter
        {
            Name = new StringFilter { Type = StringMatchType.ExactMatch, Values = ["O'Neil"] },
            PageNumber = 2,
            PageSize = 5,
            Sorts = [new Sort<ReportSortOption>(ReportSortOption.CreatedDate, SortDirection.Descending)],
        };

        var page = await repository.GetReports(filter);

        var sql = _db.Last.CommandText;
        Assert.Contains("FROM [rwReport] AS [r]", sql);
        Assert.Contains("[r].[rwReportName] IN (@p", sql);
        Assert.Contains("O''Neil", _db.Last.Values);
        Assert.Contains("ORDER BY [CreatedDate] DESC", sql);
        Assert.Contains("OFFSET @p", sql);
        // "5" is the page size; it is found among the parameter values because FakeCommand.Values
        // turns every value into a string.
        Assert.Contains("5", _db.Last.Values);
        var report = Assert.Single(page.Items);
        Assert.Equal((4, 2, "O'Neil", 1), (report.ReportId, report.QueryId, report.Name, page.TotalItems));
    }

    [Fact]
    public async Task SingleToMultiSelect_ConvertsSavedReportsThenAddsTheUdfAsMultiSelectAfterTheHighestKey()
    {
        // 41 answers the MAX(rwKeyID) scalar query. The insert must pass it on as DataSetRwKeyID.
        _db.Results.Enqueue(41);
        var repository = new ReportWriterRepository(_db, NullLogger<ReportWriterRepository>.Instance);

        await repository.ConvertExistingReportWriterDataFromSingleToMultiSelectUdf(9);
        await repository.CreateNewReportWriterDataAfterConversionOfUdfFromSingleToMultiSelect(9);

        // Commands[0] is the convert procedure from the first call, Commands[1] the MAX query, and
        // Last the insert. This holds only if the second call creates the MAX query before the
        // insert.
        var (convert, insert) = (_db.Commands[0], _db.Last);
        Assert.Equal((CommandType.StoredProcedure, "sp_rwUDF_ConvertSingleToMultiSelect", 9), (convert.CommandType, convert.CommandText, convert["UDFieldsID"]));
        Assert.Contains("MAX(rwKeyID)", _db.Commands[1].CommandText);
        Assert.Equal((CommandType.StoredProcedure, "sp_rwDataSetUDF_Ins"), (insert.CommandType, insert.CommandText));
        // The UdfType is cast to int because the parameter is expected to carry the enum's integer
        // value.
        Assert.Equal((9, (int)UdfType.MultiSelect, 41), (insert["UDFieldsID"], insert["UDFType"], insert["DataSetRwKeyID"]));
    }
}
