/*
 * Checks the write commands the repositories send, against the fake connection. The first case is
 * an insert that reads back its own identity in one command. The others are a region import passed
 * as a single JSON parameter, and a bulk audit insert whose returned ids are paired with the
 * inputs by position.
 */
using System.Text.Json;
using Microsoft.Extensions.Logging.Abstractions;
using Obverel.Domain.DataAccess.Repository;
using Obverel.Domain.DataAccess.Repository.Issues.Create;
using Obverel.Domain.DataAccess.Repository.Issues.History;
using Obverel.Domain.DataAccess.Repository.Regions.Import;
using Obverel.Domain.Models.Issue.Create.ServiceLevelIssues;
using Obverel.Domain.Models.Issue.History.IssueAuditHistory;
using Obverel.Domain.Models.Region;
using Xunit;

namespace Obverel.Domain.DataAccess.Tests;

/// <summary>
/// The commands that the repositories send to write rows (inserts that hand back the new row's id, imports),
/// run against a recording connection.
/// </summary>
public class RepositoryWriteSqlTests
{
    private readonly FakeConnection _db = new();

    [Fact]
    public async Task ServiceLevelIssueCreate_ReturnsTheIdOfItsOwnInsert()
    {
        // The queued 42 is the identity the insert hands back.
        _db.Results.Enqueue(42);
        var repository = new IssueSlaRepository(_db, NullLogger<DapperRepository>.Instance);

        var id = await repository.CreateServiceLevelIssue(new CreateServiceLevelIssue { IssueIid = 12, SeverityIid = 2, AgreementIid = 3 });

        Assert.Equal(42, id);
        // Only one command is sent, so the id comes from the same statement as the insert.
        var insert = Assert.Single(_db.Commands);
        Assert.Contains("INSERT INTO [ServiceLevelIssues]", insert.CommandText);
        Assert.Contains("SCOPE_IDENTITY()", insert.CommandText);
    }

    [Fact]
    public async Task RegionImport_StoresCodeAndNameEncodedAsASingleCreateDoes()
    {
        var repository = new RegionImportRepository(_db, NullLogger<RegionImportRepository>.Instance);

        // The import must encode R&D and O'Neil <North> as a single create does, with HTML
        // entities for &, < and > and a doubled quote.
        await repository.ImportRegions([new CreateRegion { Code = "R&D", Name = "O'Neil <North>" }], "admin");

        var region = Assert.Single(JsonSerializer.Deserialize<List<CreateRegion>>((string)_db.Last["json"]));
        Assert.Equal(("R&amp;D", "O''Neil &lt;North&gt;"), (region.Code, region.Name));
    }

    [Fact]
    public async Task IssueAuditBulkInsert_NumbersTheAuditsInInputOrderSoLargeFieldsGetTheirOwnAuditId()
    {
        // Audit ids come back as 11 then 10, not in input order.
        _db.Results.Enqueue(FakeConnection.Rows([("AuditID", 11)], [("AuditID", 10)]));
        var repository = new IssueAuditCreateRepository(_db, NullLogger<IssueAuditCreateRepository>.Instance);

        await repository.BulkInsertIssueAudits([
            new GenericIssueAudit { IssueNbr = 5, Type = "Description", AuditField = AuditField.IssueDescription, OldValue = "old", NewValue = "new" },
            new GenericIssueAudit { IssueNbr = 5, Type = "Status", AuditField = AuditField.Status, OldValue = "Open", NewValue = "Closed" }]);

        // Inserted rows follow their position in the JSON array, cast to int so positions sort
        // numerically. The only large-field row is the description's. It must carry 10, the
        // smaller id, which belongs to the first input audit, not the 11 read first.
        Assert.Contains("ORDER BY CAST(j.[key] AS INT)", _db.Commands[0].CommandText);
        Assert.All(JsonSerializer.Deserialize<List<LargeFieldIssueAudit>>((string)_db.Last["json"]), f => Assert.Equal(10, f.AuditID));
    }
}
