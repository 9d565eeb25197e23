/*
 * Sends version 1 requests through ApiV1Server against in-memory menu items. It checks the answer
 * to a valid key, to a request for an item with a field left unset, and to a wrong key.
 */
using System.Net;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Obverel.API.Data.Models.Models.MenuItemModels;
using Xunit;

namespace Obverel.API.Tests;

/// <summary>Requests as the host serves them: signed with the API key, through the OWIN chain, past a licence that grants.</summary>
public class SignedRequestTests
{
    /// <summary>
    /// Runs before each test, since xUnit builds a new instance for every test.
    /// </summary>
    public SignedRequestTests() => ApiV1Server.Reset();

    [Fact]
    public async Task ARequestSignedWithTheAPIKeyReachesTheController()
    {
        // A second item under the same menu shows that the read selects by record id, not by menu.
        ApiV1Server.Holds(new MenuItem { RecordID = 7, MenuID = 2, MenuName = "Reports", MenuPage = "reports.aspx" },
            new MenuItem { RecordID = 8, MenuID = 2, MenuName = "Settings", MenuPage = "settings.aspx" });

        var response = await ApiV1Server.SendAsync(HttpMethod.Get, "v1/menuItems/7");

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Equal("Reports", (string)JObject.Parse(await response.Content.ReadAsStringAsync())["MenuName"]);
    }

    [Fact]
    public async Task AFieldWithoutAValueIsLeftOutOfTheJsonResponse()
    {
        // MenuPage is left null, so its key must be missing from the JSON rather than present with
        // a null value.
        ApiV1Server.Holds(new MenuItem { RecordID = 7, MenuID = 2, MenuName = "Reports" });

        var response = await ApiV1Server.SendAsync(HttpMethod.Get, "v1/menuItems/7");

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.False(JObject.Parse(await response.Content.ReadAsStringAsync()).ContainsKey("MenuPage"));
    }

    [Fact]
    public async Task ARequestSignedWithAnotherKeyIsRefused()
    {
        ApiV1Server.Holds(new MenuItem { RecordID = 7, MenuID = 2, MenuName = "Reports", MenuPage = "reports.aspx" });

        var response = await ApiV1Server.SendAsync(HttpMethod.Get, "v1/menuItems/7", apiKey: "another-key");

        Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
    }
}
