/*
 * Adds the licensing middleware to the OWIN pipeline first, then applies the Web API
 * configuration.
 */
using Owin;
using System.Web.Http;

namespace Obverel.API
{
    public class Startup
    {
        public void Configuration(IAppBuilder appBuilder)
        {
            appBuilder.Use<Obverel.API.Core.APILicensingMiddleware>();

            GlobalConfiguration.Configure(WebAPIConfig.Register);
        }
    }
}
