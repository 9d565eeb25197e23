using System;
using Swashbuckle.Swagger;

namespace Obverel.API.Infrastructure
{
    /// <summary>
    /// This type contains the business logic to
    /// convert square bracket notation for generic type declarations in Swagger schema titles to html representations
    /// of these same entities.
    /// </summary>
    internal class FixNamesWithGenericsSchemaFilter : ISchemaFilter
    {
        private const string _leftSquareBracket = "[";
        private const string _rightSquareBracket = "]";
        private const string _lessThanCharacterEntity = "&lt;";
        private const string _greaterThanCharacterEntity = "&gt;";

        /// <summary>
        /// This method contains the business logic required to
        /// implement the desired behavior of changing square brackets in schema titles to
        /// proper html character representations.
        /// </summary>
        /// <param name="schema">Contain the swagger schema information.</param>
        /// <param name="schemaRegistry">Not Used.</param>
        /// <param name="type">Not Used.</param>
        public void Apply(Schema schema, SchemaRegistry schemaRegistry, Type type)
        {
            // Titles without "[" are left as they are, so a lone "]" is never replaced. A null
            // schema or title is skipped.
            if (schema != null && schema.title != null && schema.title.Contains(_leftSquareBracket))
            {
                // For example, "List[Int32]" becomes "List&lt;Int32&gt;". Every bracket is
                // replaced, so nested generics convert too.
                schema.title = schema.title
                              .Replace(_leftSquareBracket, _lessThanCharacterEntity)
                              .Replace(_rightSquareBracket, _greaterThanCharacterEntity);
            }
        }
    }
}
