/*
 * Declares parsing a file attachment into a list of new-constructible objects, with an optional
 * mapping of column aliases. It also declares generating a template of a given ExportType, either
 * bare or with instructions, reference data and optional column definitions.
 */
using Obverel.Domain.Business.Attachments;
using Obverel.Domain.Business.EntityImports.Exporting.Models;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Export;

namespace Obverel.Domain.Business.EntityImports.Importing.Interfaces;

public interface IEntityImportInteractor
{
    ServiceLayerResponse<List<T>> GetListFromFile<T>(FileAttachment file)
        where T : new();

    ServiceLayerResponse<List<T>> GetListFromFile<T>(FileAttachment file, IDictionary<string, string> columnAliases)
        where T : new();

    ServiceLayerResponse<byte[]> GenerateExportTemplate<T>(ExportType type);

    /// <summary>
    /// Of the two template overloads, only this richer one is asynchronous.
    /// </summary>
    Task<ServiceLayerResponse<byte[]>> GenerateExportTemplate<T>(
        ExportType type,
        IEnumerable<InstructionRow> instructions,
        IEnumerable<ReferenceDataColumn> referenceDataColumns,
        IEnumerable<ColumnDefinition> columns = null!);
}
