using System.Linq.Expressions;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Web.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Owin;
using Newtonsoft.Json;
using NSubstitute;
using NSubstitute.ClearExtensions;
using Obverel.API.Core;
using Obverel.API.Core.IoC;
using Obverel.API.Data.Models.Infrastructure;
using Obverel.API.Data.Models.Infrastructure.Database;
using Obverel.API.Data.Models.Infrastructure.Interfaces;
using Obverel.API.Data.Models.Models.Parameters;
using Obverel.API.Data.Models.Models.UserModels;
using Obverel.API.Data.Models.Repository;
using Obverel.BusinessLogic;
using Obverel.DataModels;
using Obverel.DataModels.DTOs;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Common.Properties;

// The server, its fakes and the licence the requests are let in with are shared by all tests.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Obverel.API.Tests;

/// <summary>
/// The API as WebAPIConfig.Register configures it (behind the licence middleware), served in memory, with the program's
/// own container; only the database boundary (repositories) is replaced by fakes. <see cref="SendAsync"/> sends a request
/// as the host serves it (the OWIN chain Startup built, then Web API).
/// </summary>
public static class ApiV1Server
{
    /// <summary>The API key the faked parameters hold (the "APIKey" parameter that APIAuthorizationAttribute reads).</summary>
    public const string ApiKey = "test-api-key-1";

    /// <summary>
    /// Makes the check-and-build in Start run once even if two tests start at the same moment.
    /// </summary>
    private static readonly object _locker = new();
    // APILicensingMiddleware keeps the licence it reads from the database here; SendAsync puts one that grants there for its request.
    private static readonly FieldInfo _applicationLicense = typeof(APILicensingMiddleware).GetField("_applicationLicense", BindingFlags.NonPublic | BindingFlags.Static);
    /// <summary>
    /// Every repository substitute made in Start, so that Reset can clear them all at once.
    /// </summary>
    private static readonly List<object> _fakes = new();
    private static HttpMessageInvoker _invoker;
    private static OwinMiddleware _pipeline;

    /// <summary>
    /// The fake is a singleton, so what a test arranges on it is seen by every controller and
    /// request.
    /// </summary>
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
        // Each call opens a new scope: scoped services (the licence substitute, the entity
        // containers) are new, but the repository fakes are shared.
        var controller = Provider.CreateScope().ServiceProvider.GetRequiredService<TController>();
        // Web API helpers such as Request.CreateResponse look up the configuration on the request,
        // so both are set.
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
        // Goes straight to Web API, without the OWIN chain, the licence or the signature headers.
        return _invoker.SendAsync(new HttpRequestMessage(HttpMethod.Get, "http://localhost/" + path), CancellationToken.None);
    }

    /// <summary>
    /// A matcher for any filter expression, for arranging or checking calls on the fakes.
    /// </summary>
    public static Expression<Func<TEntity, bool>> AnyFilter<TEntity>() => Arg.Any<Expression<Func<TEntity, bool>>>();

    /// <summary>
    /// A request as a client sends it to the host (examples/ApiV1Host): signed with the API key (request ID, timestamp and the
    /// HMAC-SHA512 of method, ID, timestamp, path, query and body), through the OWIN chain Startup built (licence check first)
    /// into Web API, with a licence that grants (made here, for this request only).
    /// </summary>
    public static async Task<HttpResponseMessage> SendAsync(HttpMethod method, string path, object body = null, string apiKey = ApiKey)
    {
        Start();
        var request = new HttpRequestMessage(method, "http://localhost/" + path);
        // The body is serialized once, so the text that is sent is exactly the text that is
        // signed.
        string bodyText = body == null ? null : JsonConvert.SerializeObject(body);
        if (bodyText != null)
        {
            request.Content = new StringContent(bodyText, Encoding.UTF8, "application/json");
        }

        string requestID = Guid.NewGuid().ToString();
        // Round-trip UTC format, ending in "Z".
        string timestamp = DateTime.UtcNow.ToString("O");
        // The fields are joined by "\n", with the path lower-cased and unescaped and the query
        // kept with its leading "?". With no body the message ends in an empty field, e.g.
        // "GET\n<id>\n<time>\n/api/v1/x\n?a=b\n". Any change in order, case or escaping changes
        // the hash.
        string message = string.Join("\n", method.Method, requestID, timestamp, Uri.UnescapeDataString(request.RequestUri.AbsolutePath.ToLower()),
            Uri.UnescapeDataString(request.RequestUri.Query), bodyText ?? string.Empty);
        request.Headers.Add(CommonSettings.Default.HTTPRequestHeaderNameForAPIRequestID, requestID);
        request.Headers.Add(CommonSettings.Default.HTTPRequestHeaderNameForAPITimestampHeader, timestamp);
        request.Headers.Add(CommonSettings.Default.HTTPRequestHeaderNameForAPIAuthorizationHeader,
            Convert.ToBase64String(HMACSHA512.HashData(Encoding.UTF8.GetBytes(apiKey), Encoding.UTF8.GetBytes(message))));

        // As the host does for each request: the request context, then the OWIN chain.
        var context = new OwinContext(request);
        // The context is an AsyncLocal, so the value set here flows into the awaited pipeline
        // below.
        System.Web.HttpContext.Current = new System.Web.HttpContext("127.0.0.1");
        // GetOwinContext finds the context under this key.
        System.Web.HttpContext.Current.Items[System.Web.OwinHttpContextExtensions.OwinContextKey] = context;
        // Web API looks up the System.Web context of a request under this property.
        request.Properties["MS_HttpContext"] = new System.Web.HttpContextWrapper(System.Web.HttpContext.Current);

        // Only LicenseKeyText and IsAPIModuleEnabled answer; every other member of the substitute
        // gives its default.
        var licence = Substitute.For<IApplicationLicense>();
        licence.LicenseKeyText.Returns("granted in the test");
        licence.IsAPIModuleEnabled.Returns(true);
        _applicationLicense.SetValue(null, licence);
        try
        {
            await _pipeline.Invoke(context);
        }
        finally
        {
            // Cleared even when the pipeline throws, so later requests and controllers run without
            // a licence again.
            _applicationLicense.SetValue(null, null);
        }

        // Stays 404 when no link of the chain set a response.
        return context.Response;
    }

    /// <summary>Clears every repository fake (answers and calls), then re-arms the user check and the API key.</summary>
    public static void Reset()
    {
        Start();
        // This clears the answers as well as the calls, which drops the user check and the API
        // key, hence the re-arming below.
        _fakes.ForEach(fake => fake.ClearSubstitute());
        ArmUserCheckAndApiKey();
    }

    /// <summary>
    /// The fake repository of <typeparamref name="TEntity"/> answers its reads (exists, single, list) through the project's own
    /// <see cref="Repository{TEntity}"/> over an in-memory table of <paramref name="rows"/>; writes stay on the fake.
    /// </summary>
    public static IRepositoryAsync<TEntity> Holds<TEntity>(params TEntity[] rows) where TEntity : Entity
    {
        var table = InMemoryTable.Repository(rows);
        var fake = Repository<TEntity>();
        // With ReturnsForAnyArgs the argument given here is ignored. A later Holds for the same
        // entity replaces these answers.
        fake.ExistsAsync(default).ReturnsForAnyArgs(c => table.ExistsAsync(c.Arg<Expression<Func<TEntity, bool>>>()));
        fake.SingleOrDefaultAsync(default).ReturnsForAnyArgs(c => table.SingleOrDefaultAsync(c.Arg<Expression<Func<TEntity, bool>>>()));
        // Only the five-argument overload is answered; its arguments are passed on to the table by
        // position.
        fake.SelectListAsync(default(Expression<Func<TEntity, bool>>)).ReturnsForAnyArgs(c => table.SelectListAsync(c.ArgAt<Expression<Func<TEntity, bool>>>(0),
            c.ArgAt<Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>>>(1), c.ArgAt<List<Expression<Func<TEntity, object>>>>(2), c.ArgAt<int?>(3), c.ArgAt<int?>(4)));
        return fake;
    }

    /// <summary>
    /// The entity existence check of <typeparamref name="TEntity"/>'s data-model builder (one stored procedure, one row per
    /// check, see DataModelBuilderBase.ValidateExistence) finds every entity it is asked about.
    /// </summary>
    public static void ExistenceCheckFindsAll<TDataModel, TEntity>() where TDataModel : DTOBase, new() where TEntity : Entity, new()
    {
        // A type nested in a generic class carries the outer type's parameters, so it is closed
        // with the same two types.
        Type rowType = typeof(DataModelBuilderBase<TDataModel, TEntity>).GetNestedType("EntityExistenceResultSetModel", BindingFlags.NonPublic)
            .MakeGenericType(typeof(TDataModel), typeof(TEntity));
        // Sixteen rows, each with DoesExists set to 1.
        var rows = Enumerable.Range(0, 16).Select(_ => Activator.CreateInstance(rowType)).ToList();
        rows.ForEach(row => rowType.GetProperty("DoesExists").SetValue(row, 1));
        // TRow is only known at run time, so the generic method is closed and called by
        // reflection.
        typeof(ApiV1Server).GetMethod(nameof(StoredProcedureReturns), BindingFlags.NonPublic | BindingFlags.Static).MakeGenericMethod(typeof(TEntity), rowType)
            .Invoke(null, new object[] { CommonSettings.Default.ValidateExistenceOfEntitiesStoredProcedureName, rows });
    }

    private static void StoredProcedureReturns<TEntity, TRow>(string storedProcedureName, IEnumerable<object> rows) where TEntity : Entity =>
        Repository<TEntity>().ExecuteStoredProcedureAsync<TRow>(storedProcedureName, Arg.Any<IDictionary<string, object>>(), Arg.Any<UnitOfWorkOptions>(), Arg.Any<bool>())
            .Returns(new StoredProcedureExecutionResults<TRow> { Results = rows.Cast<TRow>().ToList() });

    private static void ArmUserCheckAndApiKey()
    {
        // The user execution context check (a stored procedure) finds the user valid; the parameters hold the API key.
        Provider.GetRequiredService<IRepositoryAsync<User>>().ExecuteStoredProcedureAsync<int>(Arg.Any<string>(), Arg.Any<IDictionary<string, object>>(), Arg.Any<UnitOfWorkOptions>(), Arg.Any<bool>())
            .Returns(new StoredProcedureExecutionResults<int> { Results = new[] { 1 } });
        // Only the API key parameter name is answered.
        Provider.GetRequiredService<IRepositoryAsync<Parameter>>().FetchParameterValueAsync(CommonSettings.Default.APIKeyParameterName).Returns(ApiKey);
    }

    private static void Start()
    {
        lock (_locker)
        {
            // Built once and then shared by every test in the run.
            if (_invoker != null)
            {
                return;
            }

            IServiceCollection services = UnityConfiguration.GetConfiguredContainer();
            // Each concrete Entity type gets a substitute repository. Being registered last, it is
            // the one that GetRequiredService returns.
            foreach (Type entityType in typeof(Entity).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(Entity)) && !t.IsAbstract))
            {
                Type repositoryType = typeof(IRepositoryAsync<>).MakeGenericType(entityType);
                object fake = Substitute.For(new[] { repositoryType }, Array.Empty<object>());
                _fakes.Add(fake);
                services.AddSingleton(repositoryType, fake);
                Type containerType = typeof(IEntityQueryOperationsDependencyContainer<>).MakeGenericType(entityType);
                // Each entity container is built over the fake repository and an unlicensed
                // substitute.
                services.AddScoped(containerType, _ => Activator.CreateInstance(typeof(EntityQueryOperationsDependencyContainer<>).MakeGenericType(entityType),
                    fake, null, Substitute.For<IApplicationLicense>()));
            }

            // No licence is faked: the licence object answers "not licensed" to every question.
            services.AddScoped(_ => Substitute.For<IApplicationLicense>());
            services.AddScoped<EnumAndListTestController>();

            UnityWebApiActivator.Start();
            Provider = services.BuildServiceProvider();
            // The fakes are armed only after the provider exists, since they are resolved from it.
            ArmUserCheckAndApiKey();

            // As the host does: a request context around the start, then Startup (licence middleware, WebAPIConfig.Register).
            System.Web.HttpContext.Current = new System.Web.HttpContext("127.0.0.1");
            _owinApp = new Microsoft.Owin.Builder.AppBuilder();
            new Startup().Configuration(_owinApp);
            // Must follow Startup, whose WebAPIConfig.Register fills GlobalConfiguration that this
            // server serves.
            _invoker = new HttpMessageInvoker(new HttpServer(GlobalConfiguration.Configuration));
            // Links are wrapped in reverse order of adding, so the first one added, the licence
            // middleware, sees each request first.
            _pipeline = _owinApp.Build(new WebApiMiddleware(_invoker));
        }
    }

    /// <summary>The last link of the OWIN chain, as in the host: hands the request to Web API.</summary>
    private sealed class WebApiMiddleware(HttpMessageInvoker webApi) : OwinMiddleware(null)
    {
        /// <summary>
        /// The last link: Next is null, and it always sets the response from Web API.
        /// </summary>
        public override async Task Invoke(IOwinContext context) =>
            context.Response = await webApi.SendAsync(context.Request, CancellationToken.None);
    }
}
