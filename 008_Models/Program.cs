using Obverel.ApiV2.Core.Models.Authentication;
using Obverel.ApiV2.Site.Extensions;

var builder = WebApplication.CreateBuilder(args);
var sessionSigningKey = builder.Configuration.GetSection(nameof(SessionSigningKey)).Get<SessionSigningKey>() ?? new SessionSigningKey();

builder.Services
    .AddAuthenticationManagement()
    .AddAuthorizors()
    .AddRepositories(builder.Configuration.GetConnectionString("Obverel"))
    .AddResolvers()
    .AddSecureStorage(builder.Configuration)
    .AddInteractors()
    .AddLoggers()
    .AddValidators()
    .AddCustomAuthentication(builder.Configuration, sessionSigningKey)
    .AddProcessScopedCaching()
    .AddSwagger()
    .AddLocalization()
    .AddAutoMapper(typeof(Program))
    .AddControllers();

var app = builder.Build();
app.AddSwagger();
app.UseAuthentication();
app.UseAuthorization();
app.MapControllers();
app.Run();

/// <summary>The API v2 program (public for the tests' WebApplicationFactory).</summary>
public partial class Program { }
