/*
 * Validates a single group import row against the validator's rules. A fake user lookup finds
 * every id free, and a fake organization lookup finds organization 3.
 */
using NSubstitute;
using Obverel.Domain.Business.Groups.Import.Validators;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Users.Import.Interfaces;
using Obverel.Domain.Models.Group.Import;
using Obverel.Domain.Models.Organization;
using Xunit;

namespace Obverel.Domain.Business.Tests.Imports;

/// <summary>One row of a Groups import file, checked by the template's rules; the lookups are faked.</summary>
public class GroupImportRowTests
{
    private readonly GroupForImportValidator _validator;

    public GroupImportRowTests()
    {
        var users = Substitute.For<IUserImportRepository>();
        users.IsUserIdUnique(Arg.Any<string>()).Returns(true);
        var organizations = Substitute.For<IOrganizationRepository>();
        organizations.GetOrganizationAsync(3).Returns(new ExistingOrganization());
        // The department repository is a bare fake with nothing arranged.
        _validator = new GroupForImportValidator(users, organizations, Substitute.For<IDepartmentRepository>());
    }

    [Fact]
    public async Task Row_without_an_id_is_reported_as_required()
    {
        // Everything else in the row passes with these fakes, so the missing Id is the only error.
        // The message is checked only by its ending.
        var result = await _validator.ValidateAsync(new GroupForImport { Id = null, DisplayName = "Group One", PrimaryOrganizationId = 3 });

        var error = Assert.Single(result.Errors);
        Assert.Equal((nameof(GroupForImport.Id), true), (error.PropertyName, error.ErrorMessage.EndsWith("is required")));
    }
}
