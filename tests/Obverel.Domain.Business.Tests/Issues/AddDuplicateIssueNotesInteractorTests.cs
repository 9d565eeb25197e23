/*
 * Runs the duplicate-close note step with its note factory and note repository faked, and with the
 * application parameters returning a site URL and a separator. One parent issue and one duplicate
 * are closed with no issue views supplied. The test checks that one parent note and one child note
 * are requested, each carrying the acting user id and the URL parameter's value.
 */
using Microsoft.Extensions.Logging.Abstractions;
using NSubstitute;
using Obverel.Domain.Business.Issues.Close;
using Obverel.Domain.Business.Issues.Close.Interfaces;
using Obverel.Domain.Business.Issues.Close.Models;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.DataAccess.Repository.Issues.Notes.Interfaces;
using Obverel.Domain.Models.Issue;
using Xunit;

namespace Obverel.Domain.Business.Tests.Issues;

/// <summary>Notes written on the parent and on each duplicate when duplicates are closed; the note factory and repository are faked.</summary>
public class AddDuplicateIssueNotesInteractorTests
{
    [Fact]
    public async Task Notes_are_made_with_the_site_address()
    {
        var parameters = Substitute.For<IApplicationParameterInteractor>();
        parameters.GetApplicationParameterValueOrDefaultAsString(Globals.ApplicationParameter.URL, Arg.Any<string>(), Arg.Any<bool>(), Arg.Any<bool>()).Returns("https://help.example/");
        // Parameters are matched by key, with any default value and any flags.
        parameters.GetApplicationParameterValueOrDefaultAsString(Globals.ApplicationParameter.NoteSeparatorCharacters, Arg.Any<string>(), Arg.Any<bool>(), Arg.Any<bool>()).Returns("----");
        var factory = Substitute.For<IDuplicateNoteFactory>();
        var user = Substitute.For<IUserIds>();
        user.Id.Returns("admin");
        var interactor = new AddDuplicateIssueNotesInteractor(NullLogger<AddDuplicateIssueNotesInteractor>.Instance, Substitute.For<INoteRepository>(), parameters, factory);

        // An empty issue dictionary still lets the step succeed.
        var response = await interactor.AddDuplicateNotes(new CloseDuplicateIssues { ParentIssueNumber = 100, DuplicateIssueNumbers = [101] }, new Dictionary<int, ViewIssue>(), user);

        Assert.True(response.IsSuccess);
        // Exactly one of each is expected because the request lists a single duplicate.
        factory.Received(1).CreateParentNote(Arg.Any<DuplicateCloseNoteContext>(), "admin", "https://help.example/", Arg.Any<bool>());
        factory.Received(1).CreateChildNote(Arg.Any<DuplicateCloseNoteContext>(), "admin", "https://help.example/", Arg.Any<bool>());
    }
}
