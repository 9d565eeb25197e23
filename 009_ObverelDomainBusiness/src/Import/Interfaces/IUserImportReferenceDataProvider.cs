/*
 * Extends IReferenceDataProvider for user imports with asynchronous loading of active user-defined
 * field column definitions and a string-to-string alias map computed from a given set of such
 * columns.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Obverel.Domain.Business.EntityImports.Exporting.Interfaces;
using Obverel.Domain.Business.EntityImports.Exporting.Models;

namespace Obverel.Domain.Business.Users.Import.Interfaces
{
    public interface IUserImportReferenceDataProvider : IReferenceDataProvider
    {
        Task<List<ColumnDefinition>> GetActiveUdfColumnDefinitions();

        IDictionary<string, string> GetColumnAliases(IEnumerable<ColumnDefinition> activeUdfColumns);
    }
}
