/*
 * Runs the attachment hash job once over a faked search that returns two unhashed attachments: one
 * whose file read throws, and one whose bytes are available. Files are looked up under the folder
 * path the IO wrapper gives, combined with each file name. The test checks that the readable
 * attachment still gets its hash stored with version 1, and that the unreadable one gets none.
 */
using Microsoft.Extensions.Logging.Abstractions;
using NSubstitute;
using Obverel.Domain.Business.Attachments.Interfaces;
using Obverel.Domain.Business.ScheduledJobs;
using Obverel.Domain.Common.Wrappers.Interfaces;
using Obverel.Domain.DataAccess.Models.Attachments;
using Obverel.Domain.DataAccess.Repository.Attachments.Interfaces;
using Obverel.Domain.Models;
using Quartz;
using Xunit;

namespace Obverel.Domain.Business.Tests.ScheduledJobs;

/// <summary>The recurring run of the attachment hash job over old attachments; repository and files are faked.</summary>
public class AttachmentHashJobTests
{
    [Fact]
    public async Task An_attachment_whose_file_cannot_be_read_does_not_stop_the_others_being_hashed()
    {
        var attachments = Substitute.For<IIssueAttachmentRepository>();
        attachments.Search(Arg.Any<PrivateableAttachmentFilter>()).Returns(new Paged<PrivateableQueriedAttachment>(2,
            [new PrivateableQueriedAttachment { Id = 1, FileName = "missing.txt", FileHashVersion = 0 }, new PrivateableQueriedAttachment { Id = 2, FileName = "toner.txt", FileHashVersion = 0 }]));
        var folder = Substitute.For<IAttachmentIOWrapper>();
        folder.GetAttachmentFolderPath().Returns("attachments");
        var files = Substitute.For<IFileSystemWrapper>();
        // The lambda form throws when the file is read, not while the fake is being arranged.
        files.GetFileBytes(Path.Combine("attachments", "missing.txt")).Returns(_ => throw new FileNotFoundException());
        files.GetFileBytes(Path.Combine("attachments", "toner.txt")).Returns("toner levels"u8.ToArray());
        var context = Substitute.For<IJobExecutionContext>();
        // An empty job data map is supplied.
        context.MergedJobDataMap.Returns(new JobDataMap());

        await new AttachmentHashJob(folder, attachments, NullLogger<AttachmentHashJob>.Instance, files).Execute(context);

        await attachments.Received(1).UpdateHash(2, Arg.Any<string>(), 1);
        await attachments.DidNotReceive().UpdateHash(1, Arg.Any<string>(), Arg.Any<int>());
    }
}
