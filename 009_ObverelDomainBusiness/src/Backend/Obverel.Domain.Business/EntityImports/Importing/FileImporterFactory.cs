/*
 * Chooses an importer from a file name's extension, ignoring case, and returns a new instance on
 * each call: ".csv" gives a CsvImporter, ".xls" or ".xlsx" an ExcelImporter.
 */
using Obverel.Domain.Business.EntityImports.Importing.Interfaces;

namespace Obverel.Domain.Business.EntityImports.Importing;

public class FileImporterFactory : IFileImporterFactory
{
    public IFileImporter GetFileImporter(string fileName)
    {
        var fileExtension = Path.GetExtension(fileName);

        // For example "Data.XLSX" becomes ".xlsx" and maps to ExcelImporter, while a name with no
        // extension yields "" and throws NotSupportedException.
        return fileExtension.ToLower() switch
        {
            ".csv" => new CsvImporter(),
            ".xls" or ".xlsx" => new ExcelImporter(),
            _ => throw new NotSupportedException($"File extension '{fileExtension}' is not supported.")
        };
    }
}
