using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Nodes;
using NSubstitute.ClearExtensions;
using Xunit;

namespace Obverel.ApiV2.Tests;

/// <summary>The job tests' helpers: fakes emptied between tests; requests to the program and their answers, read as JSON.</summary>
internal static class JobCalls
{
    /// <summary>
    /// Empties the <paramref name="fakes"/> of what earlier tests of the class set and received, then sets
    /// again what the licensed factory sets (<see cref="LicensedApiV2Factory.Reset"/>).
    /// </summary>
    public static TFactory Fresh<TFactory>(this TFactory factory, params object[] fakes) where TFactory : LicensedApiV2Factory
    {
        foreach (var fake in fakes)
        {
            fake.ClearSubstitute();
        }

        factory.Reset();
        return factory;
    }

    /// <summary>Sends <paramref name="body"/> (if any) as JSON, and reads the status and the JSON answer (null when empty).</summary>
    public static async Task<(HttpStatusCode Status, JsonNode Body)> Send(this HttpClient client, HttpMethod method, string url, object body = null)
    {
        using var request = new HttpRequestMessage(method, url) { Content = body == null ? null : JsonContent.Create(body, body.GetType()) };
        using var response = await client.SendAsync(request);
        var text = await response.Content.ReadAsStringAsync();
        try
        {
            return (response.StatusCode, text.Length == 0 ? null : JsonNode.Parse(text));
        }
        catch (JsonException)
        {
            return (response.StatusCode, JsonValue.Create(text));
        }
    }

    /// <summary>Reads the answer's text, once its status is <paramref name="expected"/> (the job is named in the failure).</summary>
    public static async Task<string> Body(HttpResponseMessage response, HttpStatusCode expected = HttpStatusCode.OK, string job = null)
    {
        var body = await response.Content.ReadAsStringAsync();
        Assert.True(response.StatusCode == expected, (job == null ? "" : job + ": ") + response.StatusCode + " " + body);
        return body;
    }
}
