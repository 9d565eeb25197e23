// Stand-in for the Swagger 2.0 document model of Swashbuckle 5 (Swashbuckle.Swagger namespace; not served here).
namespace Swashbuckle.Swagger;

public class SwaggerDocument
{
    public IDictionary<string, PathItem> paths { get; set; } = new Dictionary<string, PathItem>();
}

/// <summary>
/// Empty in this stub, whereas the Swashbuckle 5 PathItem carries one Operation for each HTTP
/// method.
/// </summary>
public class PathItem
{
}

public class Operation
{
    public string summary { get; set; }

    public string description { get; set; }

    public IList<string> schemes { get; set; } = new List<string>();

    public IList<Parameter> parameters { get; set; } = new List<Parameter>();
}

public class Parameter
{
    public string name { get; set; }

    public string description { get; set; }
}

public class Schema
{
    public string type { get; set; }

    public string title { get; set; }

    public string description { get; set; }

    public IDictionary<string, Schema> properties { get; set; } = new Dictionary<string, Schema>();

    public IList<string> required { get; set; } = new List<string>();
}

public class SchemaRegistry
{
}
