/*
 * Creates Web API controllers through Microsoft dependency injection, giving each request its own
 * service scope whose lifetime ends when the request is disposed.
 */
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Net.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Dispatcher;

namespace Obverel.API.Core.IoC
{
    public class MsDiHttpControllerActivator : IHttpControllerActivator
    {

        private readonly IServiceProvider _provider;
        public MsDiHttpControllerActivator(IServiceProvider provider)
        {
            _provider = provider;
        }
        public IHttpController Create(HttpRequestMessage request, HttpControllerDescriptor descriptor, Type type)
        {
            var scope = _provider.CreateScope();
            request.RegisterForDispose(scope);
            // GetRequiredService throws if the controller type is not registered, rather than
            // returning null.
            return (IHttpController)scope.ServiceProvider.GetRequiredService(type);
        }
    }
}
