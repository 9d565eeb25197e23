/*
 * Selects an IFileImporter from the file name alone.
 */
namespace Obverel.Domain.Business.EntityImports.Importing.Interfaces;

public interface IFileImporterFactory
{
    IFileImporter GetFileImporter(string fileName);
}
