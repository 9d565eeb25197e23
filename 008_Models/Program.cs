/*
 * Builds and runs the API v2 web host. It reads the Obverel connection string and a session
 * signing key from configuration and registers the services. It then adds Swagger, authentication,
 * authorization and the controllers to the request pipeline.
 */
using Obverel.ApiV2.Core.Models.Authentication;
using Obverel.ApiV2.Site.Extensions;
using Obverel.Domain.Business.ActiveDirectory.Dispatchers;
using Obverel.Domain.Business.ActiveDirectory.Interfaces;
using Obverel.Domain.Business.Authorization;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Licensing;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.DataAccess.Infrastructure.Interactors;
using Obverel.Domain.DataAccess.Infrastructure.Interfaces;

var builder = WebApplication.CreateBuilder(args);
var connectionString = builder.Configuration.GetConnectionString("Obverel");
// If the SessionSigningKey section is missing, Get returns null and a default-constructed key is
// used instead, so startup does not stop here.
var sessionSigningKey = builder.Configuration.GetSection(nameof(SessionSigningKey)).Get<SessionSigningKey>() ?? new SessionSigningKey();

builder.Services
    .AddAuthenticationManagement()
    .AddAuthorizors()
    .AddRepositories(connectionString)
    .AddResolvers()
    .AddSecureStorage(builder.Configuration)
    .AddInteractors()
    .AddLoggers()
    .AddValidators()
    .AddCustomAuthentication(builder.Configuration, sessionSigningKey)
    .AddProcessScopedCaching()
    .AddSwagger()
    .AddLocalization()
    .AddAutoMapper(typeof(Program), typeof(UserSpecificationSetGeneratorDispatcher))
    .AddScoped<IApplicationLicense>(_ => new ApplicationLicense(string.Empty, connectionString))
    .AddScoped<IUserSpecificationSetGeneratorDispatcher, UserSpecificationSetGeneratorDispatcher>()
    .AddScoped<IApplicationFeatureParameterInteractor, ApplicationFeatureParameterInteractor>()
    .AddSingleton(sessionSigningKey)
    .AddScoped<ITokenService, JwtService>()
    .AddSingleton<JWT.IDateTimeProvider, DateProvider>()
    .AddControllers();

var app = builder.Build();
app.AddSwagger();
// Authentication must come before authorization so that the user is known when authorization runs;
// in the reverse order, authenticated requests would look anonymous to authorization.
app.UseAuthentication();
app.UseAuthorization();
app.MapControllers();
app.Run();

/// <summary>The API v2 program (public for the tests' WebApplicationFactory).</summary>
public partial class Program { }
