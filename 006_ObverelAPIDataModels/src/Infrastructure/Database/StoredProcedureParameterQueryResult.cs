namespace Obverel.API.Data.Models.Infrastructure.Database {
    /// <summary>
    /// One row of the stored procedure that lists a stored procedure's parameters (CommonSettings.GetStoredProcedureParametersStoredProcedureName).
    /// </summary>
    public class StoredProcedureParameterQueryResult {
        public string Name { get; set; }

        public string DbType { get; set; }

        public int Size { get; set; }

        public string Direction { get; set; }

        public bool IsReadOnly { get; set; }

        public bool IsTableType { get; set; }

        public string DatabaseTypeName { get; set; }
    }
}
