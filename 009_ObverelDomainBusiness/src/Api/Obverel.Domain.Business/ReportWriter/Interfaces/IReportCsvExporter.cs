/*
 * Handles queued CSV exports by process id: processes them for email under a root path, or returns
 * one as bytes.
 */
using System;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.ReportWriter.Interfaces
{
    public interface IReportCsvExporter
    {
        Task ProcessQueuedCsvExportsForEmail(Guid processId, string reportFileRootPath);

        Task<byte[]> GenerateCsvForSingleQueuedExport(Guid processId);
    }
}
