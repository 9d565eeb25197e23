/*
 * Checks that a permission denied by a user source and granted by a group source is calculated as
 * granted, using CanAdministrate.
 */
using Obverel.Domain.Models.Permissions;
using Xunit;

namespace Obverel.Domain.Models.Tests;

public class ApplicationUserPermissionsTests
{
    [Fact]
    public void A_permission_from_two_sources_is_calculated_as_granted_by_either()
    {
        var permissions = new ApplicationUserPermissions(new PermissionsSource { UserId = "jdoe" }, new Permissions.UserDefinedFields(), new[]
        {
            new GrantedPermissions { SourceType = "User", PermissionName = "CanAdministrate", IsPermissionGranted = false },
            new GrantedPermissions { SourceType = "Group", PermissionName = "CanAdministrate", IsPermissionGranted = true },
        });

        Assert.True(permissions.CalculatedUserPermissions["CanAdministrate"]);
    }
}
