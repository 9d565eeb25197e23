/*
 * Checks creating and updating a department against the licensed factory. Each test captures what
 * the controller hands to the repository, then checks both that model and the department read back
 * afterward.
 */
using System.Net;
using NSubstitute;
using Obverel.ApiV2.Site.Models.DTO.Departments;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Department;
using Xunit;

namespace Obverel.ApiV2.Tests;

/// <summary>The departments' writes over HTTP, past the licence check, called by a system administrator.</summary>
public class DepartmentJobTests : IClassFixture<LicensedApiV2Factory>
{
    private readonly LicensedApiV2Factory _factory;
    private readonly IDepartmentRepository _departments;

    public DepartmentJobTests(LicensedApiV2Factory factory)
    {
        _departments = factory.Fake<IDepartmentRepository>();
        // The fake is taken first because Fresh receives it.
        _factory = factory.Fresh(_departments);
    }

    /// <summary>
    /// The total equals the number of departments given, so Page() is an empty page with a total of
    /// 0.
    /// </summary>
    private static Paged<ViewDepartment> Page(params ViewDepartment[] departments) => new(departments.Length, departments);

    [Fact]
    public async Task ADepartmentIsCreated()
    {
        CreateDepartment created = null;
        // The search by name finds nothing, so the name counts as free and the create goes ahead.
        _departments.Search(Arg.Is<DepartmentFilter>(d => d.Name.Values.Single() == "Legal")).Returns(Page());
        // Arg.Do records the mapped create model, while the stub answers the new iid 7 for the
        // user admin.
        _departments.Create(Arg.Do<CreateDepartment>(d => created = d), "admin").Returns(7);
        // The department is read back by that iid to form the response.
        _departments.Search(Arg.Is<DepartmentFilter>(d => d.Id.Values.Single() == 7)).Returns(Page(new ViewDepartment { Id = 7, Name = "Legal", IsInternal = true, IsActive = true }));

        var (status, body) = await _factory.Client().Send(HttpMethod.Post, "/Departments", new CreateDepartmentDTO { Name = "Legal", IsInternal = true });

        Assert.True(status == HttpStatusCode.Created, status + " " + body);
        Assert.Equal((7, "Legal"), ((int)body["data"]["iid"], (string)body["data"]["name"]));
        Assert.Equal(("Legal", true), (created.Name, created.IsInternal));
    }

    [Fact]
    public async Task ADepartmentIsUpdated()
    {
        UpdateDepartment updated = null;
        // Update returns a completed task, so the awaited call finishes and the captured model can
        // be checked afterward.
        _departments.Update(Arg.Do<UpdateDepartment>(d => updated = d), "admin").Returns(Task.CompletedTask);
        _departments.Search(Arg.Is<DepartmentFilter>(d => d.Id.Values.Single() == 6)).Returns(Page(new ViewDepartment { Id = 6, Name = "Finance and tax" }));

        var (status, body) = await _factory.Client().Send(HttpMethod.Put, "/Departments/6", new UpdateDepartmentDTO { Name = "Finance and tax", IsActive = false });

        Assert.True(status == HttpStatusCode.OK, status + " " + body);
        Assert.Equal((6, "Finance and tax"), ((int)body["data"]["iid"], (string)body["data"]["name"]));
        // The route's 6 ends up in the model's Id, alongside the body's name and IsActive.
        Assert.Equal((6, "Finance and tax", false), (updated.Id, updated.Name, updated.IsActive));
    }
}
