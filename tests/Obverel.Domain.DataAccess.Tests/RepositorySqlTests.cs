/*
 * Checks the SQL Server text the repositories send and how they map rows back. Each repository
 * runs against the fake connection, which records every command with its parameters. Before a call
 * a test queues the scalar or rows the repository will read. Afterwards it inspects the last
 * command, or every recorded command when a method issues several. The cases cover filters, sorts
 * and paging turned into parameters, insert identities, stored procedure arguments, audited
 * deletes, multi-step deletes and merges, and quotes doubled in stored values and undone on read.
 */
using System.Data;
using System.Runtime.Caching;
using Microsoft.Extensions.Logging.Abstractions;
using Obverel.Domain.DataAccess.Models.Attachments;
using Obverel.Domain.DataAccess.Repository.Attachments.Issues;
using Obverel.Domain.DataAccess.Repository.IssueHub;
using Obverel.Domain.DataAccess.Repository.Authentication;
using Obverel.Domain.DataAccess.Repository.Causes;
using Obverel.Domain.DataAccess.Repository.Issues.GlobalIssues;
using Obverel.Domain.DataAccess.Repository.Issues;
using Obverel.Domain.DataAccess.Repository.Issues.Notes;
using Obverel.Domain.DataAccess.Repository.Issues.Update;
using Obverel.Domain.DataAccess.Repository.Issues.UserDefined;
using Obverel.Domain.DataAccess.Repository.Issues.UserDefined.List;
using Obverel.Domain.DataAccess.Repository.Legacy.Email;
using Obverel.Domain.DataAccess.Repository.Organizations;
using Obverel.Domain.DataAccess.Repository.Subtypes;
using Obverel.Domain.DataAccess.Repository.Tasks;
using Obverel.Domain.Models;
using Obverel.Domain.Models.AuthenticationProvider;
using Obverel.Domain.Models.Causes;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.Issue.Update;
using Obverel.Domain.Models.Issue.Visibility;
using Obverel.Domain.Models.Notes;
using Obverel.Domain.Models.OAuth;
using Obverel.Domain.Models.Organization;
using Obverel.Domain.Models.Permissions;
using Obverel.Domain.Models.Subtypes;
using Obverel.Domain.Models.Tasks;
using Obverel.Domain.Models.User;
using Obverel.Domain.Transactions;
using Xunit;

namespace Obverel.Domain.DataAccess.Tests;

/// <summary>
/// The SQL Server text that the repositories compose from filters (SqlKata through the repositories' own compiler),
/// and one call of each kind (query, insert, stored procedure), run against a recording connection.
/// </summary>
public class RepositorySqlTests
{
    private readonly FakeConnection _db = new();

    [Fact]
    public async Task Query_FiltersByIdAndMapsTheRow()
    {
        // The queued row supplies every column the attachment is mapped from.
        _db.Results.Enqueue(FakeConnection.Rows([("Id", 7), ("EntityId", 12), ("OrigFileName", "a.txt"), ("IsPrivate", true)]));
        var repository = new IssueAttachmentRepository(_db, NullLogger<IssueAttachmentRepository>.Instance);

        var attachment = await repository.GetAttachment(new PrivateableAttachmentFilter { AttachmentId = 7 });

        Assert.Contains("FROM [Attachments] AS [a]", _db.Last.CommandText);
        // The id is bound as the first parameter, p0, rather than written into the text.
        Assert.Contains("[a].[AttachmentId] = @p0", _db.Last.CommandText);
        Assert.Equal(7, _db.Last["p0"]);
        Assert.Equal((7, 12, "a.txt", true), (attachment.Id, attachment.EntityId, attachment.OrigFileName, attachment.IsPrivate));
    }

    [Fact]
    public async Task PagedSearch_AppliesUdfFilterSortAndPage()
    {
        var repository = new OrganizationRepository(_db, NullLogger<OrganizationRepository>.Instance);
        // Page 3 of size 10 skips (3 - 1) * 10 = 20 rows, the 20 expected among the parameters.
        // The UDF filter with id 2 targets the OrgUDef2 column. The single quote in the list value
        // is doubled to O''Neil before binding.
        var filter = new OrganizationFilter
        {
            PageNumber = 3,
            PageSize = 10,
            Sorts = [new Sort<OrganizationSortOptions>(OrganizationSortOptions.Name, SortDirection.Descending)],
            Udfs = [new UdfFilter<List<string>, StringMatchType> { Id = 2, Filter = new StringFilter { Type = StringMatchType.List, Values = ["O'Neil"] } }],
        };

        var page = await repository.GetPaged(filter);

        var sql = _db.Last.CommandText;
        // No rows were queued, so the page comes back with no items.
        Assert.Empty(page.Items);
        Assert.Contains("[O].[OrgUDef2] IN (@p", sql);
        Assert.Contains("O''Neil", _db.Last.Values);
        // The descending Name sort becomes ORDER BY [Name] DESC.
        Assert.Contains("ORDER BY [Name] DESC", sql);
        Assert.Contains("OFFSET @p", sql);
        Assert.Contains("20", _db.Last.Values);
    }

    [Fact]
    public async Task PagedSearch_FiltersBuiltByTheModelsConversionsReachTheSql()
    {
        var repository = new OrganizationRepository(_db, NullLogger<OrganizationRepository>.Instance);

        // Id and IsInternal are set as plain values, which the model turns into filters; they must
        // reach the parameters as 7 and False.
        await repository.GetPaged(new OrganizationFilter { Id = 7, IsInternal = false, PageNumber = 1, PageSize = 10 });

        var sql = _db.Last.CommandText;
        Assert.Contains("[O].[OrganizationID] = @p", sql);
        Assert.Contains("[O].[InternalIssues] = @p", sql);
        Assert.Contains("7", _db.Last.Values);
        Assert.Contains("False", _db.Last.Values);
    }

    [Fact]
    public async Task PrimaryOrganizationForUser_FiltersTheUsersPrimaryOrganizationColumn()
    {
        var repository = new OrganizationRepository(_db, NullLogger<OrganizationRepository>.Instance);

        // The primary organization filter is applied through the users table alias u.
        await repository.GetPrimaryForUser(new UserFilter { PrimaryOrganizationId = new IntFilter { Type = IntMatchType.EqualTo, Values = [7] } });

        Assert.Contains("[u].[PrimaryOrganizationID] = @p", _db.Last.CommandText);
        Assert.Contains("7", _db.Last.Values);
    }

    [Fact]
    public async Task Insert_ReturnsTheNewIdentity()
    {
        // The queued 42 is what the insert's identity read returns.
        _db.Results.Enqueue(42);
        var repository = new IssueAttachmentRepository(_db, NullLogger<IssueAttachmentRepository>.Instance);

        var id = await repository.Create(new CreatePrivateableAttachment { EntityId = 12, FileName = "f.bin", OrigFileName = "a.txt", FileSize = 5, IsPrivate = true }, "jdoe");

        Assert.Equal(42, id);
        Assert.StartsWith("INSERT INTO [Attachments] ([IssueNbr], [FileName], [OrigFileName], [CreatedBy]", _db.Last.CommandText);
        // The new id is read with scope_identity in the same command; the case of the function
        // name is not checked.
        Assert.Contains("scope_identity()", _db.Last.CommandText, StringComparison.OrdinalIgnoreCase);
        // The second argument to Create is recorded as the creating user.
        Assert.Contains("jdoe", _db.Last.Values);
    }

    [Fact]
    public async Task StoredProcedure_CopiesTemplateMembershipsAsTheIemUser()
    {
        // The queued string is read first and becomes the initiating user id, instead of the jdoe
        // being created.
        _db.Results.Enqueue("IEM");
        var repository = new DapperUserRepository(_db, NullLogger<DapperUserRepository>.Instance);

        await repository.CreateUserFromTemplate("jdoe", "tmpl", "J", "Doe", "J Doe", "j@x.test", 3);

        var procedure = _db.Last;
        // The copy runs as a stored procedure, so the command text is only the procedure name.
        Assert.Equal((CommandType.StoredProcedure, "spUserSelfServiceOrgMembershipCopy"), (procedure.CommandType, procedure.CommandText));
        Assert.Equal(("jdoe", "tmpl", "IEM"), (procedure["userId"], procedure["templateId"], procedure["initiatingUserId"]));
    }

    [Fact]
    public async Task Delete_IsAuditedWithTheInitiatingUser()
    {
        var repository = new UserDefinedFieldsRepository(_db, NullLogger<UserDefinedFieldsRepository>.Instance);

        await repository.DeleteListData(5, "admin");

        var sql = _db.Last.CommandText;
        Assert.Contains("DELETE FROM [UDListData]", sql);
        // Deleted keys are captured through OUTPUT into a table variable. In the same batch they
        // are handed, with the initiating user, to the audit procedure, so the audit knows which
        // rows were removed.
        Assert.Contains("OUTPUT 'UDListData' AS ChangedTable, DELETED.UDListID AS RowKey INTO @rowKeysDeleted", sql);
        Assert.Contains("EXECUTE spAdminAuditHistory_SetInitiatingUserIdForDeletes @initiatingUserId, @rowKeysDeleted", sql);
        Assert.Equal("admin", _db.Last["initiatingUserId"]);
    }

    [Fact]
    public async Task TaskSearch_FiltersTheTasksTableAndDecodesTheName()
    {
        // The name is stored with its quote doubled, and the repository must return it as Call
        // O'Neil.
        _db.Results.Enqueue(FakeConnection.Rows([("Id", 7), ("Name", "Call O''Neil"), ("Type", "Yes/No"), ("IsActive", true), ("TotalItems", 1)]));
        var repository = new TaskRepository(_db, NullLogger<TaskRepository>.Instance);

        var page = await repository.Search(new TaskFilter { Id = new IntFilter { Type = IntMatchType.EqualTo, Values = [7] }, PageNumber = 1, PageSize = 10 });

        Assert.Contains("FROM [Tasks] AS [t]", _db.Last.CommandText);
        Assert.Contains("[t].[TaskID] = @p", _db.Last.CommandText);
        Assert.Contains("7", _db.Last.Values);
        var task = Assert.Single(page.Items);
        // The row's TotalItems column becomes the page total.
        Assert.Equal((7, "Call O'Neil", "Yes/No", 1), (task.Id, task.Name, task.Type, page.TotalItems));
    }

    [Fact]
    public async Task CauseSearch_SortedByIidOrdersByTheIdColumn()
    {
        _db.Results.Enqueue(FakeConnection.Rows([("Id", 3), ("Name", "Power"), ("TotalItems", 1)]));
        var repository = new CauseRepository(_db, NullLogger<CauseRepository>.Instance);

        var page = await repository.Search(new CauseFilter { Sort = CauseSortOptions.Iid, PageNumber = 1, PageSize = 10 });

        // The Iid sort option orders by the Id column.
        Assert.Contains("ORDER BY [Id]", _db.Last.CommandText);
        Assert.Equal(3, Assert.Single(page.Items).Id);
    }

    [Fact]
    public async Task IssueSearch_KeepsToTheUsersVisibleIssuesAndBuildsReferencedEntities()
    {
        _db.Results.Enqueue(FakeConnection.Rows([("IssueNumber", 5), ("Subject", "O''Neil's printer"), ("IsOpen", true), ("PriorityName", "High"), ("PriorityIid", 2), ("PriorityId", 2), ("TotalItems", 1)]));
        var repository = new IssueRepository(_db, NullLogger<IssueRepository>.Instance, null);
        var visibility = new IssueVisibilitySettings { UserDetails = new UserDetails { UserId = "jdoe", Permissions = new ApplicationUserPermissions() }, FeatureVisibility = new FeatureState() };

        var page = await repository.Search(new AdvancedIssueRootFilter { PageNumber = 1, PageSize = 10, Properties = { IncludeUdfs = false } }, visibility);

        var sql = _db.Last.CommandText;
        // The search joins the CTE of issues the user may see, keyed by IssueNbr, and binds the
        // user id as UserId.
        Assert.Contains("JOIN [AllowedIssuesUnionCte] AS [aiuc] ON [aiuc].[IssueNbr] = [Issues].[IssueNbr]", sql);
        Assert.Contains("OFFSET @p", sql);
        Assert.Equal("jdoe", _db.Last["UserId"]);
        var issue = Assert.Single(page.Items);
        // The subject's doubled quote is undone, and the priority is built from the PriorityName
        // and PriorityIid columns.
        Assert.Equal((5, "O'Neil's printer", "High", 2, 1), (issue.IssueNumber, issue.Subject, issue.Priority.Name, issue.Priority.Iid, page.TotalItems));
    }

    [Fact]
    public async Task SubtypeDelete_RemovesEachChildFromItsOwnLevelsTable()
    {
        // The queued row is the one child found under subtype 5: id 9 at level 3.
        _db.Results.Enqueue(FakeConnection.Rows([("Id", 9), ("Name", "Laptops"), ("ParentIid", 5), ("Level", 3), ("TotalItems", 1)]));
        var repository = new SubtypeRepository(_db, NullLogger<SubtypeRepository>.Instance);

        await repository.Delete(5, SubtypeLevel.Subtype2, "admin");

        // Exactly one command deletes from IssueSubTypes3, for child 9, and no command deletes
        // from the unnumbered IssueSubTypes table.
        var childDelete = Assert.Single(_db.Commands, c => c.CommandText.Contains("DELETE FROM [IssueSubTypes3]"));
        Assert.Equal(9, childDelete["Id"]);
        Assert.DoesNotContain(_db.Commands, c => c.CommandText.Contains("DELETE FROM [IssueSubTypes]"));
    }

    [Fact]
    public async Task IssuePatch_WritesALargeTextUdfChange()
    {
        var repository = new PatchIssueRepository(_db, NullLogger<PatchIssueRepository>.Instance);

        // A single replace of a large text UDF's string value on issue 12.
        await repository.UpdateUserDefinedFields(12, [new FieldUpdate(PatchOperation.Replace, PatchIssueColumn.ValueString, "Printer moved to room 4", PatchCategory.LargeText, 3)]);

        var textMerge = _db.Commands.First(c => c.CommandText.Contains("UPDATE SET [ValueString]"));
        // The new text travels in the ItemsToUpdate parameter of the merge that sets ValueString.
        Assert.Contains("Printer moved to room 4", (string)textMerge["ItemsToUpdate"]);
    }

    [Fact]
    public async Task NoteCreate_InsertsIntoTheNotesColumns()
    {
        // The queued 31 is returned as the new note's id.
        _db.Results.Enqueue(31);
        var repository = new NoteRepository(_db, NullLogger<NoteRepository>.Instance);

        var id = await repository.Create(new Note { IssueNumber = 12, IsPrivate = true, CreatedDate = new DateTime(2024, 5, 2), CreatedBy = "jdoe", NoteText = "Called back" }, "jdoe");

        Assert.Equal(31, id);
        // The column order is checked from the very start of the insert.
        Assert.StartsWith("INSERT INTO [Notes] ([IssueNbr], [NotePrivate], [FirstNote], [ContractId], [IsRichText], [NoteCreatedDate]", _db.Last.CommandText);
    }

    [Fact]
    public async Task UdfFilterDelete_KeepsTheDateRangeLookups()
    {
        var repository = new IssueHubFiltersRepository(_db, NullLogger<IssueHubFiltersRepository>.Instance);

        await repository.DeleteUserDefinedFieldFilters(8, "admin");

        // The date values of the filters are deleted, while the date range lookup table is never
        // touched.
        Assert.Contains(_db.Commands, c => c.CommandText.Contains("DELETE FROM [IssueHubFilterDateValues]"));
        Assert.DoesNotContain(_db.Commands, c => c.CommandText.Contains("IssueHubFilterDateRanges"));
    }

    [Fact]
    public async Task TabDelete_StopsBeforeDeletingTheRowsOfASystemTab()
    {
        var repository = new IssueHubTabsRepository(_db, NullLogger<IssueHubTabsRepository>.Instance, null);

        await repository.DeleteTab("admin", Guid.NewGuid());

        // The batch returns early when the tab is a system tab, before any delete from
        // issueHubFilters runs; the pattern allows any whitespace between RETURN and the delete.
        Assert.Matches(@"WHERE id = @id AND IsSystem = 1\) RETURN\s+DELETE FROM issueHubFilters", _db.Last.CommandText);
    }

    [Fact]
    public async Task SavingAnIssuesMultiSelectItemsDeletesOnlyThatIssuesUnselectedItems()
    {
        _db.Results.Enqueue(31);
        // A real TransactionManager is used, and the queued 31 is read back as the issue data id.
        var repository = new IssueMultiSelectListRepository(new TransactionManager(), _db, NullLogger<IssueMultiSelectListRepository>.Instance);

        await repository.SetSelectedItems(5, 9, [1, 2]);

        // The MERGE deletes unmatched target rows only when they belong to that issue data id;
        // without the extra condition it would also remove other issues' selections.
        Assert.Contains("WHEN NOT MATCHED BY SOURCE AND [TARGET].[IssueDataId] = @issueDataId THEN DELETE;", _db.Last.CommandText);
        Assert.Equal(31, _db.Last["issueDataId"]);
    }

    [Fact]
    public async Task ClosingTheChildrenOfAGlobalIssueClosesEachChildAndDeletesNone()
    {
        // The first read returns two child rows, 11 and 12.
        _db.Results.Enqueue(FakeConnection.Rows([("ChildIssueIid", 11)], [("ChildIssueIid", 12)]));
        var repository = new GlobalIssuesRepository(_db, NullLogger<GlobalIssuesRepository>.Instance);

        await repository.CloseChildIssues(10, "admin");

        // The first command is the update, which binds IfDeleted to false as p0.
        var update = _db.Commands[0];
        Assert.Contains("[IfDeleted] = @p0", update.CommandText);
        Assert.Equal(false, update["p0"]);
        var closes = _db.Commands.Where(c => c.CommandText == "sp_Issue_Close").ToList();
        // sp_Issue_Close is called once per child, in the order the rows came back, each time as a
        // stored procedure with admin as UserID.
        Assert.Equal(new object[] { 11, 12 }, closes.Select(c => c["IssueNbr"]));
        Assert.All(closes, c => Assert.Equal((CommandType.StoredProcedure, "admin"), (c.CommandType, c["UserID"])));
    }

    [Fact]
    public async Task AuthenticationProviderSearch_MatchesAnyOfTheChosenProviderTypes()
    {
        var repository = new AuthenticationProvidersRepository(_db, NullLogger<AuthenticationProvidersRepository>.Instance);

        await repository.Search(new AuthenticationProviderRootFilter
        {
            Filter = new AuthenticationProviderFilter { ProviderType = new EnumFilter<ProviderType> { Type = EnumMatchType.MatchAny, Values = [ProviderType.Adfs, ProviderType.Google] } },
            PageNumber = 1,
            PageSize = 10
        });

        // MatchAny becomes an IN list with one parameter per chosen type, and the enum values are
        // bound as numeric strings.
        Assert.Matches(@"\[ap\]\.\[ProviderType\] IN \(@p\d+, @p\d+\)", _db.Last.CommandText);
        Assert.Contains("1", _db.Last.Values);
        Assert.Contains("4", _db.Last.Values);
    }

    [Fact]
    public async Task AParameterWithoutARowReadsAsItsDefault()
    {
        var repository = new DapperParametersRepository(_db, NullLogger<DapperParametersRepository>.Instance);

        // Nothing is queued, so no row is found and the flag reads as false.
        Assert.False(await repository.IsIncomingEmailEnabled());
        Assert.Equal("ProcessIncomingEmail", _db.Last["parameterName"]);
    }

    [Fact]
    public void ACachedParameterReadWithADefaultKeepsThatDefaultToItself()
    {
        // The cache wraps its own MemoryCache and is disposed at the end of the test.
        using var cache = new CacheInteractor(new MemoryCache("parameters"));
        var parameters = new Repository.CachedParametersRepository(new Repository.ParametersRepository(_db, NullLogger<Repository.ParametersRepository>.Instance), cache);

        // With no stored row the supplied default comes back. The next read without a default
        // gives null, so the default was not cached as the parameter's value.
        Assert.Equal("True", parameters.GetParameterValueAsStringSync("SimplifiedEmail", "True"));
        Assert.Null(parameters.GetParameterValueAsStringSync("SimplifiedEmail"));
    }
}
