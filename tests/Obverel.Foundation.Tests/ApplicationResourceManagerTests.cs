/*
 * Tests the static ApplicationResourceManager. It checks that a resource string is formatted with
 * its arguments, and that every ResourceString and ResourceTextFile value resolves to text that is
 * not empty.
 */
using Obverel.Resources.Globalization;
using Xunit;
using static Obverel.Resources.Globalization.ApplicationResourceManager;

namespace Obverel.Foundation.Tests;

public class ApplicationResourceManagerTests
{
    [Fact]
    public void FormatsAPropertyErrorWithPropertyAndInstanceNames()
    {
        // "Name" and "LocationDTO" fill the API template's property and instance placeholders, in
        // that order.
        var text = GetFormattedResourceString(ResourceString.EntityPropertyIsInvalid, ApplicationResourceDeployment.API, "Name", "LocationDTO");

        Assert.Equal("The value of property Name of LocationDTO is invalid.", text);
    }

    [Fact]
    public void EveryIdentifierHasTextInItsResourceSet()
    {
        foreach (var id in Enum.GetValues<ResourceString>())
        {
            // Identifiers whose names start with "MVC_" are looked up in the MVC set and all
            // others in the API set. The identifier's name is the assertion message, so a failure
            // names the missing entry.
            var deployment = id.ToString().StartsWith("MVC_") ? ApplicationResourceDeployment.MVC : ApplicationResourceDeployment.API;
            Assert.False(string.IsNullOrEmpty(GetResourceString(id, deployment)), id.ToString());
        }

        foreach (var id in Enum.GetValues<ResourceTextFile>())
        {
            Assert.False(string.IsNullOrEmpty(GetResourceTextFileContents(id)), id.ToString());
        }
    }
}
