/*
 * Adds the tasks of one task group to issue 42 through the interactor, with the task group, user,
 * claim and insert repositories faked. The task group yields one task assigned to a user id that
 * resolves to iid 7 but fails the claim for being assigned issue tasks. The test checks that the
 * single task is inserted with no assignee: a null id and an iid of 0 instead of 7.
 */
using AutoMapper;
using Microsoft.Extensions.Logging.Abstractions;
using NSubstitute;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Issues.Create;
using Obverel.Domain.Business.Issues.History.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.Tasks.Interfaces;
using Obverel.Domain.DataAccess.Repository.OutOfOffice.Interfaces;
using Obverel.Domain.DataAccess.Repository.Tasks.Interfaces;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Issue.Create;
using Xunit;

namespace Obverel.Domain.Business.Tests.Issues;

/// <summary>Tasks of task groups added to an issue; repositories are faked.</summary>
public class IssueTaskCreateInteractorTests
{
    [Fact]
    public async Task Task_assignee_who_may_not_be_assigned_tasks_is_stored_as_no_assignee()
    {
        var taskGroups = Substitute.For<ITaskGroupRepository>();
        taskGroups.GetTaskGroupItems(Arg.Any<IEnumerable<int>>()).Returns(new[] { new CreateIssueTask { TaskId = 1, AssignedTo = "bob" } });
        var users = Substitute.For<IUserRepository>();
        users.GetUserIidById("bob").Returns(7);
        var claims = Substitute.For<IClaimsAuthorizer>();
        // The claim check is made against the assignee's id, and the false answer here is what
        // clears the assignment.
        claims.DoesUserHavePermissionsRequiredByClaim(AuthorizationClaim.BeAssignedIssueTasks, "bob").Returns(false);
        var inserted = Substitute.For<IIssueTaskCreateRepository>();
        var user = Substitute.For<IUserIds>();
        user.Id.Returns("admin");
        var interactor = new IssueTaskCreateInteractor(NullLogger<IssueTaskCreateInteractor>.Instance, inserted, taskGroups, Substitute.For<IIssueAuditCreateInteractor>(),
            Substitute.For<IMapper>(), claims, users, Substitute.For<IOutOfOfficeRepository>(), Substitute.For<IIssueTasksRepository>());

        // Email notifications are suppressed in the context.
        var response = await interactor.AddTasksFromTaskGroups(42, [3], new TaskGroupAssigneeContext { ShouldSuppressEmailNotifications = true }, user);

        Assert.True(response.IsSuccess);
        // Received(1) asserts that the insert happened once, for issue 42.
        await inserted.Received(1).InsertIssueTasks(42, Arg.Is<IEnumerable<CreateIssueTask>>(t => t.Single().AssignedTo == null && t.Single().AssignedToIid == 0));
    }
}
