namespace Obverel.Domain.DataAccess.Repository.SubStatuses;

/// <summary>
/// Columns of the [SubStatus] table used by <see cref="SubstatusRepository"/>.
/// </summary>
internal static class ColumnNames
{
    /// <summary>
    /// The value spells "ID" in capitals, as the table column does, unlike the C# name.
    /// </summary>
    public const string SubStatusId = "SubStatusID";
    public const string SubStatus = "SubStatus";
}
