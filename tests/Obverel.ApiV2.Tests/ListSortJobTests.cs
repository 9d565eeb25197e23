/*
 * Sends, for each list and each name of its sort-options enum, a GET with that name as sortField
 * and Desc as direction, then inspects by reflection the single Search call that the list's
 * repository fake received. The repository and enum types arrive as Type values from Lists, so one
 * theory covers fourteen lists without generic code. Received calls are cleared before each
 * request so the Single lookup sees only that request's search. The HTTP response is not checked:
 * the test passes or fails on what the repository was handed.
 */
using System.Collections;
using NSubstitute;
using NSubstitute.ClearExtensions;
using Obverel.ApiV2.Site.Models.DTO.Causes;
using Obverel.ApiV2.Site.Models.DTO.Classes;
using Obverel.ApiV2.Site.Models.DTO.CustomRecordTables;
using Obverel.ApiV2.Site.Models.DTO.IssueTypes;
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
using Obverel.Domain.DataAccess.Repository.Causes.Interfaces;
using Obverel.Domain.DataAccess.Repository.Classes.Interfaces;
using Obverel.Domain.DataAccess.Repository.CustomRecordTables.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Priorities.Interfaces;
using Obverel.Domain.DataAccess.Repository.Projects.Interfaces;
using Obverel.Domain.DataAccess.Repository.SLA.Interfaces;
using Obverel.Domain.DataAccess.Repository.Solutions.Interfaces;
using Obverel.Domain.DataAccess.Repository.SubStatus.Interfaces;
using Obverel.Domain.DataAccess.Repository.Subtypes.Interfaces;
using Obverel.Domain.DataAccess.Repository.Tasks.Interfaces;
using Xunit;

namespace Obverel.ApiV2.Tests;

/// <summary>Lists over HTTP past the licence check, as the admin user: the sort asked for is the one that reaches the repository.</summary>
public class ListSortJobTests : IClassFixture<InDevelopmentApiV2Factory>
{
    /// <summary>
    /// Held as the type that Reset returns, while the fixture itself is one instance shared by
    /// every test of the class.
    /// </summary>
    private readonly LicensedApiV2Factory _factory;

    public ListSortJobTests(InDevelopmentApiV2Factory factory)
    {
        // Runs before each test, since xUnit builds a new test class instance per test while the
        // class fixture lives across them.
        _factory = factory.Reset();
    }

    // Each list, the repository it searches, and the sort fields it offers.
    public static TheoryData<string, Type, Type> Lists => new()
    {
        { "Causes", typeof(ICauseRepository), typeof(CauseSortOptionsDTO) },
        { "Classes", typeof(IClassRepository), typeof(ClassSortOptionsDTO) },
        { "Priorities", typeof(IPriorityRepository), typeof(PrioritySortOptionsDTO) },
        { "Severities", typeof(ISeverityRepository), typeof(SeveritySortOptionsDTO) },
        { "Substatuses", typeof(ISubstatusRepository), typeof(SubstatusSortOptionsDTO) },
        { "Subtypes1", typeof(ISubtypeRepository), typeof(SubtypeSortOptionsDTO) },
        { "IssueTypes", typeof(IIssueTypeRepository), typeof(IssueTypeSortOptionsDTO) },
        { "Solutions", typeof(ISolutionRepository), typeof(SolutionSortOptionsDTO) },
        { "ServiceLevels", typeof(IServiceLevelRepository), typeof(ServiceLevelSortOptionsDTO) },
        { "ServiceLevelAgreements", typeof(IServiceLevelAgreementRepository), typeof(ServiceLevelAgreementSortOptionsDTO) },
        { "Projects", typeof(IProjectRepository), typeof(ProjectSortOptionsDTO) },
        { "Tasks", typeof(ITaskRepository), typeof(TaskSortOptionsDTO) },
        { "TaskGroups", typeof(ITaskGroupRepository), typeof(TaskGroupSortOptionsDTO) },
        { "CustomRecordTables", typeof(ICustomRecordRepository), typeof(CustomRecordsSortOptionsDTO) },
    };

    [Theory]
    [MemberData(nameof(Lists))]
    public async Task EveryOfferedSortFieldReachesTheRepository(string list, Type repository, Type sortOptions)
    {
        // Resolved by interface type from the test server's services; the NSubstitute calls below
        // on it need the registered service to be a substitute.
        var fake = _factory.Services.GetService(repository)!;
        var client = _factory.Client();
        // Enum.GetNames yields each declared name once, so an enum with the names Name and Iid
        // gives two requests, one per field.
        foreach (var field in Enum.GetNames(sortOptions))
        {
            // Without this, Single below would also see the searches made for earlier fields and
            // throw.
            fake.ClearReceivedCalls();

            await client.GetAsync($"/{list}?sortField={field}&sortDirection=Desc");

            // The repository reads the filter's Sorts; Id and Iid name the same column.
            var filter = fake.ReceivedCalls().Single(c => c.GetMethodInfo().Name == "Search").GetArguments()[0];
            // Sorts is read by reflection because the filter type differs per list; Single
            // requires exactly one sort entry, so a default sort added beside the requested one
            // fails the test.
            var sort = ((IEnumerable)filter.GetType().GetProperty("Sorts")!.GetValue(filter)!).Cast<object>().Single();
            var sortedBy = sort.GetType().GetProperty("Field")!.GetValue(sort)!.ToString();
            // Either identifier name passes: asking for Iid and receiving Id, or the reverse, is
            // accepted, while any other mismatch, such as Name arriving as Id, fails with the
            // message.
            Assert.True(sortedBy == field || (field is "Id" or "Iid" && sortedBy is "Id" or "Iid"), $"{list} sorted by {field} reached the repository as {sortedBy}");
            // The query sends Desc while the repository's direction prints as Descending, so the
            // value must be converted on the way in.
            Assert.Equal("Descending", sort.GetType().GetProperty("Direction")!.GetValue(sort)!.ToString());
        }
    }
}
