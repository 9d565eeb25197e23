/*
 * Tests the version 1 note endpoints through ApiV1Server against a substituted Note repository. It
 * checks that listing and creating notes reach their stored procedures with the right parameters,
 * and that the results are shaped into the HTTP response.
 */
using System.Net;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using NSubstitute;
using Obverel.API.Data.Models.Infrastructure.Database;
using Obverel.API.Data.Models.Models.NoteModels;
using Obverel.API.Data.Models.Repository;
using Obverel.DataModels.DTOs;
using Obverel.Domain.Common.Properties;
using Xunit;

namespace Obverel.API.Tests;

public class NoteTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so the server's shared state is reset before
    /// every test.
    /// </summary>
    public NoteTests() => ApiV1Server.Reset();

    [Fact]
    public async Task TheNotesOfAnIssueAreListedThroughTheirStoredProcedure()
    {
        ApiV1Server.ExistenceCheckFindsAll<ReadNoteDTO, Note>();
        // The stub only answers when the IssueNumber parameter is 41, the number in the requested
        // route; any other value leaves the call unmatched.
        ApiV1Server.Repository<Note>().ExecuteStoredProcedureAsync<ReadNoteDTO>(CommonSettings.Default.GetNotesForIssueNumberStoredProcedureName,
                Arg.Is<IDictionary<string, object>>(p => (int)p["IssueNumber"] == 41), Arg.Any<UnitOfWorkOptions>(), false)
            .Returns(new StoredProcedureExecutionResults<ReadNoteDTO> { Results = new[]
            {
                new ReadNoteDTO { NoteID = 1, IssueNumber = 41, NoteText = "Printer jams" },
                new ReadNoteDTO { NoteID = 2, IssueNumber = 41, NoteText = "Roller replaced" },
            } });

        var response = await ApiV1Server.SendAsync(HttpMethod.Get, "v1/notes/issue/41");

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        // The notes come back inside a Collection property, in the order the stored procedure
        // returned them.
        var collection = (JArray)JObject.Parse(await response.Content.ReadAsStringAsync())["Collection"];
        Assert.Equal(new[] { "Printer jams", "Roller replaced" }, collection.Select(note => (string)note["NoteText"]));
    }

    [Fact]
    public async Task ANoteIsCreatedThroughItsStoredProcedure()
    {
        ApiV1Server.ExistenceCheckFindsAll<ReadNoteDTO, Note>();
        var notes = ApiV1Server.Repository<Note>();
        // Any transaction call runs the work delegate it is given directly and returns that
        // delegate's result, so the insert inside it runs once.
        notes.ExecuteTransactionWithRetryLoopAsync<int>(default).ReturnsForAnyArgs(c => c.Arg<Func<Task<int>>>()());
        // The new note's id comes back through the InputOutput parameter @NoteID rather than as a
        // result row, and the test expects it as the response body.
        notes.ExecuteStoredProcedureAsync<decimal>(CommonSettings.Default.InsertNoteWithChunkingStoredProcedureName, Arg.Any<IDictionary<string, object>>(), Arg.Any<UnitOfWorkOptions>())
            .Returns(new StoredProcedureExecutionResults<decimal> { StoredProcedure = new StoredProcedure { Parameters = new[]
            {
                new StoredProcedureParameter { Name = "@NoteID", Value = 12, Direction = StoredProcedureParameter.ParameterDirection.InputOutput },
            } } });

        var response = await ApiV1Server.SendAsync(HttpMethod.Post, "v1/notes/",
            new CreateNoteDTO { IssueNumber = 41, NoteText = "Called the user back", CreatedBy = "jsmith", CreatedDate = new DateTime(2026, 1, 2) });

        Assert.Equal(HttpStatusCode.Created, response.StatusCode);
        Assert.Equal("12", await response.Content.ReadAsStringAsync());
        // Exactly one insert call must carry the posted issue number, text and author.
        await notes.Received(1).ExecuteStoredProcedureAsync<decimal>(CommonSettings.Default.InsertNoteWithChunkingStoredProcedureName,
            Arg.Is<IDictionary<string, object>>(p => (int)p["IssueNumber"] == 41 && (string)p["NoteText"] == "Called the user back" && (string)p["CreatedBy"] == "jsmith"),
            Arg.Any<UnitOfWorkOptions>());
    }
}
