using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Diagnostics.HealthChecks;
using NLog.Web;
using System;
using Obverel.Services.ServiceDefaults;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.DependencyInjection;

namespace Obverel.Website.ServiceDefaults;

/// <summary>
/// Service default configurations for the Obverel Website Blazor client.
/// These defaults build on the base Obverel.Services.ServiceDefaults with
/// additional client-specific configuration and error handling.
/// </summary>
public static class Extensions
{
    /// <summary>
    /// Adds default services for the Blazor client including:
    /// - Standardized error responses (ProblemDetails)
    /// - NLog logging when no OpenTelemetry OTLP endpoint is configured
    /// - HttpContextAccessor for client services
    /// - The base service defaults
    /// </summary>
    /// <param name="builder">The web application builder to configure.</param>
    /// <param name="defaultNamespace">The default namespace of the calling application, used for consistent ActivitySource and Meter naming.</param>
    /// <returns>The configured web application builder.</returns>
    public static WebApplicationBuilder AddServiceDefaults(this WebApplicationBuilder builder, string defaultNamespace)
    {
        // Add HttpContextAccessor - essential for web applications
        builder.Services.AddHttpContextAccessor();
        builder.Services.AddProblemDetails();

        // Check if OpenTelemetry OTLP endpoint is configured
        var otlpEndpoint = builder.Configuration["OTEL_EXPORTER_OTLP_ENDPOINT"];
        // A missing, empty or whitespace-only endpoint counts as unset, so NLog is used in those
        // cases.
        var hasOtelEndpoint = !string.IsNullOrWhiteSpace(otlpEndpoint);

        // Only configure NLog if OpenTelemetry logging isn't handling it
        if (!hasOtelEndpoint)
        {
            var options = NLogAspNetCoreOptions.Default;
            // Keeping the host's logger factory adds NLog alongside the other logging providers
            // rather than replacing them.
            options.ReplaceLoggerFactory = false;
            // Keeping the factory filter means the configured log-level filters still apply to
            // what NLog receives.
            options.RemoveLoggerFactoryFilter = false;
            builder.Host.UseNLog(options);
        }

        // Call the base service defaults
        return Obverel.Services.ServiceDefaults.Extensions.AddServiceDefaults<WebApplicationBuilder>(
            builder,
            defaultNamespace);
    }

    /// <summary>
    /// Maps default endpoints for the Blazor client.
    /// Health endpoints are only exposed in development.
    /// </summary>
    /// <param name="app">The WebApplication to configure.</param>
    /// <returns>The configured WebApplication.</returns>
    public static WebApplication MapDefaultEndpoints(this WebApplication app)
    {
        // Health endpoints are mapped for development and diagnostics only
        if (app.Environment.IsDevelopment())
        {
            // Runs every registered health check, so any single failing check makes this endpoint
            // report unhealthy.
            app.MapHealthChecks("/health");
            // Only checks tagged "live" run here, so an untagged failing check shows on /health
            // but never on /alive.
            app.MapHealthChecks("/alive", new HealthCheckOptions()
            {
                Predicate = r => r.Tags.Contains("live")
            });
        }

        return app;
    }
}
