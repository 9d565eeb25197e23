/*
 * Exercises the reference-list endpoints through three theories and one fact: name searches,
 * updates and deletes each take a list's URL segment plus arrange and check delegates from a
 * TheoryData table. The arrange delegate configures the fakes for one list, the request runs, and
 * the check delegate asserts what the repository received; it is awaited because it returns a
 * Task. Every record uses iid 31, so URLs, filters and expected bodies line up across the tables.
 * The constructor clears all eight fakes, since they live in the shared fixture.
 */
using System.Net;
using System.Net.Http.Json;
using NSubstitute;
using NSubstitute.ClearExtensions;
using Obverel.Domain.DataAccess.Repository.Causes.Interfaces;
using Obverel.Domain.DataAccess.Repository.Classes.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Priorities.Interfaces;
using Obverel.Domain.DataAccess.Repository.SLA.Interfaces;
using Obverel.Domain.DataAccess.Repository.Solutions.Interfaces;
using Obverel.Domain.DataAccess.Repository.SubStatus.Interfaces;
using Obverel.Domain.DataAccess.Repository.Subtypes.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Causes;
using Obverel.Domain.Models.Classes;
using Obverel.Domain.Models.IssueTypes;
using Obverel.Domain.Models.Priorities;
using Obverel.Domain.Models.SLA.Severities;
using Obverel.Domain.Models.Solutions;
using Obverel.Domain.Models.Substatuses;
using Obverel.Domain.Models.Subtypes;
using Xunit;
using static Obverel.ApiV2.Tests.JobCalls;

namespace Obverel.ApiV2.Tests;

/// <summary>
/// The issue reference lists (causes, classes, priorities, severities, substatuses, subtypes 1-4, issue types, solutions)
/// over HTTP past the licence check, as the admin user, on repository fakes holding made-up data.
/// </summary>
public class ReferenceListJobTests : IClassFixture<InDevelopmentApiV2Factory>
{
    /// <summary>
    /// Used both as the searched value and as the returned name, so a match shows the filter
    /// carried the request's value.
    /// </summary>
    private const string Made = "Made up";
    private readonly LicensedApiV2Factory _factory;

    public ReferenceListJobTests(InDevelopmentApiV2Factory factory)
    {
        _factory = factory.Reset();
        // The fakes are shared by the tests of this class: each test sets what it needs.
        foreach (var fake in new object[]
                 {
                     factory.Fake<ICauseRepository>(), factory.Fake<IClassRepository>(), factory.Fake<IPriorityRepository>(), factory.Fake<ISeverityRepository>(),
                     factory.Fake<ISubstatusRepository>(), factory.Fake<ISubtypeRepository>(), factory.Fake<IIssueTypeRepository>(), factory.Fake<ISolutionRepository>()
                 })
        {
            // Clearing also drops configured returns, so a Search answer set up for one row cannot
            // answer the next.
            fake.ClearSubstitute();
        }
    }

    /// <summary>
    /// Wraps a single record in a page, with 1 as the count.
    /// </summary>
    private static Paged<T> One<T>(T item) => new(1, item);

    // Each list answers only a search whose name filter reached it (and, for the subtypes, at its own level).
    public static TheoryData<string, Action<LicensedApiV2Factory>> Searches => new()
    {
        { "Causes", f => f.Fake<ICauseRepository>().Search(Arg.Is<CauseFilter>(x => x.Name.Values.Single() == Made))
            .Returns(One(new ViewCause { Id = 31, Name = Made, DisplayOrder = 2.5 })) },
        { "Classes", f => f.Fake<IClassRepository>().Search(Arg.Is<ClassRootFilter>(x => x.Filter.Name.Values.Single() == Made))
            .Returns(One(new ViewClass { Id = 31, Name = Made, DisplayOrder = 2.5 })) },
        { "Priorities", f => f.Fake<IPriorityRepository>().Search(Arg.Is<PriorityRootFilter>(x => x.Filter.Name.Values.Single() == Made))
            .Returns(One(new ViewPriority { Id = 31, Name = Made, DisplayOrder = 2.5 })) },
        { "Severities", f => f.Fake<ISeverityRepository>().Search(Arg.Is<SeverityRootFilter>(x => x.Filter.Name.Values.Single() == Made))
            .Returns(One(new ViewSeverity { Id = 31, Name = Made, DisplayOrder = 2.5 })) },
        { "Substatuses", f => f.Fake<ISubstatusRepository>().Search(Arg.Is<SubstatusRootFilter>(x => x.Filter.Name.Values.Single() == Made))
            .Returns(One(new ViewSubstatus { Id = 31, Name = Made, DisplayOrder = 2.5 })) },
        { "Subtypes1", f => f.Fake<ISubtypeRepository>().Search(Arg.Is<SubtypeRootFilter>(x => x.Filter.Name.Values.Single() == Made), SubtypeLevel.Subtype1)
            .Returns(One(new ViewSubtype { Id = 31, Name = Made, DisplayOrder = 2.5 })) },
        { "Subtypes2", f => f.Fake<ISubtypeRepository>().Search(Arg.Is<SubtypeRootFilter>(x => x.Filter.Name.Values.Single() == Made), SubtypeLevel.Subtype2)
            .Returns(One(new ViewSubtype { Id = 31, Name = Made, DisplayOrder = 2.5 })) },
        { "Subtypes3", f => f.Fake<ISubtypeRepository>().Search(Arg.Is<SubtypeRootFilter>(x => x.Filter.Name.Values.Single() == Made), SubtypeLevel.Subtype3)
            .Returns(One(new ViewSubtype { Id = 31, Name = Made, DisplayOrder = 2.5 })) },
        { "Subtypes4", f => f.Fake<ISubtypeRepository>().Search(Arg.Is<SubtypeRootFilter>(x => x.Filter.Name.Values.Single() == Made), SubtypeLevel.Subtype4)
            .Returns(One(new ViewSubtype { Id = 31, Name = Made, DisplayOrder = 2.5 })) },
        { "IssueTypes", f => f.Fake<IIssueTypeRepository>().Search(Arg.Is<IssueTypeRootFilter>(x => x.Filter.Name.Values.Single() == Made))
            .Returns(One(new ViewIssueType { Id = 31, Name = Made, DisplayOrder = 2.5 })) },
        { "Solutions", f => f.Fake<ISolutionRepository>().Search(Arg.Is<SolutionRootFilter>(x => x.Filter.Name.Values.Single() == Made))
            .Returns(One(new ViewSolution { Id = 31, Name = Made, DisplayOrder = 2.5 })) },
    };

    [Theory]
    [MemberData(nameof(Searches))]
    public async Task ASearchByNameGivesTheMappedRecords(string list, Action<LicensedApiV2Factory> arrange)
    {
        // The delegates take the factory as a parameter so the TheoryData tables can be built
        // statically, before any fixture exists.
        arrange(_factory);

        // pageSize 7 plays no part in the fakes' matchers; it is only checked as echoed back in
        // the body.
        var response = await _factory.Client().PostAsJsonAsync($"/{list}/Search", new { name = new { type = 0, values = new[] { Made } }, pageSize = 7 });

        var body = await Body(response, HttpStatusCode.OK, list);
        // An opening array with an object shows the search matched and returned a record, rather
        // than an empty page.
        Assert.Contains("\"data\":[{", body);
        Assert.Contains("\"iid\":31", body);
        Assert.Contains("\"name\":\"Made up\"", body);
        // The fractional display order 2.5 must survive the mapping as written.
        Assert.Contains("\"displayOrder\":2.5", body);
        Assert.Contains("\"pageSize\":7", body);
    }

    [Fact]
    public async Task AnIssueTypeWithoutAFormGivesNoFormIid()
    {
        // The path value 31 must arrive as the filter's single Iid value.
        _factory.Fake<IIssueTypeRepository>().Search(Arg.Is<IssueTypeRootFilter>(x => x.Filter.Iid.Values.Single() == 31))
            .Returns(One(new ViewIssueType { Id = 31, Name = Made }));

        var response = await _factory.Client().GetAsync("/IssueTypes/31");

        var body = await Body(response, HttpStatusCode.OK, "IssueTypes");
        Assert.Contains("\"iid\":31", body);
        // With no form set on the record, the property is still written, as null, rather than left
        // out.
        Assert.Contains("\"issueFormIid\":null", body);
    }

    // Each update finds its record (and, for a subtype, its unchanged parent one level up) and reads it back after the change.
    public static TheoryData<string, object, Action<LicensedApiV2Factory>, Func<LicensedApiV2Factory, Task>> Updates => new()
    {
        {
            "Priorities", new { name = "Renamed", color = "#00FF00" },
            f =>
            {
                // ReturnsForAnyArgs makes the existence check true for any ids; default is only a
                // placeholder argument.
                f.Fake<IPriorityRepository>().DoAllExist(default).ReturnsForAnyArgs(true);
                // Only the pair 31 and Renamed is answered true; another id or name gets false, a
                // substitute's default for bool.
                f.Fake<IPriorityRepository>().IsUnique(31, "Renamed").Returns(true);
                // Any search, including the read-back after the update, returns the record as
                // saved.
                f.Fake<IPriorityRepository>().Search(default).ReturnsForAnyArgs(One(new ViewPriority { Id = 31, Name = "Renamed", Color = "#00FF00" }));
            },
            f => f.Fake<IPriorityRepository>().Received().Update(Arg.Is<UpdatePriority>(x => x.Id == 31 && x.Name == "Renamed" && x.Color == "#00FF00"), "admin")
        },
        {
            "Classes", new { name = "Renamed", isActive = false },
            f =>
            {
                f.Fake<IClassRepository>().DoAllExist(default).ReturnsForAnyArgs(true);
                f.Fake<IClassRepository>().IsUnique(31, "Renamed").Returns(true);
                f.Fake<IClassRepository>().Search(default).ReturnsForAnyArgs(One(new ViewClass { Id = 31, Name = "Renamed", IsActive = false }));
            },
            f => f.Fake<IClassRepository>().Received().Update(Arg.Is<UpdateClass>(x => x.Id == 31 && x.Name == "Renamed" && x.IsActive == false), "admin")
        },
        {
            "Subtypes2", new { name = "Renamed", parentIid = 5 },
            f =>
            {
                var subtypes = f.Fake<ISubtypeRepository>();
                // The two-argument overload is the subtype one; ReturnsForAnyArgs again ignores
                // the placeholders.
                subtypes.DoAllExist(default, default).ReturnsForAnyArgs(true);
                // Uniqueness is asked at the record's own level, Subtype2.
                subtypes.IsUnique(31, "Renamed", SubtypeLevel.Subtype2).Returns(true);
                // The parent 5 sits one level up, so a search at Subtype1 returns it.
                subtypes.Search(Arg.Any<SubtypeRootFilter>(), SubtypeLevel.Subtype1).Returns(One(new ViewSubtype { Id = 5, Name = "Parent" }));
                // A search at Subtype2 returns the renamed record for the read-back.
                subtypes.Search(Arg.Any<SubtypeRootFilter>(), SubtypeLevel.Subtype2).Returns(One(new ViewSubtype { Id = 31, Name = "Renamed", ParentIid = 5 }));
            },
            f => f.Fake<ISubtypeRepository>().Received().Update(Arg.Is<UpdateSubtype>(x => x.Id == 31 && x.Name == "Renamed" && x.ParentIid == 5 && x.Level == SubtypeLevel.Subtype2), "admin")
        },
    };

    [Theory]
    [MemberData(nameof(Updates))]
    public async Task AnUpdateReachesTheRepositoryAndGivesTheRecordAsSaved(string list, object change, Action<LicensedApiV2Factory> arrange, Func<LicensedApiV2Factory, Task> reached)
    {
        arrange(_factory);

        // Every row updates record 31, the id its arrange delegate prepared.
        var response = await _factory.Client().PutAsJsonAsync($"/{list}/31", change);

        var body = await Body(response, HttpStatusCode.OK, list);
        Assert.Contains("\"name\":\"Renamed\"", body);
        // The check throws unless Update was received with the record's id, the new values and the
        // user admin.
        await reached(_factory);
    }

    // Deletes carry [BlockWhenNotInDevelopment]: the factory sets FEATURE_INDEV.
    public static TheoryData<string, Action<LicensedApiV2Factory>, Func<LicensedApiV2Factory, Task>> Deletes => new()
    {
        { "Causes", f => f.Fake<ICauseRepository>().DoAllExist(default).ReturnsForAnyArgs(true), f => f.Fake<ICauseRepository>().Received().Delete(31, "admin") },
        { "Subtypes4", _ => { }, f => f.Fake<ISubtypeRepository>().Received().Delete(31, SubtypeLevel.Subtype4, "admin") },
        {
            "IssueTypes", _ => { }, async f =>
            {
                // Deleting an issue type is expected to reach two repositories: its own delete and
                // the subtypes' delete by that issue type id.
                await f.Fake<IIssueTypeRepository>().Received().Delete(31, "admin");
                await f.Fake<ISubtypeRepository>().Received().DeleteByIssueTypeId(31, "admin");
            }
        },
    };

    [Theory]
    [MemberData(nameof(Deletes))]
    public async Task ADeleteReachesTheRepository(string list, Action<LicensedApiV2Factory> arrange, Func<LicensedApiV2Factory, Task> reached)
    {
        // The Subtypes4 and IssueTypes rows arrange nothing; the Causes row makes its existence
        // check pass.
        arrange(_factory);

        var response = await _factory.Client().DeleteAsync($"/{list}/31");

        var body = await Body(response, HttpStatusCode.OK, list);
        // The body's data is the deleted iid, 31.
        Assert.Contains("\"data\":31", body);
        await reached(_factory);
    }
}
