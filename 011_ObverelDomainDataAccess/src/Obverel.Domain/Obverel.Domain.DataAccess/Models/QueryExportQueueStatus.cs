/*
 * Processing state of a query export queue entry, stored as 1 to 3.
 */
namespace Obverel.Domain.DataAccess.Models;

public enum QueryExportQueueStatus
{
    Ready = 1,
    Processed = 2,
    Failed = 3
}
