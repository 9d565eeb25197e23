using Microsoft.Extensions.Logging.Abstractions;
using Obverel.Domain.DataAccess.Repository.Issues;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.Issue.Visibility;
using Obverel.Domain.Models.Permissions;
using Xunit;

namespace Obverel.Domain.DataAccess.Tests;

/// <summary>
/// The columns that searches join and filter on, in the SQL Server text the repositories compose, run against a
/// recording connection.
/// </summary>
public class RepositorySearchSqlTests
{
    private readonly FakeConnection _db = new();

    [Fact]
    public async Task IssueSearch_ADepartmentSubscriptionMatchesTheSubmittersDepartmentWhenDepartmentsFollowTheSubmitter()
    {
        var repository = new IssueRepository(_db, NullLogger<IssueRepository>.Instance, null);
        var visibility = new IssueVisibilitySettings
        {
            UserDetails = new UserDetails { UserId = "jdoe", Permissions = new ApplicationUserPermissions() },
            FeatureVisibility = new FeatureState { AllowEmailDistNote = true, IsDepartmentBasedOnSubmitter = true },
        };

        await repository.Search(new AdvancedIssueRootFilter { PageNumber = 1, PageSize = 10, Properties = { IncludeUdfs = false } }, visibility);

        Assert.Contains("[i].[vSubmitterDepartmentIid] = [s].[ValueIid]", _db.Last.CommandText);
        Assert.DoesNotContain("[i].[vAssigneeDepartmentIid] = [s].[ValueIid]", _db.Last.CommandText);
    }
}
