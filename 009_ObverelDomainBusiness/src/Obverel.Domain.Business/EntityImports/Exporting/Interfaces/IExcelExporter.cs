/*
 * Declares Excel file generation from typed data, with auto-filter on by default. It also declares
 * an import-template variant whose background colour and column arguments default to null.
 */
using Obverel.Domain.Business.EntityImports.Exporting.Models;
namespace Obverel.Domain.Business.EntityImports.Exporting.Interfaces;

public interface IExcelExporter
{
    byte[] GetExportFileContents<TData>(IEnumerable<TData> data, bool includeAutoFilter = true);

    byte[] GetExportFileContentsForImport<TData>(
        IEnumerable<InstructionRow> instructions,
        IEnumerable<ReferenceDataColumn> referenceDataColumns,
        string backgroundColorHex = null!,
        IEnumerable<ColumnDefinition> columns = null!);
}
