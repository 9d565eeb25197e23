using System.Runtime.Caching;
using System.Security.Claims;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Hosting;
using Castle.DynamicProxy;
using NSubstitute;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.DataAccess.Repository;

namespace Obverel.ApiV2.Tests;

/// <summary>
/// The API v2 program with its own container (every registration validated on build), where only the database boundary is faked:
/// every repository interface of the data-access part, and the licence that reads the database: no key is read, and
/// every question to the licence fails, so no test gets past a licence check.
/// </summary>
public class ApiV2Factory : WebApplicationFactory<Program>
{
    protected override IHost CreateHost(IHostBuilder builder)
    {
        // Every registration must resolve (as a missing one fails the start); scoped services taken from the root
        // provider (Swagger filters) stay as the program has them.
        builder.UseDefaultServiceProvider(options =>
        {
            options.ValidateOnBuild = true;
            options.ValidateScopes = false;
        });
        return base.CreateHost(builder);
    }

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        builder.ConfigureTestServices(services =>
        {
            // Only non-generic interfaces whose names end in Repository, from the data-access
            // assembly, are considered.
            foreach (var type in typeof(DapperRepository).Assembly.GetTypes()
                         .Where(t => t.IsInterface && !t.IsGenericTypeDefinition && t.Name.EndsWith("Repository")))
            {
                // A repository that only wraps another (the parameter cache) stays: it reaches the database through the fakes.
                // One the program does not register stays missing, so that the container's validation fails.
                if (!services.Any(d => d.ServiceType == type)
                    || services.Any(d => d.ServiceType == type && d.ImplementationType != null && !typeof(DapperRepository).IsAssignableFrom(d.ImplementationType)))
                {
                    continue;
                }

                services.RemoveAll(type);
                // Registered as a singleton, so Fake<T> from the root provider returns the same
                // substitute the controllers get.
                services.AddSingleton(type, Substitute.For([type], []));
            }

            services.RemoveAll<IApplicationLicense>();
            // A new proxy per scope, with no target behind it: every call goes to the interceptor
            // from Licence().
            services.AddScoped(_ => new ProxyGenerator().CreateInterfaceProxyWithoutTarget<IApplicationLicense>(Licence()));
        });
    }

    /// <summary>The licence the program reads: here one without a key.</summary>
    protected virtual IInterceptor Licence() => new NoLicence();

    /// <summary>Empties the parameter cache (process-wide: <see cref="MemoryCache.Default"/>), so that the fakes are read anew.</summary>
    public static void ClearParameterCache()
    {
        // All of MemoryCache.Default is emptied, not only the parameter entries.
        foreach (var item in MemoryCache.Default.ToList())
        {
            MemoryCache.Default.Remove(item.Key);
        }
    }

    /// <summary>The fake the program holds for a repository interface.</summary>
    public T Fake<T>() where T : class => Services.GetRequiredService<T>();

    /// <summary>A controller as the program resolves it, called by the user <paramref name="userId"/>.</summary>
    public T Controller<T>(string userId = "admin") where T : ControllerBase
    {
        // The scope is left open, so scoped services stay usable for as long as the controller is
        // used.
        var scope = Services.CreateScope();
        var controller = ActivatorUtilities.CreateInstance<T>(scope.ServiceProvider);
        controller.ControllerContext = new ControllerContext
        {
            HttpContext = new DefaultHttpContext
            {
                RequestServices = scope.ServiceProvider,
                User = new ClaimsPrincipal(new ClaimsIdentity([new Claim("UserId", userId)], "API Key"))
            }
        };
        return controller;
    }
}

/// <summary>The licence of an installation without a key: every question to it fails.</summary>
internal class NoLicence : IInterceptor
{
    public void Intercept(IInvocation invocation)
    {
        // Dispose is let through, so that ending a scope does not throw.
        if (invocation.Method.Name != nameof(IDisposable.Dispose))
        {
            throw new InvalidOperationException("No licence key in the tests.");
        }
    }
}
