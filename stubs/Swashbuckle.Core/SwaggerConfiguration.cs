// Plain stand-in for Swashbuckle 5's configuration API (Swashbuckle.Application namespace; not served here): it keeps
// what SwaggerConfig registers (type mappings, versions, filters, UI assets) and serves no Swagger documents or UI.
using System.Reflection;
using System.Web.Http;
using System.Web.Http.Description;
using Swashbuckle.Swagger;

namespace Swashbuckle.Application;

public static class HttpConfigurationExtensions
{
    public static SwaggerEnabledConfiguration EnableSwagger(this HttpConfiguration httpConfig, Action<SwaggerDocsConfig> configure)
    {
        var config = new SwaggerDocsConfig();
        configure(config);
        // Only keeps the config in Properties; real Swashbuckle's EnableSwagger also adds the
        // swagger/docs/{apiVersion} route that serves the JSON documents.
        httpConfig.Properties["Swashbuckle.SwaggerDocsConfig"] = config;
        return new SwaggerEnabledConfiguration(httpConfig);
    }
}

public class SwaggerEnabledConfiguration
{
    private readonly HttpConfiguration _httpConfig;

    public SwaggerEnabledConfiguration(HttpConfiguration httpConfig)
    {
        _httpConfig = httpConfig;
    }

    public void EnableSwaggerUi(Action<SwaggerUiConfig> configure)
    {
        var config = new SwaggerUiConfig();
        configure(config);
        // Only keeps the config; real Swashbuckle's EnableSwaggerUi adds the
        // swagger/ui/{*assetPath} route that serves the UI and its assets.
        _httpConfig.Properties["Swashbuckle.SwaggerUiConfig"] = config;
    }
}

public class SwaggerDocsConfig
{
    /// <summary>
    /// Real SwaggerDocsConfig keeps these settings internally; these public lists and dictionaries
    /// exist only in this stub.
    /// </summary>
    public IDictionary<Type, Func<Schema>> TypeMappings { get; } = new Dictionary<Type, Func<Schema>>();

    public VersionInfoBuilder Versions { get; } = new VersionInfoBuilder();

    public Func<ApiDescription, string, bool> VersionSupportResolver { get; private set; }

    public IList<Func<ISchemaFilter>> SchemaFilters { get; } = new List<Func<ISchemaFilter>>();

    public IList<Func<IOperationFilter>> OperationFilters { get; } = new List<Func<IOperationFilter>>();

    public void MapType<T>(Func<Schema> factory) => TypeMappings[typeof(T)] = factory;

    public void MultipleApiVersions(Func<ApiDescription, string, bool> versionSupportResolver, Action<VersionInfoBuilder> configure)
    {
        VersionSupportResolver = versionSupportResolver;
        configure(Versions);
    }

    public void SchemaFilter(Func<ISchemaFilter> factory) => SchemaFilters.Add(factory);

    public void OperationFilter(Func<IOperationFilter> factory) => OperationFilters.Add(factory);
}

public class VersionInfoBuilder
{
    public IDictionary<string, InfoBuilder> Infos { get; } = new Dictionary<string, InfoBuilder>();

    public InfoBuilder Version(string version, string title) => Infos[version] = new InfoBuilder(version, title);
}

public class InfoBuilder
{
    public InfoBuilder(string version, string title)
    {
        VersionName = version;
        Title = title;
    }

    public string VersionName { get; }

    public string Title { get; }

    public string DescriptionText { get; private set; }

    public InfoBuilder Description(string description)
    {
        DescriptionText = description;
        return this;
    }
}

public class SwaggerUiConfig
{
    public bool IsValidatorDisabled { get; private set; }

    public IList<(Assembly Assembly, string ResourceName)> Stylesheets { get; } = new List<(Assembly, string)>();

    public IDictionary<string, (Assembly Assembly, string ResourceName)> CustomAssets { get; } = new Dictionary<string, (Assembly, string)>();

    public void DisableValidator() => IsValidatorDisabled = true;

    public void InjectStylesheet(Assembly resourceAssembly, string resourceName) => Stylesheets.Add((resourceAssembly, resourceName));

    public void CustomAsset(string path, Assembly resourceAssembly, string resourceName) => CustomAssets[path] = (resourceAssembly, resourceName);
}
