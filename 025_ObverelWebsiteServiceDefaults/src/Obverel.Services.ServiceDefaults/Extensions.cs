using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Diagnostics.HealthChecks;
using Microsoft.Extensions.Hosting;
using OpenTelemetry;
using OpenTelemetry.Logs;
using OpenTelemetry.Metrics;
using OpenTelemetry.Trace;

namespace Obverel.Services.ServiceDefaults;

/// <summary>
/// Base service defaults shared by the Obverel hosts.
/// </summary>
public static class Extensions
{
    /// <summary>
    /// Adds the base service defaults:
    /// - A "self" health check tagged "live" (served by /health and /alive)
    /// - OpenTelemetry logging, tracing and metrics exported over OTLP when OTEL_EXPORTER_OTLP_ENDPOINT is configured
    /// </summary>
    /// <param name="builder">The host application builder to configure.</param>
    /// <param name="defaultNamespace">The default namespace of the calling application, used as the ActivitySource and Meter name.</param>
    /// <returns>The configured builder.</returns>
    public static TBuilder AddServiceDefaults<TBuilder>(this TBuilder builder, string defaultNamespace) where TBuilder : IHostApplicationBuilder
    {
        // This check is registered unconditionally. The "live" tag lets a liveness probe run only
        // this check, which passes whenever the process answers.
        builder.Services.AddHealthChecks()
            .AddCheck("self", () => HealthCheckResult.Healthy(), ["live"]);

        // Without an endpoint, no OpenTelemetry services are added and nothing tries to export.
        // UseOtlpExporter reads the endpoint from this same setting.
        if (!string.IsNullOrWhiteSpace(builder.Configuration["OTEL_EXPORTER_OTLP_ENDPOINT"]))
        {
            builder.Services.AddOpenTelemetry()
                .WithLogging()
                .WithTracing(tracing => tracing.AddSource(defaultNamespace))
                .WithMetrics(metrics => metrics.AddMeter(defaultNamespace))
                .UseOtlpExporter();
        }

        return builder;
    }
}
