using System.Linq.Expressions;
using System.Net.Http;
using System.Web.Http;
using Microsoft.Extensions.DependencyInjection;
using NSubstitute;
using Obverel.API.Core.IoC;
using Obverel.API.Data.Models.Infrastructure;
using Obverel.API.Data.Models.Infrastructure.Database;
using Obverel.API.Data.Models.Infrastructure.Interfaces;
using Obverel.API.Data.Models.Models.UserModels;
using Obverel.API.Data.Models.Repository;
using Obverel.BusinessLogic;
using Obverel.Domain.Business.Licensing.Interfaces;

namespace Obverel.API.Tests;

/// <summary>
/// The API as WebAPIConfig.Register configures it (behind the licence middleware), served in memory, with the program's
/// own container; only the database boundary (repositories) is replaced by fakes.
/// </summary>
public static class ApiV1Server
{
    private static readonly object _locker = new();
    private static HttpMessageInvoker _invoker;

    public static IRepositoryAsync<TEntity> Repository<TEntity>() where TEntity : Entity
    {
        Start();
        return Provider.GetRequiredService<IRepositoryAsync<TEntity>>();
    }

    public static IServiceProvider Provider { get; private set; }

    /// <summary>
    /// A controller from the program's own container, called behind the licence and API-key authorization filter
    /// (which no test may pass without a licence).
    /// </summary>
    public static TController Controller<TController>() where TController : ApiController
    {
        Start();
        var controller = Provider.CreateScope().ServiceProvider.GetRequiredService<TController>();
        controller.Configuration = GlobalConfiguration.Configuration;
        controller.Request = new HttpRequestMessage();
        controller.Request.SetConfiguration(GlobalConfiguration.Configuration);
        return controller;
    }

    /// <summary>The OWIN app as Startup.Configuration built it.</summary>
    public static Microsoft.Owin.Builder.AppBuilder OwinApp
    {
        get
        {
            Start();
            return _owinApp;
        }
    }

    private static Microsoft.Owin.Builder.AppBuilder _owinApp;

    public static Task<HttpResponseMessage> GetAsync(string path)
    {
        Start();
        return _invoker.SendAsync(new HttpRequestMessage(HttpMethod.Get, "http://localhost/" + path), CancellationToken.None);
    }

    public static Expression<Func<TEntity, bool>> AnyFilter<TEntity>() => Arg.Any<Expression<Func<TEntity, bool>>>();

    private static void Start()
    {
        lock (_locker)
        {
            if (_invoker != null)
            {
                return;
            }

            IServiceCollection services = UnityConfiguration.GetConfiguredContainer();
            foreach (Type entityType in typeof(Entity).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(Entity)) && !t.IsAbstract))
            {
                Type repositoryType = typeof(IRepositoryAsync<>).MakeGenericType(entityType);
                object fake = Substitute.For(new[] { repositoryType }, Array.Empty<object>());
                services.AddSingleton(repositoryType, fake);
                Type containerType = typeof(IEntityQueryOperationsDependencyContainer<>).MakeGenericType(entityType);
                services.AddScoped(containerType, _ => Activator.CreateInstance(typeof(EntityQueryOperationsDependencyContainer<>).MakeGenericType(entityType),
                    fake, null, Substitute.For<IApplicationLicense>()));
            }

            // No licence is faked: the licence object answers "not licensed" to every question.
            services.AddScoped(_ => Substitute.For<IApplicationLicense>());
            services.AddScoped<EnumAndListTestController>();

            // The user execution context check (a stored procedure) finds the user valid.
            var users = (IRepositoryAsync<User>)services.Last(d => d.ServiceType == typeof(IRepositoryAsync<User>)).ImplementationInstance;
            users.ExecuteStoredProcedureAsync<int>(Arg.Any<string>(), Arg.Any<IDictionary<string, object>>(), Arg.Any<UnitOfWorkOptions>(), Arg.Any<bool>())
                .Returns(new StoredProcedureExecutionResults<int> { Results = new[] { 1 } });

            UnityWebApiActivator.Start();
            Provider = services.BuildServiceProvider();

            // As the host does: a request context around the start, then Startup (licence middleware, WebAPIConfig.Register).
            System.Web.HttpContext.Current = new System.Web.HttpContext("127.0.0.1");
            _owinApp = new Microsoft.Owin.Builder.AppBuilder();
            new Startup().Configuration(_owinApp);
            _invoker = new HttpMessageInvoker(new HttpServer(GlobalConfiguration.Configuration));
        }
    }
}
