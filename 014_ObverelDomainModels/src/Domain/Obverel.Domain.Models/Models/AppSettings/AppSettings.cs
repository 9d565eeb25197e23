/*
 * Typed configuration model, with AppSettings as the root and nested objects for connection
 * strings, secure storage keys and feature flags. The JsonPropertyName attributes let
 * System.Text.Json bind keys whose names differ from the property or aren't valid C# identifiers,
 * such as the OTEL_ keys and the hyphenated database and encrypter key names.
 */
namespace Obverel.Domain.Models.AppSettings;

using System.Text.Json.Serialization;

public class AppSettings
{
    public string AspAuthenticationKey { get; init; } = null!;
    /// <summary>
    /// Nested sections start as new instances, so a section missing from the input leaves an empty
    /// object rather than null.
    /// </summary>
    public ConnectionStrings ConnectionStrings { get; init; } = new();
    public SecureStorageKeys SecureStorageKeys { get; init; } = new();
    public string SessionSigningKey { get; init; } = "";
    [JsonPropertyName("OTEL_EXPORTER_OTLP_ENDPOINT")]
    public string OpenTelemetryEndpoint { get; init; } = "";
    [JsonPropertyName("OTEL_EXPORTER_OTLP_HEADERS")]
    public string OpenTelemetryHeaders { get; init; } = "";
    [JsonPropertyName("OTEL_EXPORTER_OTLP_PROTOCOL")]
    public string OpenTelemetryProtocol { get; init; } = "";
    /// <summary>
    /// Unlike the init-only properties above, these use set and can be changed after construction.
    /// </summary>
    [JsonPropertyName("OTEL_SERVICE_NAME")]
    public string ServiceName { get; set; } = "";
    [JsonPropertyName("OTEL_SERVICE_NAMESPACE")]
    public string OpenTelemetryNamespace { get; set; } = "";
    [JsonPropertyName("OTEL_SERVICE_INSTANCE_ID")]
    public string OpenTelemetryInstanceId { get; set; } = "";
    public FeatureFlagSettings FeatureFlags { get; set; } = new();
}

public class FeatureFlagSettings
{
    public string DETACHED_FILES_PATH { get; set; } = "";
    public string FORWARDED_HOSTADDRESS_HEADER { get; set; } = "";
    public bool FEATURE_INDEV { get; set; }
    public bool DISABLE_ASPAUTHENTICATIONKEY_CHECK { get; set; }
    public bool SKIP_ASPAUTHENTICATIONKEY_ENCRYPTION { get; set; } = false;
    public bool USE_SANDBOX_LICENSING_SERVER { get; set; } = false;
}

public class ConnectionStrings
{
    [JsonPropertyName("Obverel-Database")]
    public string ObverelDatabase { get; set; } = null!;
}

public class SecureStorageKeys
{
    [JsonPropertyName("KeyForEncrypter-1")]
    public string KeyForEncrypter1 { get; set; } = null!;
}
