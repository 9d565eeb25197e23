// Stand-in for System.Web.Http.GlobalConfiguration (Microsoft.AspNet.WebApi.WebHost, IIS only): the one
// HttpConfiguration of the application, configured once at start.
namespace System.Web.Http;

public static class GlobalConfiguration
{
    private static readonly Lazy<HttpConfiguration> _configuration = new(() => new HttpConfiguration());

    public static HttpConfiguration Configuration => _configuration.Value;

    public static void Configure(Action<HttpConfiguration> configurationCallback)
    {
        configurationCallback(Configuration);
        Configuration.EnsureInitialized();
    }
}
