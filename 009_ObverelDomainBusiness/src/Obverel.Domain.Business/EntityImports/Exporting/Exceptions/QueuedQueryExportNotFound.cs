namespace Obverel.Domain.Business.EntityImports.Exporting.Exceptions;

/// <summary>
/// Thrown when a queued query export asked for by its process id is not in the export queue.
/// </summary>
public class QueuedQueryExportNotFound : Exception
{
    public QueuedQueryExportNotFound(string message) : base(message)
    {
    }
}
