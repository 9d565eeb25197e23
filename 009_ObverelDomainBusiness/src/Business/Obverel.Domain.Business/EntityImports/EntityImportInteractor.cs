using CsvHelper.Configuration.Attributes;
using Microsoft.Extensions.Logging;

using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Export;
using Obverel.Domain.Business.Attachments;
using Obverel.Domain.Business.EntityImports.Exporting.Interfaces;
using Obverel.Domain.Business.EntityImports.Exporting.Models;
using Obverel.Domain.Business.EntityImports.Exporting.Models.Attributes;
using Obverel.Domain.Business.EntityImports.Exporting.Resolvers;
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
        public async Task<ServiceLayerResponse<byte[]>> GenerateExportTemplate<T>(
            ExportType type,
            IEnumerable<InstructionRow>? instructions,
            IEnumerable<ReferenceDataColumn>? referenceDataColumns,
            IEnumerable<ColumnDefinition>? columns = null)
        {
            var result = new ServiceLayerResponse<byte[]>();
            string? list;

            // Get a list of string columncaptions from columns
            var captions = columns is not null ? columns.Where(a => a.Hidden == false).Select(a => a.Caption ?? "").ToList() : typeof(T).GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
            .Select(p => p.GetCustomAttribute<ExportColumnAttribute>()?.Caption ?? p.GetCustomAttribute<NameAttribute>()?.Names[0])
            .OfType<string>()
            .ToList();

            // Get column aliases
            var columnAliases = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                .Select(p => new
                {
                    Property = p,
                    ExportAttribute = p.GetCustomAttribute<ExportColumnAttribute>(),
                    UploadAttribute = p.GetCustomAttribute<UploadColumnAttribute>(),
                    DisplayAttribute = p.GetCustomAttribute<DisplayNameAttribute>()
                })
                .Where(p => p.ExportAttribute != null || p.UploadAttribute != null || p.DisplayAttribute != null)
                .Select(p => new
                {
                    Caption = p.ExportAttribute?.Caption ?? p.DisplayAttribute?.DisplayName,
                    UploadAlias = p.UploadAttribute?.Alias
                })
                .Where(p => !string.IsNullOrWhiteSpace(p.UploadAlias) && !string.IsNullOrWhiteSpace(p.Caption))
                .ToDictionary(p => p.Caption, p => p.UploadAlias);

            // Filter captions based on included actions
            if (columns != null)
            {
                // Parse SearchMode properties to OperationSecurity handles.
                var onCreateLabel = _cachedParametersRepository.GetParameterValueByParameterType<OperationSecurityLabel>(OperationSecurityLabel.OnCreate);
                var onSearchLabel = _cachedParametersRepository.GetParameterValueByParameterType<OperationSecurityLabel>(OperationSecurityLabel.OnSearch);

                columns = columns
                    .Where(a => !a.Hidden)
                    .Select(a =>
                    {
                    if (a.ValidOnCreate?.Equals(onCreateLabel.ParameterValue, StringComparison.OrdinalIgnoreCase) == true)
                    {
                        a.ValidOnCreate = onCreateLabel.OperationSecurityHandle;
                    }
                    if (a.ValidOnSearch?.Equals(onSearchLabel.ParameterValue, StringComparison.OrdinalIgnoreCase) == true)
                    {
                        a.ValidOnSearch = onSearchLabel.OperationSecurityHandle;
                    }
                    return a;
                });
            }


            // Generate Export File
            switch (type)
            {
                case ExportType.XLSX:
                    if (columns is not null)
                    {
                        result.Data = (await _excelExporter.GenerateExportTemplate<T>(columns, instructions, referenceDataColumns));
                    }
                    else
                    {
                        result.Data = (await _excelExporter.GenerateExportTemplate<T>(instructions, referenceDataColumns));
                    }
                    return result;
                case ExportType.CSV:
                    // Get the CSV content
                    if (columns is not null)
                    {
                        result.Data = await _csvExporter.GenerateExportTemplate<T>(columns, instructions, referenceDataColumns);
                    }
                    else
                    {
                        result.Data = await _csvExporter.GenerateExportTemplate<T>(instructions, referenceDataColumns);
                    }
                    result.Data = await _csvExporter.GenerateExportTemplate<T>(instructions, referenceDataColumns, columnAliases);
                    return result;
            }

            result.AddInfo<Error>("Unable to generate export.");
            return result;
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
