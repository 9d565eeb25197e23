/*
 * Calls ApiV2 controller actions directly, on controllers built by the shared factory with fake
 * repositories. Each test checks the status code and the serialized body that the action returns.
 * Three theories share one row shape: a job name used only in the failure message, a delegate that
 * builds one controller and calls one action, and the expected status or message text. Status and
 * Body read those values from any action result without casting to its concrete type. The
 * constructor clears the parameter cache and answers the feature-state query with an empty
 * ApplicationFeatureState, so every optional feature reads as disabled. The remaining facts each
 * cover a single job: UDF listing, uploads, login, deletion and system settings.
 */
using System.Text.Json;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using NSubstitute;
using Obverel.ApiV2.Core.Models.Authentication;
using Obverel.ApiV2.Site.Controllers;
using Obverel.ApiV2.Site.Models;
using Obverel.ApiV2.Site.Models.DTO.Attachments;
using Obverel.ApiV2.Site.Models.DTO.Causes;
using Obverel.ApiV2.Site.Models.DTO.Classes;
using Obverel.ApiV2.Site.Models.DTO.ConfigurationItems;
using Obverel.ApiV2.Site.Models.DTO.CustomRecordTables;
using Obverel.ApiV2.Site.Models.DTO.Departments;
using Obverel.ApiV2.Site.Models.DTO.Groups;
using Obverel.ApiV2.Site.Models.DTO.History.IssueAssignmentHistory;
using Obverel.ApiV2.Site.Models.DTO.History.IssueAuditHistory;
using Obverel.ApiV2.Site.Models.DTO.History.IssueNextActionHistory;
using Obverel.ApiV2.Site.Models.DTO.History.IssueSubstatusHistory;
using Obverel.ApiV2.Site.Models.DTO.IssueHub;
using Obverel.ApiV2.Site.Models.DTO.Issues;
using Obverel.ApiV2.Site.Models.DTO.Issues.Tasks;
using Obverel.ApiV2.Site.Models.DTO.Issues.Udfs;
using Obverel.ApiV2.Site.Models.DTO.IssueTypes;
using Obverel.ApiV2.Site.Models.DTO.Locations.Regions;
using Obverel.ApiV2.Site.Models.DTO.Priorities;
using Obverel.ApiV2.Site.Models.DTO.Projects;
using Obverel.ApiV2.Site.Models.DTO.ServiceLevelAgreements;
using Obverel.ApiV2.Site.Models.DTO.ServiceLevels;
using Obverel.ApiV2.Site.Models.DTO.Severities;
using Obverel.ApiV2.Site.Models.DTO.Solutions;
using Obverel.ApiV2.Site.Models.DTO.SubStatus;
using Obverel.ApiV2.Site.Models.DTO.Subtypes;
using Obverel.ApiV2.Site.Models.DTO.Tasks;
using Obverel.ApiV2.Site.Models.DTO.Tasks.TaskGroups;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.UserDefinedFields;
using Xunit;

namespace Obverel.ApiV2.Tests;

/// <summary>
/// Jobs through their controller as the program resolves it (database boundary faked, no licence: every licence
/// question fails), each with a harmless mistake its code checks, or refused by the licence check.
/// </summary>
public class ControllerJobTests : IClassFixture<ApiV2Factory>
{
    /// <summary>
    /// An ID for which no fake is arranged. It serves wherever an action needs an issue, group or
    /// location number, so the outcome is decided before any matching data would matter.
    /// </summary>
    private const int UnknownIid = 987654;
    /// <summary>
    /// One factory instance is shared by every test in the class through IClassFixture, so fakes
    /// arranged in one test stay on it for the next.
    /// </summary>
    private readonly ApiV2Factory _factory;

    public ControllerJobTests(ApiV2Factory factory)
    {
        _factory = factory;
        // The cache is process-wide and xUnit builds a new instance of this class for each test.
        // Clearing it here, before the fake is arranged, keeps a feature state cached by an
        // earlier test from being reused.
        ApiV2Factory.ClearParameterCache();
        // The site's optional features as a database without them answers: none is enabled.
        factory.Fake<IParametersRepository>().GetApplicationFeatureState().Returns(new ApplicationFeatureState());
    }

    /// <summary>
    /// Yields null for results that carry no status code. A comparison such as == 400 then simply
    /// fails instead of throwing.
    /// </summary>
    private static int? Status(object result) => (result as IStatusCodeActionResult)?.StatusCode;

    /// <summary>
    /// System.Text.Json with default options keeps property names as declared, which is why the
    /// expected fragments are PascalCase, such as "PropertyName" and "IsProjectsEnabled". A result
    /// that is not an ObjectResult serializes to "null".
    /// </summary>
    private static string Body(object result) => JsonSerializer.Serialize((result as ObjectResult)?.Value);

    /// <summary>
    /// Six create actions, each given a DTO whose Name is the empty string. Every one is expected
    /// to answer 400 with a validation entry for the Name property.
    /// </summary>
    public static TheoryData<string, Func<ApiV2Factory, Task<IActionResult>>> EmptyNames => new()
    {
        { "priorities", f => f.Controller<PrioritiesController>().Create(new CreatePriorityDTO { Name = "" }) },
        { "issue types", f => f.Controller<IssueTypesController>().Create(new CreateIssueTypeDTO { Name = "" }) },
        { "severities", f => f.Controller<SeveritiesController>().Create(new CreateSeverityDTO { Name = "" }) },
        { "solutions", f => f.Controller<SolutionsController>().Create(new CreateSolutionDTO { Name = "" }) },
        { "service levels", f => f.Controller<ServiceLevelsController>().Create(new CreateServiceLevelDTO { Name = "" }) },
        { "configuration items", f => f.Controller<ConfigurationItemsController>().Create(new CreateConfigurationItemDTO { Name = "" }) },
    };

    [Theory]
    [MemberData(nameof(EmptyNames))]
    public async Task AnEmptyNameIsRefusedByTheValidator(string job, Func<ApiV2Factory, Task<IActionResult>> create)
    {
        // The delegate is handed the fixture, so the controller is resolved inside the test run
        // and not when the theory data is built.
        var result = await create(_factory);

        // Both conditions sit in a single Assert.True so that a failure prints the job name and
        // the full body, which shows which controller answered differently.
        Assert.True(Status(result) == 400 && Body(result).Contains("\"PropertyName\":\"Name\""), job + ": " + Body(result));
    }

    /// <summary>
    /// Calls that stop at the permission check, with the status and a fragment of the refusal
    /// message. Most rows expect 403. The three history searches expect 400 with the same kind of
    /// "not authorized" text, and the rows record that as it is answered.
    /// </summary>
    public static TheoryData<string, Func<ApiV2Factory, Task<IActionResult>>, int, string> Refusals => new()
    {
        { "issues", f => f.Controller<IssuesController>().CloseDuplicateIssues(new CloseDuplicateIssuesDTO { ParentIssueNumber = UnknownIid }), 403, "not authorized to close issues" },
        { "regions", f => f.Controller<RegionsController>().Search(new RegionFilterDTO()), 403, "permission to view Regions" },
        { "users", f => f.Controller<UsersController>().GetByIid(UnknownIid), 403, "permission to view users" },
        { "organizations", f => f.Controller<OrganizationsController>().GetByIId(UnknownIid), 403, "permission to view organizations" },
        { "groups", f => f.Controller<GroupsController>().GetByIid(UnknownIid), 403, "permission to view groups" },
        { "departments", f => f.Controller<DepartmentsController>().Search(new DepartmentFilterDTO()), 403, "permission to view Departments" },
        { "service level agreements", f => f.Controller<ServiceLevelAgreementsController>().Get(new SlaPageAndSortDTO()), 403, "not authorized to view a Service Level Agreement" },
        { "projects", f => f.Controller<ProjectsController>().Search(new ProjectFilterDTO()), 403, "not authorized to view Projects" },
        { "tasks", f => f.Controller<TasksController>().Search(new TaskFilterDTO()), 403, "not authorized to view Tasks" },
        { "custom record tables", f => f.Controller<CustomRecordTablesController>().Get(new CustomRecordsPageAndSortDTO()), 403, "not authorized to view Custom Record Table" },
        { "issue forms", f => f.Controller<IssueFormsController>().GetIssueFormConfiguration(UnknownIid), 403, "not authorized to view issue form configuration" },
        { "issue hub views", f => f.Controller<IssueHubViewsController>().Search(new IssueHubViewFilterDTO()), 403, "not authorized to view Issue Hub View Definitions" },
        { "issue assignment history", f => f.Controller<IssueAssignmentHistoryController>().Search(new IssueAssignmentHistoryRootFilterDTO()), 400, "not authorized to view issue assignment history" },
        { "issue substatus history", f => f.Controller<IssueSubstatusHistoryController>().Search(new IssueSubstatusHistoryRootFilterDTO()), 400, "not authorized to view issue substatus history" },
        { "issue next action history", f => f.Controller<IssueNextActionHistoryController>().Search(new IssueNextActionHistoryRootFilterDTO()), 400, "not authorized to view issue nextAction history" },
    };

    [Theory]
    [MemberData(nameof(Refusals))]
    public async Task WithoutALicenceTheCallIsRefused(string job, Func<ApiV2Factory, Task<IActionResult>> call, int status, string message)
    {
        // Each call passes empty filters or UnknownIid, so only the refusal can produce the
        // expected message.
        var result = await call(_factory);

        Assert.True(Status(result) == status && Body(result).Contains(message), job + ": " + Body(result));
    }

    /// <summary>
    /// Searches on features that the constructor's empty feature state leaves off. Issue tasks and
    /// task groups share the message "Tasks are not enabled.", and every row is expected to answer
    /// 409.
    /// </summary>
    public static TheoryData<string, Func<ApiV2Factory, Task<IActionResult>>, string> DisabledFeatures => new()
    {
        { "issue tasks", f => f.Controller<IssueTasksController>().Search(UnknownIid, new AdvancedIssueTaskFilterDTO()), "Tasks are not enabled." },
        { "issue audit history", f => f.Controller<IssueAuditHistoryController>().Search(new AdvancedAuditHistoryFilterDTO()), "Auditing is not enabled" },
        { "causes", f => f.Controller<CausesController>().Search(new CauseFilterDTO()), "Causes are disabled" },
        { "classes", f => f.Controller<ClassesController>().Search(new ClassFilterDTO()), "Classes are disabled" },
        { "substatuses", f => f.Controller<SubstatusesController>().Search(new SubstatusFilterDTO()), "Substatuses are disabled" },
        { "subtypes 1", f => f.Controller<Subtypes1Controller>().Search(new SubtypeFilterDTO()), "Subtype1 is disabled" },
        { "subtypes 2", f => f.Controller<Subtypes2Controller>().Search(new SubtypeFilterDTO()), "Subtype2 is disabled" },
        { "subtypes 3", f => f.Controller<Subtypes3Controller>().Search(new SubtypeFilterDTO()), "Subtype3 is disabled" },
        { "subtypes 4", f => f.Controller<Subtypes4Controller>().Search(new SubtypeFilterDTO()), "Subtype4 is disabled" },
        { "task groups", f => f.Controller<TaskGroupsController>().Get(new TaskGroupPageAndSortDTO()), "Tasks are not enabled." },
    };

    [Theory]
    [MemberData(nameof(DisabledFeatures))]
    public async Task AFeatureThatIsNotEnabledAnswersConflict(string job, Func<ApiV2Factory, Task<IActionResult>> call, string message)
    {
        var result = await call(_factory);

        // The status is fixed at 409 for all rows, so only the message differs between features.
        Assert.True(Status(result) == 409 && Body(result).Contains(message), job + ": " + Body(result));
    }

    [Fact]
    public async Task OrganizationMembershipsOfAnUnknownGroupAreNotFound()
    {
        // No group is arranged for UnknownIid, so the membership lookup finds none and the action
        // answers 404 with the group number in the text.
        var result = await _factory.Controller<GroupsOrganizationsMembershipController>()
            .GetOrganizationMembership(UnknownIid, new GroupOrganizationMembershipPageAndSortDTO());

        Assert.Equal(404, Status(result));
        Assert.Contains($"Group ({UnknownIid}) not found", Body(result));
    }

    [Fact]
    public async Task IssueUdfDefinitionsAreListedByTypeWithoutThePrivateOnes()
    {
        // Three definitions: a text field, a number field marked private, and a list field with
        // one option.
        _factory.Fake<IIssueRepository>().GetUdfDefinitions().Returns(new UdfDefinition[]
        {
            new IssueUdfBasicDefinition { Id = 7, DisplayName = "Asset tag", Type = UdfType.Text },
            new IssueUdfBasicDefinition { Id = 8, DisplayName = "Salary", Type = UdfType.Number, IsPrivate = true },
            new IssueListUdfDefinition { Id = 9, DisplayName = "Floor", Type = UdfType.List, Options = [new IssueListUdfOption { Id = 3, Value = "Ground" }] }
        });

        // The action is expected to sort the definitions by their Type into separate lists.
        var result = await _factory.Controller<IssuesController>().GetUdfDefinitions();

        Assert.Equal(200, Status(result));
        var udfs = ((ApiResponse<IssueUdfDefinitionsDTO>)((ObjectResult)result).Value).Data;
        // The text field's Id surfaces as Iid and its DisplayName as Name.
        Assert.Equal((7, "Asset tag"), (udfs.TextFields.Single().Iid, udfs.TextFields.Single().Name));
        // The list option's Value surfaces as DisplayText.
        Assert.Equal("Ground", udfs.ListFields.Single().Options.Single().DisplayText);
        // Salary is the only number field and it is private, so leaving it out leaves NumberFields
        // empty rather than null.
        Assert.Empty(udfs.NumberFields);
    }

    [Fact]
    public async Task AnUploadIsRefusedWhileAttachmentsAreNotEnabled()
    {
        // The file is an empty byte array. The expected 403 names attachments being off, so the
        // refusal comes from the feature state and not from the file's content.
        var result = await _factory.Controller<IssueAttachmentsController>().Upload(UnknownIid, new CreateAttachmentDTO { File = [] });

        Assert.Equal(403, Status(result));
        Assert.Contains("Attachments are not enabled for this site.", Body(result));
    }

    [Fact]
    public async Task AuthenticateRefusesAnEmptyUserName()
    {
        // Login returns an ActionResult<T>, so the status is read from its Result property and not
        // from the wrapper itself.
        var result = await _factory.Controller<AuthenticateController>().Login(new AuthenticationUser { Username = "", Password = "" });

        Assert.Equal(401, Status(result.Result));
    }

    [Fact]
    public async Task DeletingALocationIsRefusedWithoutALicence()
    {
        // The location delete is refused with 403.
        var result = await _factory.Controller<LocationsController>().Delete(UnknownIid);

        Assert.Equal(403, Status(result));
        // The refusal must come before the repository is reached. No Delete of this ID by "admin"
        // may have been received.
        await _factory.Fake<ILocationsRepository>().DidNotReceive().Delete(UnknownIid, "admin");
    }

    [Fact]
    public async Task SystemSettingsAreRead()
    {
        var result = await _factory.Controller<SystemController>().GetSystemSettings();

        // The state is read through the parameters cache (process-wide), so it is checked by its mapped values.
        Assert.Equal(200, Status(result));
        // Projects are off because the constructor's empty feature state is what the mapped
        // settings report.
        Assert.Contains("\"IsProjectsEnabled\":false", Body(result));
    }
}
