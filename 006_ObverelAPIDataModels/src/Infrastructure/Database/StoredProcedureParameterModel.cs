/*
 * A cached copy of one parameter definition, built from a row of the parameter-listing query with
 * its name normalized and its type parsed into a DbType.
 */
using System;
using System.Data;

namespace Obverel.API.Data.Models.Infrastructure.Database {
    /// <summary>
    /// A stored procedure parameter definition as cached by the repository.
    /// </summary>
    public class StoredProcedureParameterModel {
        public string Name { get; set; }

        public DbType DbType { get; set; }

        public int Size { get; set; }

        public string Direction { get; set; }

        public bool IsReadOnly { get; set; }

        public bool IsTableType { get; set; }

        public string DatabaseTypeName { get; set; }

        public static StoredProcedureParameterModel FromStoredProcedureParameterQueryResult(StoredProcedureParameterQueryResult queryResult) {
            // The name loses every leading '@', so "@@id" becomes "id", and a null name stays
            // null. The type text is parsed without regard to case, so "int32" gives Int32, and
            // unknown text falls back to Object.
            return new StoredProcedureParameterModel {
                Name = queryResult.Name?.TrimStart('@'),
                DbType = Enum.TryParse(queryResult.DbType, true, out DbType dbType) ? dbType : DbType.Object,
                Size = queryResult.Size,
                Direction = queryResult.Direction,
                IsReadOnly = queryResult.IsReadOnly,
                IsTableType = queryResult.IsTableType,
                DatabaseTypeName = queryResult.DatabaseTypeName
            };
        }
    }
}
