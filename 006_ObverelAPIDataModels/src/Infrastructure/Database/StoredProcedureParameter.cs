using System.Data;

namespace Obverel.API.Data.Models.Infrastructure.Database {
    /// <summary>
    /// One parameter of a <see cref="StoredProcedure"/> definition, with the value to pass (and, for output parameters, the value returned).
    /// </summary>
    public class StoredProcedureParameter {
        public enum ParameterDirection {
            Input,
            InputOutput
        }

        public string Name { get; set; }

        public DbType Type { get; set; }

        public object Value { get; set; }

        public int Size { get; set; } = int.MinValue;

        public bool IsReadOnly { get; set; }

        public bool IsTableType { get; set; }

        public string DatabaseTypeName { get; set; }

        public ParameterDirection Direction { get; set; }

        public bool IsOutputParameter => Direction == ParameterDirection.InputOutput;
    }
}
