/*
 * Declares CSV byte output from a typed collection or an IDataReader. It also declares an
 * import-template variant built from instruction rows, reference-data columns and optional column
 * definitions, which default to null.
 */
using Obverel.Domain.Business.EntityImports.Exporting.Models;
using System.Data;
namespace Obverel.Domain.Business.EntityImports.Exporting.Interfaces;

public interface ICsvExporter
{
    byte[] ConvertDataToCsvContent<T>(IEnumerable<T> data);

    Task<byte[]> ConvertDataReaderToCsvContent(IDataReader reader);

    byte[] ConvertDataToCsvContentForImport<T>(
        IEnumerable<InstructionRow> instructions,
        IEnumerable<ReferenceDataColumn> referenceDataColumns,
        IEnumerable<ColumnDefinition> columns = null!);
}
