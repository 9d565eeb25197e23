/*
 * Runs the outgoing email service on a generic host until shutdown is requested.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Obverel.Services.Email.Outgoing.DependencyInjection;
using Obverel.Services.Email.Outgoing.Service;

// Relative paths then resolve against the application folder, not the launch directory.
Directory.SetCurrentDirectory(AppContext.BaseDirectory);
var builder = Host.CreateApplicationBuilder(args);
builder.Services.AddOemServices();
using var host = builder.Build();
await host.StartAsync();
await host.Services.GetRequiredService<ObverelEmailOutgoingService>().RunAsync(host.Services.GetRequiredService<IHostApplicationLifetime>().ApplicationStopping);
await host.StopAsync();
