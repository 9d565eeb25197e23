/*
 * Records a generated CSV report for email delivery by writing two database rows through the
 * generic repository: first a report distribution log row, whose new identity value is read back,
 * then an email queue row that points at that log row through sourceId. The calls must run in that
 * order because the second insert needs the id returned by the first.
 */
using System;
using System.Data;
using System.IO;
using System.Threading.Tasks;
using Obverel.Domain.Business.ReportWriter.Interfaces;
using Obverel.Domain.Business.ReportWriter.Models;
using Obverel.Domain.DataAccess.Infrastructure.Interfaces;

namespace Obverel.Domain.Business.ReportWriter
{
    public class CsvEmailInteractor : ICsvEmailInteractor
    {
        private readonly IGenericRepository _repository;

        public CsvEmailInteractor(IGenericRepository repository)
        {
            _repository = repository ?? throw new ArgumentNullException(nameof(repository));
        }

        public async Task QueueCsvForEmail(CsvFile csvFile, CsvEmail csvEmail, CsvReport csvReport)
        {
            // Only the file is checked here, and a null file, a null filename or an empty filename
            // stops the call before either insert runs.
            ValidateParameters(csvFile);

            var reportDistributionLogId = await CreateReportDistributionLogRecord(csvFile.Filename, csvReport.ScheduleId, csvEmail.RecipientUserId, csvEmail.RecipientEmail, csvReport.Status);
            await CreateEmailLogTempRecord(csvEmail, reportDistributionLogId);
        }

        private static void ValidateParameters(CsvFile csvFile)
        {
            if (csvFile == null)
            {
                throw new ArgumentNullException(nameof(csvFile));
            }
            if (csvFile.Filename == null)
            {
                throw new ArgumentNullException("csvFile.Filename");
            }
            if (csvFile.Filename.Length == 0)
            {
                throw new InvalidOperationException("The parameter csvFile.Filename must not be empty.");
            }
        }

        private Task CreateEmailLogTempRecord(CsvEmail csvEmail, int reportDistributionLogId)
        {
            return _repository.ExecuteNonQuery("EXEC sp_EmailLogTemp_Ins @email, @subject, @message, @issueNumber, @shouldMarkAsProcessed, @sourceType, @sourceId", new
            {
                email = csvEmail.RecipientEmail,
                subject = csvEmail.Subject,
                message = csvEmail.Body,
                issueNumber = (int?)null,
                shouldMarkAsProcessed = false,
                sourceType = 3,
                sourceId = reportDistributionLogId
            }, null, CommandType.Text);
        }

        private Task<int> CreateReportDistributionLogRecord(string filename, int reportScheduleId, string recipientUserId, string recipientEmail, string reportStatus)
        {
            return _repository.ExecuteScalar<int>("EXEC sp_RptSchLog_Ins @reportScheduleId, @userId, @email, @fileName, @status; SELECT CAST(@@IDENTITY AS int);", new
            {
                reportScheduleId,
                userId = recipientUserId,
                email = recipientEmail,
                fileName = Path.GetFileName(filename),
                status = reportStatus
            }, null, CommandType.Text);
        }
    }
}
