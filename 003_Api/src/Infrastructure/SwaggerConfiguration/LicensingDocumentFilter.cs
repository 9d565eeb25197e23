using Swashbuckle.Swagger;
using System.Web.Http.Description;
using System.Linq;

namespace Obverel.API.Infrastructure
{
    /// <summary>
    /// This class Contains the Business Logic to remove 
    /// all endpoints from the Swagger documentation.
    /// </summary>
    public sealed class LicensingDocumentFilter : IDocumentFilter
    {
        /// <summary>
        /// This method contains the Business Logic to
        /// remove every path from the Swagger documentation.
        /// </summary>
        /// <param name="swaggerDoc">Provided for accessing Swagger Documentation Information.</param>
        /// <param name="schemaRegistry">Provided for accessing Swagger Schema Information.</param>
        /// <param name="apiExplorer">Provided for accessing Swagger API Explorer Information.</param>
        public void Apply(SwaggerDocument swaggerDoc, SchemaRegistry schemaRegistry, IApiExplorer apiExplorer)
        {
           swaggerDoc.paths.ToList().ForEach(pathItem => swaggerDoc.paths.Remove(pathItem));
        }
    }
}
