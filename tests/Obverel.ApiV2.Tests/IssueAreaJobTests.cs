/*
 * Sends issue-area requests through the HTTP client of a licensed factory. Every repository that a
 * job reaches is a fake answering made-up rows. The tests check the JSON the client receives and
 * the calls the fakes received. The constructor resets the shared fixture before each test, and
 * tests that count received calls also clear those fakes first, so calls made by other tests on
 * the same fixture are not counted. ArrangeIssueTypeWithForm and ArrangeIssueSearch prepare what
 * issue creation reads besides the save: issue type 3 with its form 11, and the new issue read
 * back for the "admin" user. AssertOk reads the body once and reports the status and body together
 * when it fails.
 */
using System.Net;
using System.Net.Http.Json;
using NSubstitute;
using NSubstitute.ExceptionExtensions;
using Obverel.Domain.DataAccess.Models;
using Obverel.Domain.DataAccess.Models.IssueHub;
using Obverel.Domain.DataAccess.Models.SpecialFunctions;
using Obverel.Domain.DataAccess.Repository.HoursOfOperation;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.IssueHub.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.Assets.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.Close.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.Create.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.History.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.Notes.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.Update.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.UserDefined.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.Visibility.Interfaces;
using Obverel.Domain.DataAccess.Repository.SpecialFunctions.interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Asset;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.HoursOfOperations;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.Issue.Create;
using Obverel.Domain.Models.Issue.Create.ServiceLevelIssues;
using Obverel.Domain.Models.Issue.History.IssueAssignmentHistory;
using Obverel.Domain.Models.Issue.History.IssueAuditHistory;
using Obverel.Domain.Models.Issue.History.IssueNextActionHistory;
using Obverel.Domain.Models.Issue.History.IssueSubstatusHistory;
using Obverel.Domain.Models.Issue.Update;
using Obverel.Domain.Models.Issue.Visibility;
using Obverel.Domain.Models.IssueForm;
using Obverel.Domain.Models.IssueHubViews;
using Obverel.Domain.Models.IssueTypes;
using Obverel.Domain.Models.Notes;
using Obverel.Domain.Models.UserDefinedFields;
using Obverel.Domain.Models.UserDefinedFields.Issue;
using Obverel.Foundation.Tests;
using Xunit;

namespace Obverel.ApiV2.Tests;

/// <summary>The issue jobs over HTTP past the licence check, on repository fakes holding made-up data.</summary>
public class IssueAreaJobTests : IClassFixture<LicensedApiV2Factory>
{
    private readonly LicensedApiV2Factory _factory;

    public IssueAreaJobTests(LicensedApiV2Factory factory)
    {
        // Reset returns the factory itself, so the field holds the fixture after the reset.
        _factory = factory.Reset();
    }

    /// <summary>
    /// A search body whose filter asks for issue IID 42 through a condition of type 0.
    /// PostAsJsonAsync sends the anonymous object's names in camelCase.
    /// </summary>
    private static object IssueIid42 => new { filter = new { issueIid = new { type = 0, values = new[] { 42 } } } };

    /// <summary>
    /// Each row names the history, arranges its repository fake, and gives one expected camelCase
    /// fragment. The fake answers one row only when the parsed filter contains 42, so a filter lost
    /// between request and repository leaves the fragment missing from the body.
    /// </summary>
    public static TheoryData<string, Action<LicensedApiV2Factory>, string> Histories => new()
    {
        { "IssueAssignmentHistory", f => f.Fake<IIssueAssignmentHistoryRepository>().Search(Arg.Is<IssueAssignmentHistoryRootFilter>(r => r.Filter.IssueIid.Values.Contains(42)))
            .Returns(new Paged<ViewAssignmentHistory>(1, new ViewAssignmentHistory { Id = 5, IssueIid = 42, AssignedToId = "agent", AutoAssignType = "Round robin" })), "\"autoAssignType\":\"Round robin\"" },
        { "IssueAuditHistory", f => f.Fake<IIssueAuditHistoryRepository>().Search(Arg.Is<AdvancedAuditHistoryRootFilter>(r => r.Filter.IssueIid.Values.Contains(42)))
            .Returns(new Paged<ViewAuditHistory>(1, new ViewAuditHistory { Id = 6, IssueIid = 42, Type = "Priority", OldValue = "Low", NewValue = "High", ModifiedByUser = new ReferencedEntityStringId { Id = "agent", Iid = 2 } })), "\"newValue\":\"High\"" },
        { "IssueNextActionHistory", f => f.Fake<IIssueNextActionHistoryRepository>().Search(Arg.Is<IssueNextActionHistoryRootFilter>(r => r.Filter.IssueIid.Values.Contains(42)))
            .Returns(new Paged<ViewNextActionHistory>(1, new ViewNextActionHistory { Id = 7, IssueIid = 42, AssignedToId = "nextone", AssignedById = "admin" })), "\"assignedToId\":\"nextone\"" },
        { "IssueSubstatusHistory", f => f.Fake<IIssueSubstatusHistoryRepository>().Search(Arg.Is<IssueSubstatusHistoryRootFilter>(r => r.Filter.IssueIid.Values.Contains(42)))
            .Returns(new Paged<ViewSubstatusHistory>(1, new ViewSubstatusHistory { Id = 8, IssueIid = 42, SubstatusIid = 3, SubstatusName = "Waiting on vendor", DurationMinutes = 90 })), "\"substatusName\":\"Waiting on vendor\"" },
    };

    [Theory]
    [MemberData(nameof(Histories))]
    public async Task AHistorySearchReturnsTheRowsOfTheIssueAsked(string history, Action<LicensedApiV2Factory> arrange, string expected)
    {
        arrange(_factory);

        // The history name doubles as the route segment, giving for example
        // /IssueAuditHistory/Search.
        var response = await _factory.Client().PostAsJsonAsync($"/{history}/Search", IssueIid42);

        // The expected fragment can only appear if the controller mapped the fake's single row
        // into the response.
        await AssertOk(response, expected);
    }

    [Fact]
    public async Task IssueHubViewsAreSearchedAPageAtATime()
    {
        // The fake answers only for page 2 of size 3, so the row appears only if the paging values
        // pass through unchanged. The Paged value reports a total of 4 while holding one view.
        _factory.Fake<IIssueHubTabsRepository>().GetPaged(Arg.Is<IssueHubViewFilter>(f => f.PageNumber == 2 && f.PageSize == 3))
            .Returns(new Paged<ExistingIssueHubView>(4, new PagedIssueHubView
            {
                Id = Guid.Parse("6f1c2b1e-0000-4000-8000-000000000001"), DisplayName = "Escalated", IsActive = true,
                Restrictions = new Restrictions { GroupRestrictions = [new GroupSharedWith { SharedGroupNbr = 12 }], OrganizationRestrictions = [] }
            }));
        // Empty special-function labels are arranged because the view search also reads them.
        _factory.Fake<ISpecialFunctionRepository>().GetSpecialFunctionLabels().Returns(new SpecialFunctionLabels());

        var response = await _factory.Client().PostAsJsonAsync("/IssueHubViews/Search", new { pageNumber = 2, pageSize = 3 });

        // The view's DisplayName comes back as name, and each group restriction's SharedGroupNbr
        // comes back as a groups entry with iid.
        await AssertOk(response, "\"name\":\"Escalated\"", "\"groups\":[{\"iid\":12}]");
    }

    [Fact]
    public async Task AnIssueFormListsTheFieldsOfTheFormOfItsIssueType()
    {
        // The form holds the Severity standard field marked required and the user-defined field 7.
        // Its type and name come from the UDF search arranged next.
        ArrangeIssueTypeWithForm(new ViewIssueFormField { FieldId = (int)IssueFormFields.Severity, Required = true }, new ViewIssueFormField { UDFId = 7 });
        // Any UDF filter gets definition 7, so the test does not depend on how the form's UDF ids
        // are passed to the search.
        _factory.Fake<IIssueRepository>().SearchUdfDefinitions(Arg.Any<AdvancedUdfDefinitionFilter>())
            .Returns([new IssueUdfBasicDefinition { Id = 7, DisplayName = "Asset tag", Type = UdfType.Text }]);

        // Issue type 3 resolves to form 11 through ArrangeIssueTypeWithForm.
        var response = await _factory.Client().GetAsync("/IssueForms/IssueType/3");

        // A required standard field is listed by its enum name. The UDF appears under the name
        // taken from its definition.
        await AssertOk(response, "\"issueTypeName\":\"Hardware\"", "\"requiredStandardFields\":[\"Severity\"]", "\"name\":\"Asset tag\"");
    }

    [Fact]
    public async Task IssueUdfDefinitionsAreSearchedByName()
    {
        // The definition is returned only when the name filter carries "Asset", so the request's
        // filter must reach the repository intact.
        _factory.Fake<IIssueRepository>().SearchUdfDefinitions(Arg.Is<AdvancedUdfDefinitionFilter>(f => f.Filter.Name.Values.Contains("Asset")))
            .Returns([new IssueUdfBasicDefinition { Id = 7, DisplayName = "Asset tag", Type = UdfType.Text }]);

        var response = await _factory.Client().PostAsJsonAsync("/Issues/Udfs/Search", new { filter = new { name = new { type = 0, values = new[] { "Asset" } } } });

        // The whole text-field entry is matched, including isPrivate false and the property order
        // as serialized.
        await AssertOk(response, "\"textFields\":[{\"isPrivate\":false,\"iid\":7,\"name\":\"Asset tag\"}]");
    }

    [Fact]
    public async Task ClosingDuplicatesClosesThemLinksThemToTheParentAndNotesBoth()
    {
        var issues = _factory.Fake<IIssueRepository>();
        // Every existence check passes, so the test reaches the visibility search and the close
        // itself.
        issues.DoAllExist(Arg.Any<List<int>>()).Returns(true);
        // The search answers only for exactly 101 and 102 in that order. The parent 100, which is
        // also listed among the duplicates in the request, must therefore be dropped before the
        // search.
        issues.Search(Arg.Is<AdvancedIssueRootFilter>(f => f.Filter.IssueNumber.Values.SequenceEqual(new[] { 101, 102 })), Arg.Any<IssueVisibilitySettings>())
            .Returns(new Paged<ViewIssue>(2, new ViewIssue { IssueNumber = 101, Subject = "Printer jam" }, new ViewIssue { IssueNumber = 102, Subject = "Printer jammed" }));
        _factory.Fake<IIssueVisibilityRepository>().GetRequiredUserDetails("admin").Returns(new UserDetails { UserId = "admin", IsInInternalDepartment = true });
        _factory.Fake<ISpecialFunctionRepository>().GetSpecialFunctionLabels().Returns(new SpecialFunctionLabels());
        var closed = _factory.Fake<ICloseDuplicateIssuesRepository>();
        var links = _factory.Fake<IPatchIssueRepository>();
        var notes = _factory.Fake<INoteRepository>();
        // The fakes persist across tests on the shared fixture, so earlier calls are cleared
        // before the Received(1) checks below.
        closed.ClearReceivedCalls();
        links.ClearReceivedCalls();
        notes.ClearReceivedCalls();

        // Parent 100 is deliberately included among its own duplicates.
        var response = await _factory.Client().PostAsJsonAsync("/Issues/Close/Duplicate",
            new { parentIssueNumber = 100, parentAssociatedIssueUdfId = 9, duplicateIssueNumbers = new[] { 101, 102, 100 } });

        await AssertOk(response);
        // Only 101 and 102 are closed, in one call, on behalf of "admin".
        await closed.Received(1).UpdateIssueStatus(Arg.Is<IEnumerable<int>>(n => n.SequenceEqual(new[] { 101, 102 })), "admin");
        // The parent's user-defined field 9 receives one update per duplicate, whose values are
        // 101 and 102.
        await links.Received(1).UpdateUserDefinedFields(100, Arg.Is<IList<FieldUpdate>>(u => u.Select(f => f.Value).SequenceEqual(new object[] { 101, 102 }) && u.All(f => (int)f.Index == 9)));
        // Two duplicates give four notes. The check samples one on the parent naming a duplicate
        // with its subject, and one on a duplicate naming the parent.
        await notes.Received(1).CreateMany(Arg.Is<IEnumerable<Note>>(n => n.Count() == 4
            && n.Any(note => note.IssueNumber == 100 && note.NoteText.Contains("#101 (Printer jam)"))
            && n.Any(note => note.IssueNumber == 102 && note.NoteText.Contains("#100"))), "admin", true);
    }

    [Fact]
    public async Task ClosingDuplicatesTheUserCannotSeeClosesNone()
    {
        var issues = _factory.Fake<IIssueRepository>();
        issues.DoAllExist(Arg.Any<List<int>>()).Returns(true);
        // Issue 102 exists but is not visible to the user: the search leaves it out.
        issues.Search(Arg.Is<AdvancedIssueRootFilter>(f => f.Filter.IssueNumber.Values.SequenceEqual(new[] { 101, 102 })), Arg.Any<IssueVisibilitySettings>())
            .Returns(new Paged<ViewIssue>(1, new ViewIssue { IssueNumber = 101, Subject = "Printer jam" }));
        _factory.Fake<IIssueVisibilityRepository>().GetRequiredUserDetails("admin").Returns(new UserDetails { UserId = "admin", IsInInternalDepartment = true });
        var closed = _factory.Fake<ICloseDuplicateIssuesRepository>();
        closed.ClearReceivedCalls();

        var response = await _factory.Client().PostAsJsonAsync("/Issues/Close/Duplicate",
            new { parentIssueNumber = 100, parentAssociatedIssueUdfId = 9, duplicateIssueNumbers = new[] { 101, 102 } });

        // The search finds fewer issues than were asked for, and the request must fail.
        Assert.False(response.IsSuccessStatusCode);
        // Even visible issue 101 is left open: the close is all or nothing.
        await closed.DidNotReceive().UpdateIssueStatus(Arg.Any<IEnumerable<int>>(), Arg.Any<string>());
    }

    [Fact]
    public async Task AnIssueIsCreatedAndReturned()
    {
        var saved = _factory.Fake<IIssueSaveRepository>();
        // Calls from earlier tests on the shared fake are cleared so that Received(1) below counts
        // only this request.
        saved.ClearReceivedCalls();
        // 500 becomes the new issue number. The asset, audit and read-back fakes below are keyed
        // on it.
        saved.SaveIssueData(Arg.Any<CreateIssue>()).Returns(500);
        ArrangeIssueTypeWithForm();
        // The existence check matches only a list holding issue type 3 alone.
        _factory.Fake<IIssueTypeRepository>().DoAllExist(Arg.Is<List<int>>(l => l.SequenceEqual(new[] { 3 }))).Returns(true);
        // The submitter "admin" must belong to organization 4 for the request's organizationIid to
        // be accepted.
        _factory.Fake<IOrganizationRepository>().IsUserMemberOfOrganization("admin", 4).Returns(true);
        _factory.Fake<IIssueSlaRepository>().GetAssetsOnIssue(500).Returns(new AssetsOnIssue { IssueIid = 500 });
        // Any audit request gets display values with "admin" as submitter.
        _factory.Fake<IIssueAuditCreateRepository>().GetDisplayValuesForAuditableFields(Arg.Any<AuditIssueRequest>(), Arg.Any<IEnumerable<AuditField>>())
            .Returns(new ViewAuditableFields { SubmittedById = "admin" });
        // The created issue is returned by reading it back through the issue search, which is what
        // yields the subject in the body.
        await ArrangeIssueSearch(new ViewIssue { IssueNumber = 500, Subject = "Printer on fire", IssueForm = new ReferencedEntityIntId { Id = 11 } });

        var response = await _factory.Client().PostAsJsonAsync("/Issues/Create",
            new { subject = "Printer on fire", description = "Smoke from tray 2", issueTypeIid = 3, organizationIid = 4 });

        await AssertOk(response, "\"subject\":\"Printer on fire\"");
        // Creation answers 201 Created, not just any success status.
        Assert.Equal(HttpStatusCode.Created, response.StatusCode);
        // The request's fields reach the save unchanged, and the submitter is taken from the
        // calling user, "admin".
        await saved.Received(1).SaveIssueData(Arg.Is<CreateIssue>(i =>
            i.Subject == "Printer on fire" && i.Description == "Smoke from tray 2" && i.IssueTypeIid == 3 && i.OrganizationIid == 4 && i.SubmittedBy.Id == "admin"));
    }

    [Fact]
    public async Task AnIssueWhoseFormRequiresTheCustomRecordIsCreatedWithItsSecondField()
    {
        var saved = _factory.Fake<IIssueSaveRepository>();
        saved.SaveIssueData(Arg.Any<CreateIssue>()).Returns(500);
        // The form marks the custom record table as required. The request fills only
        // customRecordField2, and the test expects creation to succeed with that field alone.
        ArrangeIssueTypeWithForm(
            new ViewIssueFormField { FieldId = (int)IssueFormFields.Subject },
            new ViewIssueFormField { FieldId = (int)IssueFormFields.Description },
            new ViewIssueFormField { FieldId = 57 },
            new ViewIssueFormField { FieldId = 64 },
            new ViewIssueFormField { FieldId = (int)IssueFormFields.CustomRecordTable, Required = true });
        _factory.Fake<IIssueTypeRepository>().DoAllExist(Arg.Is<List<int>>(l => l.SequenceEqual(new[] { 3 }))).Returns(true);
        _factory.Fake<IOrganizationRepository>().IsUserMemberOfOrganization("admin", 4).Returns(true);
        _factory.Fake<IIssueSlaRepository>().GetAssetsOnIssue(500).Returns(new AssetsOnIssue { IssueIid = 500 });
        _factory.Fake<IIssueAuditCreateRepository>().GetDisplayValuesForAuditableFields(Arg.Any<AuditIssueRequest>(), Arg.Any<IEnumerable<AuditField>>())
            .Returns(new ViewAuditableFields { SubmittedById = "admin" });
        await ArrangeIssueSearch(new ViewIssue { IssueNumber = 500, Subject = "Server down", IssueForm = new ReferencedEntityIntId { Id = 11 } });

        var response = await _factory.Client().PostAsJsonAsync("/Issues/Create",
            new { subject = "Server down", description = "Rack 4 is dark", issueTypeIid = 3, organizationIid = 4, customRecordField2 = "Rack 4" });

        await AssertOk(response, "\"subject\":\"Server down\"");
    }

    [Fact]
    public async Task AnIssueWhoseAuditCannotBeSavedIsNotCommitted()
    {
        // A resource that enlists when the save is called. Its Outcome shows how the transaction
        // around the creation ended.
        var transaction = new RecordingResource();
        // The save is matched on the subject, returns issue 502, and enlists the resource as it
        // runs.
        _factory.Fake<IIssueSaveRepository>().SaveIssueData(Arg.Is<CreateIssue>(i => i.Subject == "Disk full"))
            .Returns(502).AndDoes(_ => transaction.Enlist());
        ArrangeIssueTypeWithForm();
        _factory.Fake<IIssueTypeRepository>().DoAllExist(Arg.Is<List<int>>(l => l.SequenceEqual(new[] { 3 }))).Returns(true);
        _factory.Fake<IOrganizationRepository>().IsUserMemberOfOrganization("admin", 4).Returns(true);
        _factory.Fake<IIssueSlaRepository>().GetAssetsOnIssue(502).Returns(new AssetsOnIssue { IssueIid = 502 });
        _factory.Fake<IIssueAuditCreateRepository>().GetDisplayValuesForAuditableFields(Arg.Is<AuditIssueRequest>(r => r.Subject == "Disk full"), Arg.Any<IEnumerable<AuditField>>())
            .Returns(new ViewAuditableFields { SubmittedById = "admin", Description = "Volume D is at 100%" });
        // Inserting the audits for 502 throws after the save has already run, so the failure falls
        // inside the creation.
        _factory.Fake<IIssueAuditCreateRepository>().BulkInsertIssueAudits(Arg.Is<IEnumerable<GenericIssueAudit>>(a => a.Any(x => x.IssueNbr == 502)))
            .ThrowsAsync(new InvalidOperationException("The connection was lost."));
        await ArrangeIssueSearch(new ViewIssue { IssueNumber = 502, Subject = "Disk full", IssueForm = new ReferencedEntityIntId { Id = 11 } });

        var response = await _factory.Client().PostAsJsonAsync("/Issues/Create",
            new { subject = "Disk full", description = "Volume D is at 100%", issueTypeIid = 3, organizationIid = 4 });

        // The body is passed as the assertion message so that an unexpected success shows what was
        // returned.
        Assert.False(response.IsSuccessStatusCode, await response.Content.ReadAsStringAsync());
        // The save's work is expected to be rolled back, not committed, once the audit insert
        // fails.
        Assert.Equal("rollback", transaction.Outcome);
    }

    [Fact]
    public async Task AnIssueIsCreatedWithTwoTextFields()
    {
        var saved = _factory.Fake<IIssueSaveRepository>();
        saved.SaveIssueData(Arg.Any<CreateIssue>()).Returns(501);
        // The form carries user-defined fields 7 and 8.
        ArrangeIssueTypeWithForm(new ViewIssueFormField { UDFId = 7 }, new ViewIssueFormField { UDFId = 8 });
        _factory.Fake<IIssueTypeRepository>().DoAllExist(Arg.Is<List<int>>(l => l.SequenceEqual(new[] { 3 }))).Returns(true);
        _factory.Fake<IOrganizationRepository>().IsUserMemberOfOrganization("admin", 4).Returns(true);
        // Any UDF existence check passes, so both text fields are accepted.
        _factory.Fake<IUserDefinedFieldsRepository>().DoesExist(Arg.Any<UserDefinedFieldFilter>()).Returns(true);
        _factory.Fake<IIssueSlaRepository>().GetAssetsOnIssue(501).Returns(new AssetsOnIssue { IssueIid = 501 });
        _factory.Fake<IIssueAuditCreateRepository>().GetDisplayValuesForAuditableFields(Arg.Any<AuditIssueRequest>(), Arg.Any<IEnumerable<AuditField>>())
            .Returns(new ViewAuditableFields { SubmittedById = "admin" });
        await ArrangeIssueSearch(new ViewIssue { IssueNumber = 501, Subject = "Printer on fire", IssueForm = new ReferencedEntityIntId { Id = 11 } });

        // Two text UDF values are sent in one request, one for field 7 and one for field 8.
        var response = await _factory.Client().PostAsJsonAsync("/Issues/Create", new
        {
            subject = "Printer on fire", description = "Smoke from tray 2", issueTypeIid = 3, organizationIid = 4,
            udfs = new { text = new[] { new { udfId = 7, value = "Tray 2" }, new { udfId = 8, value = "Floor 3" } } }
        });

        await AssertOk(response, "\"subject\":\"Printer on fire\"");
    }

    /// <summary>Issue type 3 ("Hardware") with form 11 holding <paramref name="fields"/>.</summary>
    private void ArrangeIssueTypeWithForm(params ViewIssueFormField[] fields)
    {
        // Type 3 is found only when the IID filter contains 3, and it reads back as "Hardware".
        _factory.Fake<IIssueTypeRepository>().Search(Arg.Is<IssueTypeRootFilter>(f => f.Filter.Iid.Values.Contains(3)))
            .Returns(new Paged<ViewIssueType>(1, new ViewIssueType { Id = 3, Name = "Hardware" }));
        var screens = _factory.Fake<ICustomScreenRepository>();
        // Issue type 3 maps to form 11, and the form search below answers only for id 11 with the
        // given fields.
        screens.GetIssueFormIidForIssueType(3).Returns(11);
        screens.Search(Arg.Is<AdvancedIssueFormRootFilter>(f => f.Filter.Id.Values.Contains(11))).Returns(new Paged<ViewIssueForm>(1, new ViewIssueForm { Id = 11, Fields = fields }));
        // A single field-presence record is answered for issue type 3 alone, with all of its other
        // arguments set to 0.
        screens.GetFieldPresenceForIssueTypes(Arg.Is<IEnumerable<int>>(t => t.Single() == 3)).Returns([new PresenceOfFieldsOnIssuesCustomScreen(3, 0, 0, 0, 0, 0, 0)]);
    }

    /// <summary>The issue search (as the program reads an issue back) finds <paramref name="issue"/> for the admin.</summary>
    private async Task ArrangeIssueSearch(ViewIssue issue)
    {
        // Working hours from 00:00 to 23:59 with no non-working days, and no holidays arranged on
        // the next line.
        _factory.Fake<IHoursOfOperationRepository>().GetHoursOfOperation().Returns(new ViewHoursOfOperation { WorkdayBegins = "00:00", WorkdayEnds = "23:59", NonWorkingDays = [] });
        _factory.Fake<IHoursOfOperationRepository>().GetHolidays().Returns(new List<DateTime>());
        _factory.Fake<ISpecialFunctionRepository>().GetSpecialFunctionLabels().Returns(new SpecialFunctionLabels());
        _factory.Fake<IIssueVisibilityRepository>().GetRequiredUserDetails("admin").Returns(new UserDetails { UserId = "admin", IsInInternalDepartment = true });
        // The issue holds no assets: a Paged value with a total of 0 and no rows.
        _factory.Fake<IIssueAssetRepository>().Search(Arg.Any<AdvancedRootFilter<AssetFilter, AssetSortOptions>>(), issue.IssueNumber).Returns(new Paged<ViewAsset>(0));
        // The read-back search matches on the IID filter containing the issue's number, not on the
        // issue-number filter used by the duplicate close.
        _factory.Fake<IIssueRepository>().Search(Arg.Is<AdvancedIssueRootFilter>(f => f.Filter.Iid.Values.Contains(issue.IssueNumber)), Arg.Any<IssueVisibilitySettings>())
            .Returns(new Paged<ViewIssue>(1, issue));
    }

    private static async Task AssertOk(HttpResponseMessage response, params string[] expected)
    {
        var body = await response.Content.ReadAsStringAsync();
        // Every expected fragment must occur in the body. With no fragments given, only the
        // success status is checked.
        Assert.True(response.IsSuccessStatusCode && expected.All(body.Contains), response.StatusCode + " " + body);
    }
}
