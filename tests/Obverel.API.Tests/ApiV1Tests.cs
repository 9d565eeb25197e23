/*
 * Exercises the in-memory API from ApiV1Server in three ways. Some tests call controller methods
 * directly, which skips the Web API filters and the OWIN chain. Others send unsigned requests with
 * GetAsync, which go straight to Web API without the licence middleware. The last builds its own
 * OWIN chain from the Startup-built app. Every test arranges the shared repository fakes after the
 * constructor's Reset, so answers and recorded calls from one test never carry over to the next.
 */
using System.Linq.Expressions;
using System.Net;
using NSubstitute;
using Obverel.API.Data.Models.Infrastructure.Database;
using Obverel.API.Data.Models.Models.AttachmentModels;
using Obverel.API.Data.Models.Models.LocationModels;
using Obverel.API.Data.Models.Models.NoteModels;
using Obverel.API.Data.Models.Models.ServiceLevelAgreementModels;
using Obverel.API.Data.Models.Models.ServiceLevelModels;
using Obverel.API.Data.Models.Models.ServiceLevelSeverityModels;
using Obverel.API.Controllers;
using Obverel.API.Core;
using Obverel.API.Data.Models.Repository;
using Obverel.DataModels.DTOs;
using Owin;
using Xunit;

namespace Obverel.API.Tests;

public class ApiV1Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so this Reset runs before every test and wipes
    /// the previous test's arrangements.
    /// </summary>
    public ApiV1Tests() => ApiV1Server.Reset();

    [Fact]
    public async Task ServiceLevelsServiceLevelAgreementsAndSeveritiesAreReadByID()
    {
        // Each fake answers any filter with its one row, so the IDs passed below are not matched
        // against the rows; only the row's data reaching the result is checked.
        ApiV1Server.Repository<ServiceLevel>().SingleOrDefaultAsync(Arg.Any<Expression<Func<ServiceLevel, bool>>>()).Returns(new ServiceLevel { SLID = 3, ServiceLevel_ = "Gold" });
        ApiV1Server.Repository<ServiceLevelAgreement>().SingleOrDefaultAsync(Arg.Any<Expression<Func<ServiceLevelAgreement, bool>>>()).Returns(new ServiceLevelAgreement { SLAID = 4, SLID = 3, ClientID = 1 });
        ApiV1Server.Repository<ServiceLevelSeverity>().SingleOrDefaultAsync(Arg.Any<Expression<Func<ServiceLevelSeverity, bool>>>()).Returns(new ServiceLevelSeverity { SeverityID = 5, Severity = "High" });

        // Serializing to JSON and searching for the value keeps the assertion independent of the
        // DTO's property names.
        Assert.Contains("Gold", Newtonsoft.Json.JsonConvert.SerializeObject(await ApiV1Server.Controller<ServiceLevelsController>().GetServiceLevelForServiceLevelIDAsync(3)));
        Assert.NotNull(await ApiV1Server.Controller<ServiceLevelAgreementsController>().GetServiceLevelAgreementForServiceLevelAgreementIDAsync(4));
        Assert.Contains("High", Newtonsoft.Json.JsonConvert.SerializeObject(await ApiV1Server.Controller<ServiceLevelSeveritiesController>().GetServiceLevelSeverityForServiceLevelSeverityIDAsync(5)));
    }

    [Fact]
    public async Task LocationIsReadByItsID()
    {
        // Any filter gets this row, so the test shows only that the row is mapped into the
        // returned location.
        ApiV1Server.Repository<Location>().SingleOrDefaultAsync(Arg.Any<Expression<Func<Location, bool>>>())
            .Returns(new Location { LocationID = "HQ", LocationName = "Head office" });

        var location = await ApiV1Server.Controller<LocationsController>().GetLocationForLocationIDAsync("HQ");

        Assert.Contains("Head office", Newtonsoft.Json.JsonConvert.SerializeObject(location));
    }

    [Fact]
    public async Task NoteIsReadByItsIDThroughItsStoredProcedure()
    {
        // This answer is used only for this procedure name, a NoteID of 9 and false as the last
        // argument; a call with other arguments misses it.
        ApiV1Server.Repository<Note>().ExecuteStoredProcedureAsync<ReadNoteDTO>("[dbo].[GetNoteForNoteID]",
                Arg.Is<IDictionary<string, object>>(p => (int)p["NoteID"] == 9), Arg.Any<UnitOfWorkOptions>(), false)
            .Returns(new StoredProcedureExecutionResults<ReadNoteDTO> { Results = new[] { new ReadNoteDTO { NoteID = 9, IssueNumber = 4, NoteText = "Printer fixed" } } });

        var note = await ApiV1Server.Controller<NotesController>().GetNoteForNoteIDAsync(9);

        Assert.Equal("Printer fixed", note.NoteText);
    }

    [Fact]
    public async Task ANoteIDOfZeroIsRefusedByTheBuildersReadValidation()
    {
        // Called directly, the HttpResponseException leaves the controller method instead of
        // becoming a response, and the refusal text is carried in the exception's Response
        // content.
        var error = await Assert.ThrowsAsync<System.Web.Http.HttpResponseException>(() => ApiV1Server.Controller<NotesController>().GetNoteForNoteIDAsync(0));

        Assert.Contains("Note ID cannot be blank on read.", await error.Response.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task AttachmentIsReadWithItsStoredFileContent()
    {
        // The file is written under the relative "attachments" folder with the row's FileName, the
        // stored name, not OrigFileName.
        Directory.CreateDirectory("attachments");
        await File.WriteAllTextAsync(Path.Combine("attachments", "20260101_readme.txt"), "hello");
        ApiV1Server.Repository<Attachment>().SingleOrDefaultAsync(Arg.Any<Expression<Func<Attachment, bool>>>())
            .Returns(new Attachment { AttachmentID = 11, IssueNbr = 4, FileName = "20260101_readme.txt", OrigFileName = "readme.txt" });

        var attachment = await ApiV1Server.Controller<AttachmentsController>().GetAttachmentForAttachmentIDAsync(11);

        // The DTO reports the original name "readme.txt", not the stored "20260101_readme.txt".
        Assert.Equal("readme.txt", attachment.FileName);
        // "hello" is plain ASCII, so decoding the bytes as ASCII gives back exactly what was
        // written.
        Assert.Equal("hello", System.Text.Encoding.ASCII.GetString(attachment.FileContent));
    }

    [Fact]
    public async Task ControllersBehindTheLicenceRefuseAnUnlicensedRequest()
    {
        // GetAsync bypasses the licence middleware and the request signature, and the container's
        // licence fake answers "not licensed", so the controller side refuses with 401.
        var response = await ApiV1Server.GetAsync("v1/menuItems/7");

        Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
    }

    [Fact]
    public async Task UnknownPathIsAnsweredByTheErrorsController()
    {
        var response = await ApiV1Server.GetAsync("v1/no/such/path");

        Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
    }

    [Fact]
    public async Task MalformedIdListAndUnknownEnumNameAreRefusedAsUnprocessable()
    {
        // "1,2,3" binds to the list 1, 2, 3, SumIds returns 6, and the body is the JSON number 6.
        Assert.Equal("6", await (await ApiV1Server.GetAsync("v1/test/ids?ids=1,2,3")).Content.ReadAsStringAsync());
        // "x" is not an integer, so binding the list fails with 422 instead of skipping the item.
        Assert.Equal((HttpStatusCode)422, (await ApiV1Server.GetAsync("v1/test/ids?ids=1,x,3")).StatusCode);
        // "Someday" is no DayOfWeek name, so it is refused the same way.
        Assert.Equal((HttpStatusCode)422, (await ApiV1Server.GetAsync("v1/test/day/Someday")).StatusCode);
    }

    [Fact]
    public async Task TheRequestLogIsWrittenForAQueryThatRepeatsAParameter()
    {
        // The query repeats "ids" and ends with a bare key, "loggingEnabled", that has no value.
        var request = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, "http://localhost/v1/test/ids?ids=1&ids=2&loggingEnabled");
        // The action context holds only the request, with no controller or action descriptor.
        var actionContext = new System.Web.Http.Controllers.HttpActionContext { ControllerContext = new System.Web.Http.Controllers.HttpControllerContext { Request = request } };
        var logger = Substitute.For<NLog.ILogger>();

        await Obverel.API.Infrastructure.RequestLoggingFilter.WriteToRequestLog(actionContext, logger, () => "OnActionExecuting:  /v1/test/ids");

        // Exactly one Debug entry that begins with the factory's text shows that the repeated key
        // did not stop the log from being written.
        logger.Received(1).Debug(Arg.Is<string>(text => text.StartsWith("OnActionExecuting:  /v1/test/ids")));
    }

    [Fact]
    public async Task RequestWithoutALicenceIsRefusedByTheOwinPipeline()
    {
        var reached = false;
        // A new chain is built from the Startup app with Terminal as its last link; no granted
        // licence is set, because SendAsync clears it after each request.
        var pipeline = ApiV1Server.OwinApp.Build(new Terminal(() => reached = true));
        var context = new Microsoft.Owin.OwinContext(new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, "http://localhost/v1/menuItems/"));

        await pipeline.Invoke(context);

        // Terminal not being reached shows that the licence middleware ended the chain itself,
        // answering 403 rather than the controller's 401.
        Assert.False(reached);
        Assert.Equal(HttpStatusCode.Forbidden, context.Response.StatusCode);
    }

    /// <summary>
    /// Records that the request got through the whole chain and leaves the response untouched.
    /// </summary>
    private sealed class Terminal(Action onReached) : Microsoft.Owin.OwinMiddleware(null)
    {
        public override Task Invoke(Microsoft.Owin.IOwinContext context)
        {
            onReached();
            return Task.CompletedTask;
        }
    }
}
