// Stand-in for the Swashbuckle 5 filter interfaces (Swashbuckle.Swagger namespace; not served here).
using System.Web.Http.Description;

namespace Swashbuckle.Swagger;

public interface IOperationFilter
{
    void Apply(Operation operation, SchemaRegistry schemaRegistry, ApiDescription apiDescription);
}

public interface ISchemaFilter
{
    void Apply(Schema schema, SchemaRegistry schemaRegistry, Type type);
}

public interface IDocumentFilter
{
    void Apply(SwaggerDocument swaggerDoc, SchemaRegistry schemaRegistry, IApiExplorer apiExplorer);
}
