using CsvHelper.Configuration.Attributes;
using Microsoft.Extensions.Logging;

using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Export;
using Obverel.Domain.Business.Attachments;
using Obverel.Domain.Business.EntityImports.Exporting.Interfaces;
using Obverel.Domain.Business.EntityImports.Exporting.Models;
using Obverel.Domain.Business.EntityImports.Importing.Exceptions;
using Obverel.Domain.Business.EntityImports.Importing.Interfaces;


using System.ComponentModel;
using System.Data;
using System.Reflection;

namespace Obverel.Domain.Business.EntityImports
{
    public class EntityImportInteractor : IEntityImportInteractor
    {
        private readonly IFileImporterFactory _fileImporterFactory;
        private readonly IExcelExporter _excelExporter;
        private readonly ICsvExporter _csvExporter;
        private readonly ICachedParametersRepository _cachedParametersRepository;
        private readonly ILogger<EntityImportInteractor> _logger;

        public EntityImportInteractor(
            IFileImporterFactory fileImporterFactory,
            IExcelExporter excelExporter,
            ICsvExporter csvExporter,
            ICachedParametersRepository cachedParametersRepository,
            ILogger<EntityImportInteractor>? logger = null
            )
        {
            _fileImporterFactory = fileImporterFactory;
            _excelExporter = excelExporter;
            _csvExporter = csvExporter;
            _cachedParametersRepository = cachedParametersRepository;
            _logger = logger;
        }

        /// <summary>
        /// Gets a list of items from a file.
        /// </summary>
        /// <typeparam name="T">The type of items in the file.</typeparam>
        /// <param name="file">The file to import from.</param>
        /// <returns>A list of items from the file.</returns>
        public ServiceLayerResponse<List<T>> GetListFromFile<T>(FileAttachment? file) where T : new()
        {
            return GetListFromFile<T>(file, columnAliases: null);
        }

        /// <summary>
        /// Gets a list of items from a file with optional column aliases.
        /// </summary>
        /// <typeparam name="T">The type of items in the file.</typeparam>
        /// <param name="file">The file to import from.</param>
        /// <param name="columnAliases">Optional dictionary of column name aliases to map CSV headers to property names.</param>
        /// <returns>A list of items from the file.</returns>
        public ServiceLayerResponse<List<T>> GetListFromFile<T>(FileAttachment? file, IDictionary<string, string>? columnAliases) where T : new()
        {
            var serviceLayerResponse = new ServiceLayerResponse<List<T>>();
            try
            {
                if (file == null)
                {
                    return serviceLayerResponse.AddInfo<Error>("No file has been uploaded.");
                }

                if (file.Content == null)
                {
                    return serviceLayerResponse.AddInfo<Error>("No file content has been uploaded.");
                }

                var fileImporter = _fileImporterFactory.GetFileImporter(file.FileName);
                var extractedItems = fileImporter.Import<T>(file.Content, columnAliases).ToList();

                return extractedItems.Count == 0
                    ? serviceLayerResponse.AddInfo<Error>("No data found in the file.")
                    : serviceLayerResponse.SetData(extractedItems);
            }
            catch (ArgumentException ex)
            {
                string? message = "An error occurred while importing data from file.";
                if (ex.Message.Contains("cannot be converted to type 'System.Boolean'"))
                {
                    message = "Values must be TRUE/FALSE or 1/0";
                }
                _logger?.LogError("An error occurred while importing data from file: {Message}", ex.Message);
                return serviceLayerResponse.AddInfo<Error>(message ?? "");
            }
            catch (ImportParseException ex) when (ex.ErrorType == ImportParseErrorType.InvalidHeader)
            {
                _logger?.LogError("An error occured while importing data from file: {Message}", ex.Message);
                return serviceLayerResponse.AddInfo<Error>($"A header is missing or could not be parsed. The following header(s) were not found: {ex.ColumnName}.");
            }
            catch (ImportParseException ex) when (ex.ErrorType == ImportParseErrorType.InvalidData)
            {
                _logger?.LogError("An error occurred while importing data from file: {Message}", ex.Message);
                return serviceLayerResponse.AddInfo<Error>($"Row {ex.Row}: An error was encountered attempting to parse `{ex.Value}` in the `{ex.ColumnName}` column.");
            }
            catch (Exception ex)
            {
                _logger?.LogError("An error occurred while importing data from file: {Message}", ex.Message);
                return serviceLayerResponse.AddInfo<Error>("An error occurred while importing data from the file.");
            }
        }

        /// <summary>
        /// Generates an export template file based on the entity type and export type.
        /// </summary>
        /// <typeparam name="T">The entity type to generate template for.</typeparam>
        /// <param name="type">The export type (CSV or XLSX).</param>
        /// <param name="instructions">Optional instruction rows to include at the top of the file.</param>
        /// <param name="referenceDataColumns">Optional columns to display reference data to the user during import.</param>
        /// <param name="columns">Optional column definitions to complement custom attributes.</param>
        /// <returns>The export file bytes or an error response.</returns>
        public Task<ServiceLayerResponse<byte[]>> GenerateExportTemplate<T>(
            ExportType type,
            IEnumerable<InstructionRow>? instructions,
            IEnumerable<ReferenceDataColumn>? referenceDataColumns,
            IEnumerable<ColumnDefinition>? columns = null)
        {
            var result = new ServiceLayerResponse<byte[]>();
            instructions ??= [];
            referenceDataColumns ??= [];

            // Generate Export File
            switch (type)
            {
                case ExportType.Excel2007:
                    result.Data = _excelExporter.GetExportFileContentsForImport<T>(instructions, referenceDataColumns, columns: columns);
                    return Task.FromResult(result);
                case ExportType.Csv:
                    result.Data = _csvExporter.ConvertDataToCsvContentForImport<T>(instructions, referenceDataColumns, columns);
                    return Task.FromResult(result);
            }

            result.AddInfo<Error>("Unable to generate export.");
            return Task.FromResult(result);
        }

        /// <summary>
        /// Generates an export template file holding the property names of <typeparamref name="T"/> as column headers.
        /// </summary>
        public ServiceLayerResponse<byte[]> GenerateExportTemplate<T>(ExportType type)
        {
            return GenerateExportTemplate<T>(type, null, null).GetAwaiter().GetResult();
        }

        public static void FormatImportRowNumbers(ServiceLayerResponse response)
        {
            foreach (var info in response.Information)
            {
                if (info is not null)
                {
                    string[] spiltArray = info.Description.Split(new[] { ':' }, 2);

                    if (int.TryParse(spiltArray[0].Trim(), out int row))
                    {
                        info.Description = $"Row {row + 2}: {spiltArray[1]}";
                    }
                }
            }
        }
    }
}
