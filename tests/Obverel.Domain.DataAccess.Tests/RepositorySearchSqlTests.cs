/*
 * Checks which columns the repositories' searches join and filter on. Each search runs against the
 * fake connection, and the test inspects the text of the last command it recorded. Each test sets
 * only the filter, sort or feature flag it is about. A few queue a first result that the
 * repository reads before it composes its query.
 */
using Microsoft.Extensions.Logging.Abstractions;
using Obverel.Domain.DataAccess.Repository.Issues;
using Obverel.Domain.DataAccess.Repository.KnowledgeBase;
using Obverel.Domain.DataAccess.Repository.Priorities;
using Obverel.Domain.DataAccess.Repository.QuickNote;
using Obverel.Domain.DataAccess.Repository.UserDefined.Issue.ListItems;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.Issue.Visibility;
using Obverel.Domain.Models.KnowledgeBase;
using Obverel.Domain.Models.Permissions;
using Obverel.Domain.Models.Priorities;
using Obverel.Domain.Models.QuickNote;
using Obverel.Domain.Models.UserDefinedFields.Issue.ListItems;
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
        // With IsDepartmentBasedOnSubmitter set, the department join must use the submitter's
        // department column and never the assignee's.
        var visibility = new IssueVisibilitySettings
        {
            UserDetails = new UserDetails { UserId = "jdoe", Permissions = new ApplicationUserPermissions() },
            FeatureVisibility = new FeatureState { AllowEmailDistNote = true, IsDepartmentBasedOnSubmitter = true },
        };

        await repository.Search(new AdvancedIssueRootFilter { PageNumber = 1, PageSize = 10, Properties = { IncludeUdfs = false } }, visibility);

        // The subscription join compares the issue's submitter department with the subscribed
        // value's id.
        Assert.Contains("[i].[vSubmitterDepartmentIid] = [s].[ValueIid]", _db.Last.CommandText);
        Assert.DoesNotContain("[i].[vAssigneeDepartmentIid] = [s].[ValueIid]", _db.Last.CommandText);
    }

    [Fact]
    public async Task QuickNoteUserShareSearch_FiltersTheShareIdOfTheUserShares()
    {
        // Queues a string as the first value the repository reads, before it composes the share
        // search.
        _db.Results.Enqueue("owner");
        var repository = new QuickNoteShareRepository(_db, null, NullLogger<QuickNoteShareRepository>.Instance);

        await repository.SearchUsers(new QuickNoteShareWithUserFilter { QuickNoteId = 3, ShareId = 8, PageNumber = 1, PageSize = 10 }, "jdoe");

        // The share id filters the user share rows, and the group share source must not be
        // referenced at all.
        Assert.Contains("[DisplayableUsersWithIsShared].[ShareId] IN (@p", _db.Last.CommandText);
        Assert.DoesNotContain("AlreadySharedWithGroups", _db.Last.CommandText);
    }

    [Fact]
    public async Task PrioritySearch_FiltersTheCreatorAndModifierOnTheJoinedUsers()
    {
        var repository = new PriorityRepository(_db, NullLogger<PriorityRepository>.Instance);
        // One filter instance serves both creator and modifier, so each must land on its own
        // joined user alias, CBU and MBU.
        var user = new IntFilter { Type = IntMatchType.EqualTo, Values = [4] };

        await repository.Search(new PriorityRootFilter { Filter = new PriorityFilter { CreatedByUserIid = user, ModifiedByUserIid = user }, PageNumber = 1, PageSize = 10 });

        Assert.Contains("[CBU].[UserNbr] = @p", _db.Last.CommandText);
        Assert.Contains("[MBU].[UserNbr] = @p", _db.Last.CommandText);
    }

    [Fact]
    public async Task UdfListItemSearch_SortedByDisplayOrderOrdersByTheDisplayOrderColumn()
    {
        var repository = new UdfListItemsRepository(_db, NullLogger<UdfListItemsRepository>.Instance);

        await repository.Search(new AdvancedUdfListItemRootFilter { Sort = UdfListItemSortOption.DisplayOrder, PageNumber = 1, PageSize = 10 });

        // The DisplayOrder sort option maps to the DisplayOrder column.
        Assert.Contains("ORDER BY [DisplayOrder]", _db.Last.CommandText);
    }

    [Fact]
    public async Task KnowledgeBaseCategoryPage_FiltersTheIdOnTheCategoryIdColumn()
    {
        // A single category row is queued so the page read has something to map.
        _db.Results.Enqueue(FakeConnection.Rows([("Id", 3), ("Name", "Printers"), ("TotalItems", 1)]));
        var repository = new KnowledgeBaseRepository(_db, NullLogger<KnowledgeBaseRepository>.Instance);

        await repository.GetCategoriesPaged(new KnowledgeBaseCategoryFilter { Id = new IntFilter { Type = IntMatchType.EqualTo, Values = [3] }, PageNumber = 1, PageSize = 10 });

        // An Id filter on categories must name the CategoryID column.
        Assert.Contains("[CategoryID] = @p", _db.Last.CommandText);
    }

    [Fact]
    public async Task IssueSearch_TheSuppressEmailFilterNamesTheNoEmailColumn()
    {
        var repository = new IssueRepository(_db, NullLogger<IssueRepository>.Instance, null);
        var visibility = new IssueVisibilitySettings { UserDetails = new UserDetails { UserId = "jdoe", Permissions = new ApplicationUserPermissions() }, FeatureVisibility = new FeatureState() };
        // A true filter on suppressing notifications must compare the NoEmail column of Issues.
        var filter = new AdvancedIssueFilter { ShouldSuppressEmailNotifications = new BooleanFilter { Type = BooleanMatchType.IsTrue } };

        await repository.Search(new AdvancedIssueRootFilter { Filter = filter, PageNumber = 1, PageSize = 10, Properties = { IncludeUdfs = false } }, visibility);

        Assert.Contains("[Issues].[NoEmail] = @p", _db.Last.CommandText);
    }
}
