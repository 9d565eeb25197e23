/*
 * Immutable queue entry for a query export. It holds its ids, the SQL text, the processing time, a
 * status and a status message.
 */
using System;

namespace Obverel.Domain.DataAccess.Models;

public class QueryExportQueueItem
{
    public Guid Id { get; }

    public Guid ProcessId { get; }

    public int RptDistId { get; }

    public string Sql { get; }

    /// <summary>
    /// A null DateProcessed means no processing time has been recorded for this entry.
    /// </summary>
    public DateTime? DateProcessed { get; }

    public QueryExportQueueStatus Status { get; }

    public string StatusMessage { get; }

    public QueryExportQueueItem(Guid id, Guid processId, int rptDistId, string sql, DateTime? dateProcessed, QueryExportQueueStatus status, string statusMessage) {
        Id = id;
        ProcessId = processId;
        RptDistId = rptDistId;
        Sql = sql;
        DateProcessed = dateProcessed;
        Status = status;
        StatusMessage = statusMessage;
    }
}
