namespace Obverel.Domain.DataAccess.Repository.SubStatuses;

/// <summary>
/// Tables read and written by <see cref="SubstatusRepository"/>.
/// </summary>
internal static class TableNames
{
    /// <summary>
    /// The table has the same name as its SubStatus column in ColumnNames.
    /// </summary>
    public const string SubStatus = "SubStatus";
}
