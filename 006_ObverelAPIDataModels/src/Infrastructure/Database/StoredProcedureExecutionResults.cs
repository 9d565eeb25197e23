using System.Collections.Generic;

namespace Obverel.API.Data.Models.Infrastructure.Database {
    /// <summary>
    /// The outcome of a stored procedure execution that returns a result set.
    /// </summary>
    public class StoredProcedureExecutionResults<TResult> : StoredProcedureExecutionResultsBase {
        public IEnumerable<TResult> Results { get; set; }

        public string XMLResult { get; set; }
    }
}
