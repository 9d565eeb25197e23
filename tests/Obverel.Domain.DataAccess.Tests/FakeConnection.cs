using System.Collections;
using System.Data;
using System.Data.Common;

namespace Obverel.Domain.DataAccess.Tests;

/// <summary>
/// Stands in for the SQL Server connection: records every command and answers with the queued results
/// (a DataTable for a reader, any other object for a scalar).
/// </summary>
internal sealed class FakeConnection : DbConnection
{
    /// <summary>
    /// Open and Close only flip this flag. Code that checks State before opening therefore sees the
    /// same transitions it would see on a real connection.
    /// </summary>
    private ConnectionState _state = ConnectionState.Closed;
    /// <summary>
    /// Commands are kept in creation order. Last indexes from the end, so reading it before any
    /// command was created throws ArgumentOutOfRangeException.
    /// </summary>
    public List<FakeCommand> Commands { get; } = new();
    /// <summary>
    /// All commands share this one queue. ExecuteScalar dequeues without checking, so a test must
    /// queue one result for each scalar call, or Dequeue throws InvalidOperationException.
    /// </summary>
    public Queue<object> Results { get; } = new();
    public FakeCommand Last => Commands[^1];

    public override string ConnectionString { get; set; } = "";
    public override string Database => "Obverel";
    public override string DataSource => "fake";
    public override string ServerVersion => "16.0";
    public override ConnectionState State => _state;
    public override void Open() => _state = ConnectionState.Open;
    public override void Close() => _state = ConnectionState.Closed;
    public override void ChangeDatabase(string databaseName) { }
    protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => throw new NotSupportedException();

    /// <summary>
    /// A command is recorded when it is created, not when it runs. Tests that read Commands[0] and
    /// Commands[1] rely on this creation order.
    /// </summary>
    protected override DbCommand CreateDbCommand()
    {
        var command = new FakeCommand(this);
        Commands.Add(command);
        return command;
    }

    /// <summary>
    /// Builds a DataTable whose columns take their names and runtime types from the first row. For
    /// example, Rows([("ReportId", 4), ("Name", "x")]) gives an Int32 column and a String column
    /// with one row. Values in the first row must be non-null, because their types come from
    /// GetType.
    /// </summary>
    public static DataTable Rows(params (string Column, object Value)[][] rows)
    {
        var table = new DataTable();
        // With no rows at all, FirstOrDefault yields null and the empty collection is used
        // instead, which gives a table with no columns.
        foreach (var (column, value) in rows.FirstOrDefault() ?? [])
        {
            table.Columns.Add(column, value.GetType());
        }
        foreach (var row in rows)
        {
            // Values are added by position, so later rows must list them in the first row's order;
            // their column names are ignored.
            table.Rows.Add(row.Select(c => c.Value).ToArray());
        }
        return table;
    }
}

/// <summary>
/// The connection captured by the primary constructor is the one whose Results queue this command's
/// execute methods draw from.
/// </summary>
internal sealed class FakeCommand(FakeConnection connection) : DbCommand
{
    public override string CommandText { get; set; } = "";
    public override int CommandTimeout { get; set; }
    public override CommandType CommandType { get; set; }
    public override UpdateRowSource UpdatedRowSource { get; set; }
    public override bool DesignTimeVisible { get; set; }
    protected override DbConnection DbConnection { get; set; } = connection;
    protected override DbTransaction DbTransaction { get; set; }
    protected override DbParameterCollection DbParameterCollection { get; } = new FakeParameters();
    public object this[string parameter] => ((FakeParameters)DbParameterCollection).Items.Single(p => p.ParameterName == parameter).Value;
    /// <summary>
    /// Each parameter value is turned into a string, so a test can look for "5" whether the page
    /// size was bound as an int or as text.
    /// </summary>
    public IEnumerable<string> Values => ((FakeParameters)DbParameterCollection).Items.Select(p => Convert.ToString(p.Value));

    public override void Cancel() { }
    public override void Prepare() { }
    protected override DbParameter CreateDbParameter() => new FakeParameter();
    /// <summary>
    /// Always reports one affected row and leaves the Results queue untouched.
    /// </summary>
    public override int ExecuteNonQuery() => 1;
    public override object ExecuteScalar() => connection.Results.Dequeue();
    /// <summary>
    /// A queued scalar at this point fails the DataTable cast. When nothing is queued, the reader
    /// comes from an empty table and yields no rows.
    /// </summary>
    protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) =>
        (connection.Results.Count > 0 ? (DataTable)connection.Results.Dequeue() : new DataTable()).CreateDataReader();
}

internal sealed class FakeParameter : DbParameter
{
    public override DbType DbType { get; set; }
    public override ParameterDirection Direction { get; set; }
    public override bool IsNullable { get; set; }
    public override string ParameterName { get; set; } = "";
    public override int Size { get; set; }
    public override string SourceColumn { get; set; } = "";
    public override bool SourceColumnNullMapping { get; set; }
    public override object Value { get; set; }
    public override void ResetDbType() { }
}

/// <summary>
/// Parameters live in a plain list, and name lookups use exact string comparison. Getting or
/// removing by a name that is absent passes index -1 to the list, which throws.
/// </summary>
internal sealed class FakeParameters : DbParameterCollection
{
    public List<DbParameter> Items { get; } = new();
    public override int Count => Items.Count;
    public override object SyncRoot => Items;
    /// <summary>
    /// Returns the index of the new item, as the DbParameterCollection.Add contract requires.
    /// </summary>
    public override int Add(object value) { Items.Add((DbParameter)value); return Items.Count - 1; }
    public override void AddRange(Array values) => Items.AddRange(values.Cast<DbParameter>());
    public override void Clear() => Items.Clear();
    public override bool Contains(object value) => Items.Contains((DbParameter)value);
    public override bool Contains(string value) => IndexOf(value) >= 0;
    public override void CopyTo(Array array, int index) => ((ICollection)Items).CopyTo(array, index);
    public override IEnumerator GetEnumerator() => Items.GetEnumerator();
    public override int IndexOf(object value) => Items.IndexOf((DbParameter)value);
    public override int IndexOf(string parameterName) => Items.FindIndex(p => p.ParameterName == parameterName);
    public override void Insert(int index, object value) => Items.Insert(index, (DbParameter)value);
    public override void Remove(object value) => Items.Remove((DbParameter)value);
    public override void RemoveAt(int index) => Items.RemoveAt(index);
    public override void RemoveAt(string parameterName) => Items.RemoveAt(IndexOf(parameterName));
    protected override DbParameter GetParameter(int index) => Items[index];
    protected override DbParameter GetParameter(string parameterName) => Items[IndexOf(parameterName)];
    protected override void SetParameter(int index, DbParameter value) => Items[index] = value;
    protected override void SetParameter(string parameterName, DbParameter value) => Items[IndexOf(parameterName)] = value;
}
