/*
 * Turns queued SQL query exports into CSV content and records each outcome back on the queue
 * through the reports repository. For email delivery, every queued item for a process id is run,
 * saved as a file under the given root and handed to the CSV email interactor, and then it is
 * marked processed, or failed with the exception message. A second path runs only the first queued
 * item and returns its bytes to the caller without saving or emailing them. Query and processing
 * failures are recorded on the queue rather than thrown, except when the single-export path finds
 * no item.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Obverel.Domain.Business.EntityImports.Exporting.Exceptions;
using Obverel.Domain.Business.EntityImports.Exporting.Interfaces;
using Obverel.Domain.Business.ReportWriter.Interfaces;
using Obverel.Domain.Business.ReportWriter.Models;
using Obverel.Domain.DataAccess.Infrastructure.Interfaces;
using Obverel.Domain.DataAccess.Models;

namespace Obverel.Domain.Business.ReportWriter
{
    public class ReportCsvExporter : IReportCsvExporter
    {
        private readonly IReportsRepository _reportsRepository;
        private readonly ICsvExporter _csvExporter;
        private readonly ICsvEmailInteractor _csvEmailInteractor;

        public ReportCsvExporter(IReportsRepository reportsRepository, ICsvExporter csvExporter, ICsvEmailInteractor csvEmailInteractor)
        {
            _reportsRepository = reportsRepository;
            _csvExporter = csvExporter;
            _csvEmailInteractor = csvEmailInteractor;
        }

        public async Task ProcessQueuedCsvExportsForEmail(Guid processId, string reportFileRootPath)
        {
            System.Collections.Generic.IEnumerable<QueryExportQueueItem> exports;
            try
            {
                // If the queue cannot be read, every item for this process id is marked failed
                // with the error text and the method returns normally, so nothing is processed.
                exports = await _reportsRepository.GetQueuedCsvExports(processId);
            }
            catch (Exception ex)
            {
                await _reportsRepository.MarkAllQueuedCsvExportsAsProcessed(
                                            processId,
                                            QueryExportQueueStatus.Failed,
                                            ex.Message);
                return;
            }

            await ProcessQueuedCsvExports(
                reportFileRootPath,
                exports);
        }

        public async Task<byte[]> GenerateCsvForSingleQueuedExport(Guid processId)
        {
            QueryExportQueueItem export;
            try
            {
                var exports = await _reportsRepository.GetQueuedCsvExports(processId);
                // Only the first item is used, and any further items for the same process id are
                // left untouched.
                export = exports.FirstOrDefault();
            }
            catch (Exception ex)
            {
                await _reportsRepository.MarkAllQueuedCsvExportsAsProcessed(
                    processId,
                    QueryExportQueueStatus.Failed,
                    ex.Message);
                return new byte[] { };
            }

            // This check sits outside the try, so the not-found exception reaches the caller
            // instead of being recorded on the queue.
            if (export == null)
            {
                throw new QueuedQueryExportNotFound($"Query export for ProcessId ${processId} was not found.");
            }

            return await GenerateCsvBytesFromExport(export);
        }

        private async Task<byte[]> GenerateCsvBytesFromExport(QueryExportQueueItem export)
        {
            byte[] csvBytes;
            try
            {
                // On failure the item is marked failed and an empty array is returned, so callers
                // get zero bytes rather than an exception.
                csvBytes = await GenerateCsv(export.Sql, _reportsRepository, _csvExporter);
            }
            catch (Exception ex)
            {
                await _reportsRepository.MarkQueuedCsvExportAsProcessed(
                    export.Id,
                    QueryExportQueueStatus.Failed,
                    ex.Message);
                return new byte[] { };
            }

            await _reportsRepository.MarkQueuedCsvExportAsProcessed(
                export.Id,
                QueryExportQueueStatus.Processed,
                "Success");
            return csvBytes;
        }

        private async Task ProcessQueuedCsvExports(string reportFileRootPath, System.Collections.Generic.IEnumerable<QueryExportQueueItem> exports)
        {
            // Each item has its own try, so a failing export is marked failed and the loop goes on
            // to the next one.
            foreach (var export in exports)
            {
                try
                {
                    await ProcessCsvExport(reportFileRootPath, export);
                }
                catch (Exception ex)
                {
                    await _reportsRepository.MarkQueuedCsvExportAsProcessed(
                        export.Id,
                        QueryExportQueueStatus.Failed,
                        ex.Message);
                }
            }
        }

        private bool IsCsvEmptyOfData(byte[] csvBytes)
        {
            // The first newline is taken as the end of the header row. With "Id,Name\n" the
            // newline is the last byte, so there is no data; with "Id,Name\n1,A\n" it sits at
            // index 7 of 12 bytes, so data follows. No newline at all, as in a zero-length array,
            // also counts as empty.
            var firstNewlineIndex = Array.IndexOf(csvBytes, (byte)'\n');
            var isCsvEmpty = firstNewlineIndex < 0 || firstNewlineIndex == csvBytes.Length - 1;
            return isCsvEmpty;
        }

        private async Task ProcessCsvExport(string reportFileRootPath, QueryExportQueueItem export)
        {
            // The query runs first, so a SQL failure stops the export before any lookup, file
            // write or email record happens.
            var csvBytes = await GenerateCsv(export.Sql, _reportsRepository, _csvExporter);

            var recipientInfo = await _reportsRepository.GetRecipientInfo(export.RptDistId);
            var reportInfo = await _reportsRepository.GetReportInfo(export.RptDistId);
            var filename = GenerateOutputFilename(reportFileRootPath, reportInfo.ScheduleId, export.RptDistId, reportInfo.PermissionLevel, recipientInfo.UserId);
            var emailParameters = await _reportsRepository.GetParameters();
            var emailSubject = GenerateEmailSubject(emailParameters.CustomerId, reportInfo.ReportName);
            var isCsvEmpty = IsCsvEmptyOfData(csvBytes);
            var emailBody = GenerateEmailBody(emailParameters.CustomerId, reportInfo, emailParameters.UseHtmlEmail, isCsvEmpty);

            // The file is written before the email is queued, so the distribution log row names a
            // file that already exists. The item is marked processed only after both succeed.
            SaveCsv(csvBytes, filename);

            await _csvEmailInteractor.QueueCsvForEmail(
                new CsvFile(
                    filename: filename,
                    isCsvEmpty: isCsvEmpty),
                new CsvEmail(
                    emailSubject,
                    emailBody,
                    recipientInfo),
                new CsvReport(
                    scheduleId: reportInfo.ScheduleId,
                    status: "Report Generated"));

            await _reportsRepository.MarkQueuedCsvExportAsProcessed(
                export.Id,
                QueryExportQueueStatus.Processed,
                "Success");
        }

        private static async Task<byte[]> GenerateCsv(string sql, IReportsRepository repository, ICsvExporter csvExporter)
        {
            return await repository.PerformActionOnOpenConnectionUsingExecuteReaderAsync(async reader => await csvExporter.ConvertDataReaderToCsvContent(reader), sql, null, 180, CommandType.Text);
        }

        private static string GenerateOutputFilename(string reportFileRootPath, int reportScheduleId, int reportDistributionLogId, string permissionLevel, string recipientUserId)
        {
            // When the permission level is "All", the file is named for that level rather than for
            // a user. For example, schedule 12 and distribution 345 give "<local
            // timestamp>_12_345_All.csv" under the root path.
            var userIdentifier = permissionLevel == "All" ? permissionLevel : recipientUserId;
            var filename = $"{DateTime.Now:yyyyMMddhhmmss}_{reportScheduleId}_{reportDistributionLogId}_{userIdentifier}.csv";
            return Path.Combine(reportFileRootPath, filename);
        }

        private static void SaveCsv(byte[] csvBytes, string filename)
        {
            File.WriteAllBytes(filename, csvBytes);
        }

        private static string GenerateEmailSubject(string customerId, string reportName)
        {
            return customerId + " Report Delivery of " + reportName;
        }

        private static string GenerateEmailBody(string customerId, ReportInfo reportInfo, bool useHtmlEmail, bool isCsvEmpty)
        {
            var newLine = useHtmlEmail ? "<br />" : Environment.NewLine;
            // An empty CSV adds one more line break before the no-records line, so that notice
            // follows a blank line. useHtmlEmail switches every break between "<br />" and the
            // platform newline.
            return $"{customerId} Report Details:{newLine}Schedule Name: {reportInfo.ScheduleName}{newLine}Report Name: {reportInfo.ReportName}{newLine}Report Type: {reportInfo.Type}{newLine}Frequency: {reportInfo.Frequency}{newLine}{(isCsvEmpty ? newLine + " -- NO RECORDS TO REPORT --" : "")}";
        }
    }
}
