/*
 * Registers each concrete BaseController subclass from the controllers' assembly as a scoped
 * service in the container returned by UnityConfiguration, builds a service provider from it, and
 * makes Web API create controllers through that provider.
 */
using Obverel.API.Controllers;
using Obverel.API.Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Linq;
using System.Web.Http;

namespace Obverel.API.Core.IoC
{
    public static class UnityWebApiActivator
    {
        public static void Start()
        {
            var container = UnityConfiguration.GetConfiguredContainer();
            // Abstract subclasses are excluded since they cannot be instantiated.
            var controllers = typeof(BaseController).Assembly.GetTypes()
                                            .Where(x => x.IsSubclassOf(typeof(BaseController)) && !x.IsAbstract)
                                            .ToList();

            controllers.ForEach(x => container.AddScoped(x));
            // Create the service provider
            var serviceProvider = container.BuildServiceProvider();
            // Replacing the activator sends controller construction through the provider built
            // above.
            GlobalConfiguration.Configuration.Services.Replace(typeof(System.Web.Http.Dispatcher.IHttpControllerActivator), new MsDiHttpControllerActivator(serviceProvider));
        }


        public static void Shutdown()
        {
        }
    }
}
