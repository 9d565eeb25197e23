using Obverel.Domain.Business.EntityImports.Exporting.Models;

namespace Obverel.Domain.Business.Organizations.Import.Interfaces;

public interface IOrganizationImportReferenceDataProvider
{
    /// <summary>
    /// Get all reference data (some come from the database) columns for 
    /// templates and validation
    /// </summary>
    /// <returns>List of dropdown columns</returns>
    Task<IEnumerable<ReferenceDataColumn>> GetReferenceDataColumns();

    IDictionary<string, string> GetColumnAliases(IEnumerable<ColumnDefinition> activeUdfColumns);

    Task<List<ColumnDefinition>> GetActiveUdfColumnDefinitions();
}
