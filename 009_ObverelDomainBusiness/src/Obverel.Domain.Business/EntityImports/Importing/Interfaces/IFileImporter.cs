/*
 * Reads a stream into objects of a parameterless-constructible type, optionally remapping column
 * names through an alias dictionary.
 */
using CsvHelper.Configuration;
namespace Obverel.Domain.Business.EntityImports.Importing.Interfaces;

public interface IFileImporter
{
    IEnumerable<T> Import<T>(Stream fileStream)
        where T : new();

    IEnumerable<T> Import<T>(Stream fileStream,
        IDictionary<string, string> columnAliases)
        where T : new();
}
