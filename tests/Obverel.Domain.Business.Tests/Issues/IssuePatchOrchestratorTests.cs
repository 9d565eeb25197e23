/*
 * Tests how IssuePatchOrchestrator splits API v2 PATCH operations across the repositories. The SLA
 * handler is real and wraps a substituted SLA interactor; every other dependency is a substitute.
 * The constructor makes the transaction manager run the callback it receives, and makes both issue
 * lookups return an open issue 42. One test sends six operations and checks which repository call
 * gets each one. The other sends a path that cannot be resolved and checks that nothing reaches
 * the base issue update.
 */
using NSubstitute;
using Obverel.Domain.Business.Issues.ServiceLevels.Interfaces;
using Obverel.Domain.Business.Issues.ServiceLevels.Models;
using Obverel.Domain.Business.Issues.Update;
using Obverel.Domain.Business.Issues.Update.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Factories.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Common.Translation.Interfaces;
using Obverel.Domain.DataAccess.Repository.Events.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.Notes.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.Tasks.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.Update.Interfaces;
using Obverel.Domain.DataAccess.Repository.Projects.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.Issue.Update;
using Obverel.Domain.Models.Notes;
using Obverel.Domain.Transactions;
using Xunit;

namespace Obverel.Domain.Business.Tests.Issues;

/// <summary>API v2 issue PATCH: operations on the paths of <see cref="PatchIssueRequest.Definitions"/> reach the repositories; repositories are faked.</summary>
public class IssuePatchOrchestratorTests
{
    /// <summary>
    /// Used both in the wrapper setup and in every request, so the orchestrator finds the stubbed
    /// open issue.
    /// </summary>
    private const int _issue = 42;
    private readonly IPatchIssueRepository _patchRepository = Substitute.For<IPatchIssueRepository>();
    private readonly INoteRepository _notes = Substitute.For<INoteRepository>();
    private readonly IIssueSlaInteractor _sla = Substitute.For<IIssueSlaInteractor>();
    private readonly IUserIds _user = Substitute.For<IUserIds>();
    private readonly IssuePatchOrchestrator _orchestrator;

    public IssuePatchOrchestratorTests()
    {
        var transactions = Substitute.For<ITransactionManager>();
        // Invokes the callback and returns its task. Without this, the substitute would return a
        // completed task without running the callback, and no repository call made inside the
        // transaction would happen.
        transactions.PerformActionInTransactionAsync(Arg.Any<Func<Task>>()).Returns(ci => ci.Arg<Func<Task>>()());
        var wrappers = Substitute.For<IPatchIssueWrappers>();
        // Both the cached lookup and the direct lookup return the same open issue, whichever one
        // the orchestrator uses.
        wrappers.GetIssueFromCache(_issue, _user).Returns(new ViewIssue { IssueNumber = _issue, IsOpen = true });
        wrappers.GetIssue(_issue, _user).Returns(new ViewIssue { IssueNumber = _issue, IsOpen = true });
        // "u1" is the value the repository assertions expect as their last argument.
        _user.Id.Returns("u1");
        // The SLA handler is a real IssuePatchSlaHandler, so a Severity operation reaches the _sla
        // substitute only through it.
        _orchestrator = new IssuePatchOrchestrator(Substitute.For<ILabelTranslator>(), transactions, _patchRepository, _notes,
            Substitute.For<IProjectRepository>(), Substitute.For<IEventRepository>(), wrappers, Substitute.For<IApplicationParameterInteractor>(),
            Substitute.For<IUserRepository>(), Substitute.For<ISubstatusRulesRepository>(), Substitute.For<IIssuePatchAuditor>(),
            new IssuePatchSlaHandler(_sla, Substitute.For<IUserIdsFactory>()), Substitute.For<IIssuePatchGlobalCascadeHandler>(), Substitute.For<IIssuePatchHistoryHandler>(),
            Substitute.For<IIssuePatchNotifier>(), Substitute.For<IIssueTasksRepository>());
    }

    /// <summary>
    /// Builds one JSON-Patch-style operation; the value is left untyped, just as a request body
    /// would supply it.
    /// </summary>
    private static PatchRequest Op(PatchOperation op, string path, object value) => new() { Op = op, Path = path, Value = value };

    [Fact]
    public async Task Operations_are_grouped_into_issue_udf_and_note_updates()
    {
        // Expected routing: /Note becomes a note, /Substatus, /NextActionUser and
        // /CustomRecordField1 become base-issue columns, /UserDefined/Text/5 becomes a
        // user-defined field, and /Severity goes to SLA processing.
        await _orchestrator.ProcessPatchOperations(new PatchIssueRequest
        {
            IssueNumber = _issue,
            Operations = new List<PatchRequest>
            {
                Op(PatchOperation.Add, "/Note", "Fixed <b>it</b> & closed"),
                Op(PatchOperation.Replace, "/Substatus", 7),
                Op(PatchOperation.Replace, "/Severity", 2),
                Op(PatchOperation.Replace, "/NextActionUser", 3),
                Op(PatchOperation.Replace, "/CustomRecordField1", "O'Hara"),
                Op(PatchOperation.Replace, "/UserDefined/Text/5", "hello"),
            }
        }, _user, CancellationToken.None);

        // The note text is HTML-encoded before it is saved: <, > and & become &lt;, &gt; and
        // &amp;.
        await _notes.Received(1).Create(Arg.Is<Note>(n => n.IssueNumber == _issue && n.NoteText == "Fixed &lt;b&gt;it&lt;/b&gt; &amp; closed"), "u1");
        // CustomRecordField1 is stored in the SpecFunc1 column with its apostrophe doubled
        // ("O'Hara" becomes "O''Hara"). Every field in this batch has the Issue category, and
        // severity is not checked here.
        await _patchRepository.Received(1).UpdateBaseIssue(_issue, Arg.Is<IList<FieldUpdate>>(u =>
            u.Any(f => f.Column == PatchIssueColumn.SubstatusId && (int?)f.Value == 7)
            && u.Any(f => f.Column == PatchIssueColumn.NextActionedToIid && (int?)f.Value == 3)
            && u.Any(f => f.Column == PatchIssueColumn.SpecFunc1 && (string)f.Value == "O''Hara")
            && u.All(f => f.Category == PatchCategory.Issue)), "u1");
        // The last segment of the path, 5, becomes the field's Index; /Text selects the string
        // category, and this call carries only this single update.
        await _patchRepository.Received(1).UpdateUserDefinedFields(_issue, Arg.Is<IList<FieldUpdate>>(u =>
            u.Count == 1 && u[0].Category == PatchCategory.UDFieldsString && (string)u[0].Value == "hello" && u[0].Index.ToString() == "5"));
        // The severity value 2 arrives as SeverityIid on the SLA request.
        await _sla.Received(1).ProcessIssueSla(_issue, Arg.Is<ProcessIssueSlaRequest>(r => r.SeverityIid == 2));
    }

    /// <summary>
    /// "abc" cannot serve as a numeric field index, so processing throws InvalidOperationException.
    /// </summary>
    [Theory]
    [InlineData("/UserDefined/Text/abc", typeof(InvalidOperationException))]
    public async Task Path_without_handler_or_definition_is_refused_before_anything_is_saved(string path, Type expected)
    {
        var request = new PatchIssueRequest { IssueNumber = _issue, Operations = new List<PatchRequest> { Op(PatchOperation.Replace, path, "x") } };

        await Assert.ThrowsAsync(expected, () => _orchestrator.ProcessPatchOperations(request, _user, CancellationToken.None));
        // Only the base-issue update is checked for having no calls.
        await _patchRepository.DidNotReceiveWithAnyArgs().UpdateBaseIssue(default, default, default);
    }
}
