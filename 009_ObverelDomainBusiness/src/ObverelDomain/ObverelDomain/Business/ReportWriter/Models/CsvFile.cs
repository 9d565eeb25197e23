/*
 * Read-only record of a CSV file name and whether that CSV is empty.
 */
namespace Obverel.Domain.Business.ReportWriter.Models;

public class CsvFile
{
  public string Filename { get; }
  public bool IsCsvEmpty { get; }

  public CsvFile(string filename, bool isCsvEmpty)
  {
    Filename = filename;
    IsCsvEmpty = isCsvEmpty;
  }
}
