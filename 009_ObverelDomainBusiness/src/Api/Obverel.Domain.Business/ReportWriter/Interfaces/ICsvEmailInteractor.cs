/*
 * Declares queuing a CSV file for email, taking file, email and report models.
 */
using System.Threading.Tasks;
using Obverel.Domain.Business.ReportWriter.Models;

namespace Obverel.Domain.Business.ReportWriter.Interfaces
{
    public interface ICsvEmailInteractor
    {
        Task QueueCsvForEmail(CsvFile csvFile, CsvEmail csvEmail, CsvReport csvReport);
    }
}
