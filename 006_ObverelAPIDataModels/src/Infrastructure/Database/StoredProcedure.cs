using System;
using System.Collections.Generic;
using System.Linq;

namespace Obverel.API.Data.Models.Infrastructure.Database {
    /// <summary>
    /// A stored procedure definition (name and parameters read from the database) ready to be executed by the repository.
    /// </summary>
    public class StoredProcedure : IDisposable {
        public string Name { get; set; }

        public bool IsXMLResultSet { get; set; }

        public IEnumerable<StoredProcedureParameter> Parameters { get; set; }

        /// <summary>
        /// The parameter list of the EXEC statement: "@a, @b OUTPUT".
        /// </summary>
        public string GetFormattedParameterNameSequence() {
            return Parameters == null
                ? null
                : string.Join(", ", Parameters.Select(parameter => "@" + parameter.Name.TrimStart('@') + (parameter.IsOutputParameter ? " OUTPUT" : string.Empty)));
        }

        /// <summary>
        /// The (output) value of the named parameter, converted to <typeparamref name="TValue"/>.
        /// </summary>
        public TValue GetParameterValue<TValue>(string parameterName) {
            object value = Parameters?.SingleOrDefault(parameter => string.Equals(parameter.Name.TrimStart('@'), parameterName.TrimStart('@'), StringComparison.OrdinalIgnoreCase))?.Value;

            return (value == null || value == DBNull.Value) ? default(TValue) : (TValue)Convert.ChangeType(value, Nullable.GetUnderlyingType(typeof(TValue)) ?? typeof(TValue));
        }

        public void Dispose() {
            Parameters = null;
        }
    }
}
