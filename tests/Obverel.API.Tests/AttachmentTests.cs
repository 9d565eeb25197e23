/*
 * Drives the attachment endpoints end to end with ApiV1Server.SendAsync: signed requests, the
 * licence middleware with a granted licence, and then Web API. The two read tests write real files
 * under the attachments root and back the repository with three rows through Holds, so filtering
 * by issue and ordering run in the project's Repository over an in-memory table. The create test
 * fakes the database side instead: the existence check, a transaction that runs its body, and an
 * insert procedure that returns the new ID. It then checks the stored file on disk and the
 * insert's arguments.
 */
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using NSubstitute;
using Obverel.API.Data.Models.Infrastructure.Database;
using Obverel.API.Data.Models.Models.AttachmentModels;
using Obverel.API.Data.Models.Repository;
using Obverel.DataModels.DTOs;
using Obverel.Domain.Common.Properties;
using Xunit;

namespace Obverel.API.Tests;

public class AttachmentTests
{
    public AttachmentTests() => ApiV1Server.Reset();

    [Fact]
    public async Task TheAttachmentsOfAnIssueAreListedWithTheirContent()
    {
        // Issue 4 has two attachments and issue 5 has one, so the issue filter is visible in the
        // result.
        HoldTwoAttachmentsOfIssueFourAndOneOfIssueFive();

        var response = await ApiV1Server.SendAsync(HttpMethod.Get, "v1/attachments/issueNumber/4");

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        // The list comes back wrapped in an object whose "Collection" array holds the attachments.
        var collection = (JArray)JObject.Parse(await response.Content.ReadAsStringAsync())["Collection"];
        // screen.txt (ID 22, 2 March) comes before log.txt (ID 21, 1 March), so the list is newest
        // or highest ID first; the issue-5 row is left out. FileContent arrives as base64, the
        // form Json.NET gives byte arrays.
        Assert.Equal(new[] { "screen.txt: error 42", "log.txt: disk full" },
            collection.Select(attachment => $"{attachment["FileName"]}: {Encoding.UTF8.GetString(Convert.FromBase64String((string)attachment["FileContent"]))}"));
    }

    [Fact]
    public async Task TheAttachmentsOfAnIssueAreDownloadedInOneCompressedArchive()
    {
        HoldTwoAttachmentsOfIssueFourAndOneOfIssueFive();

        var response = await ApiV1Server.SendAsync(HttpMethod.Get, "v1/attachments/compressed/issueNumber/4");

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        var archive = JObject.Parse(await response.Content.ReadAsStringAsync());
        // The whole archive comes back as base64 text in CompressedAttachmentsContent.
        using var zip = new ZipArchive(new MemoryStream(Convert.FromBase64String((string)archive["CompressedAttachmentsContent"])));
        // Each attachment's ExtensionData pairs give the name of its entry in the zip, so the test
        // looks entries up by that name instead of assuming how they are named.
        var entries = archive["QueryResults"]["Collection"].ToDictionary(attachment => (string)attachment["FileName"],
            attachment => (string)attachment["ExtensionData"].Single(data => (string)data["Key"] == "CompressedEntryName")["Value"]);
        Assert.Equal("disk full", new StreamReader(zip.GetEntry(entries["log.txt"]).Open()).ReadToEnd());
        Assert.Equal("error 42", new StreamReader(zip.GetEntry(entries["screen.txt"]).Open()).ReadToEnd());
    }

    [Fact]
    public async Task AnAttachmentIsCreatedAndItsFileStored()
    {
        // The create's existence check finds whatever it asks about, such as the issue.
        ApiV1Server.ExistenceCheckFindsAll<ReadAttachmentDTO, Attachment>();
        var attachments = ApiV1Server.Repository<Attachment>();
        // The transaction fake runs the delegate it is given once and passes back its result, so
        // the insert inside it reaches the procedure fake below.
        attachments.ExecuteTransactionWithRetryLoopAsync<int>(default).ReturnsForAnyArgs(c => c.Arg<Func<Task<int>>>()());
        // The insert returns no rows, only the @AttachmentID output parameter, set to 31, which
        // the API should report as the new ID.
        attachments.ExecuteStoredProcedureAsync<Attachment>(CommonSettings.Default.InsertAttachmentForIssueStoredProcedureName, Arg.Any<IDictionary<string, object>>(),
                Arg.Any<UnitOfWorkOptions>(), false)
            .Returns(new StoredProcedureExecutionResults<Attachment> { StoredProcedure = new StoredProcedure { Parameters = new[]
            {
                new StoredProcedureParameter { Name = "@AttachmentID", Value = 31, Direction = StoredProcedureParameter.ParameterDirection.InputOutput },
            } } });
        // A new file name on each run keeps an earlier run's stored file from being mistaken for
        // this one.
        string fileName = $"{Guid.NewGuid():N}.txt";

        var response = await ApiV1Server.SendAsync(HttpMethod.Post, "v1/attachments/", new CreateAttachmentDTO
        {
            IssueNumber = 4, FileName = fileName, CreatedBy = "jsmith", CreatedDate = new DateTime(2026, 3, 4, 10, 0, 0),
            FileContent = Encoding.UTF8.GetBytes("trace"), FileSizeInBytes = 5,
        });

        // A 201 response whose body is 31 shows that the ID was read from the output parameter.
        Assert.Equal(HttpStatusCode.Created, response.StatusCode);
        Assert.Equal("31", await response.Content.ReadAsStringAsync());
        // The stored name is the CreatedDate down to milliseconds, then "_" and the name; 4 March
        // 2026 at 10:00:00.000 gives 20260304100000000.
        string storageFileName = "20260304100000000_" + fileName;
        Assert.Equal("trace", File.ReadAllText(Path.Combine(CommonSettings.Default.AttachmentsRootFilePath, storageFileName)));
        // The insert is made once, for issue 4, with both the stored name and the name the client
        // sent.
        await attachments.Received(1).ExecuteStoredProcedureAsync<Attachment>(CommonSettings.Default.InsertAttachmentForIssueStoredProcedureName,
            Arg.Is<IDictionary<string, object>>(p => (int)p["IssueNumber"] == 4 && (string)p["StorageFileName"] == storageFileName && (string)p["FileName"] == fileName),
            Arg.Any<UnitOfWorkOptions>(), false);
    }

    private static void HoldTwoAttachmentsOfIssueFourAndOneOfIssueFive()
    {
        // Only the two issue-4 files are written; the issue-5 row has no file, so these tests rely
        // on that row never being read.
        Directory.CreateDirectory(CommonSettings.Default.AttachmentsRootFilePath);
        File.WriteAllText(Path.Combine(CommonSettings.Default.AttachmentsRootFilePath, "20260301_log.txt"), "disk full");
        File.WriteAllText(Path.Combine(CommonSettings.Default.AttachmentsRootFilePath, "20260302_screen.txt"), "error 42");
        // Holds answers the repository's reads from these rows through the project's Repository,
        // so filtering and ordering are the real ones.
        ApiV1Server.Holds(
            new Attachment { AttachmentID = 21, IssueNbr = 4, FileName = "20260301_log.txt", OrigFileName = "log.txt", CreatedDate = new DateTime(2026, 3, 1) },
            new Attachment { AttachmentID = 22, IssueNbr = 4, FileName = "20260302_screen.txt", OrigFileName = "screen.txt", CreatedDate = new DateTime(2026, 3, 2) },
            new Attachment { AttachmentID = 23, IssueNbr = 5, FileName = "20260303_other.txt", OrigFileName = "other.txt", CreatedDate = new DateTime(2026, 3, 3) });
    }
}
