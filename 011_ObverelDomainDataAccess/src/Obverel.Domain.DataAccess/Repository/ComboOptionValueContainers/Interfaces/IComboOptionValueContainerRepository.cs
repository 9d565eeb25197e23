/*
 * Declares a call that runs a stored procedure named by the caller and returns combo option value
 * containers.
 */
using Obverel.Domain.Models.ComboOptionValueContainers;

namespace Obverel.Domain.DataAccess.Repository.ComboOptionValueContainers.Interfaces;

public interface IComboOptionValueContainerRepository
{
    Task<IEnumerable<ComboOptionValueContainer>> ExecuteStoredProcedure(string storedProcedureName);
}
