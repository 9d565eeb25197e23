using System;
using System.Linq;
using System.Web.Http.Description;
using Swashbuckle.Swagger;
using Obverel.Domain.Common.ExtensionMethods;

namespace Obverel.API.Infrastructure
{
    /// <summary>
    /// This type contains the business logic to
    /// convert square bracket notation for generic type declarations in Swagger operations to html representations
    /// of these same entities.
    /// </summary>
    internal class FixNamesWithGenericsOperationFilter : IOperationFilter
    {
        private const string _leftSquareBracketString = "[";
        private const string _rightSquareBracketString = "]";
        private const string _lessThanCharacterEntity = "&lt;";
        private const string _greaterThanCharacterEntity = "&gt;";

        /// <summary>
        /// This method contains the business logic required to
        /// implement the desired behavior of changing square brackets in the first operation scheme to
        /// proper html character representations.
        /// </summary>
        /// <param name="operation">The swagger documentation description of the api controller operation.</param>
        /// <param name="schemaRegistry">Not Used.</param>
        /// <param name="apiDescription">Not Used.</param>
        public void Apply(Operation operation, SchemaRegistry schemaRegistry, ApiDescription apiDescription)
        {
            if (operation != null && operation.schemes.IsNullOrEmpty() == false && operation.schemes[0].Contains(_leftSquareBracketString))
            {
                operation.schemes[0] = operation.schemes[0].Replace(_leftSquareBracketString, _lessThanCharacterEntity).Replace(_rightSquareBracketString, _greaterThanCharacterEntity);
            }
        }
    }
}
