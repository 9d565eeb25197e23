namespace Obverel.API.Data.Models.Infrastructure.Database {
    /// <summary>
    /// The outcome of a stored procedure execution: the definition (with output parameter values) and the command's result.
    /// </summary>
    public class StoredProcedureExecutionResultsBase {
        public StoredProcedure StoredProcedure { get; set; }

        public int StoredProcedureSqlCommandResult { get; set; }
    }
}
