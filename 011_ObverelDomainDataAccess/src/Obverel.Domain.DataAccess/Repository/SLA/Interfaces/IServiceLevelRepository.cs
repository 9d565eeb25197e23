using Obverel.Domain.Models;
using Obverel.Domain.Models.SLA.ServiceLevels;

namespace Obverel.Domain.DataAccess.Repository.SLA.Interfaces;

/// <summary>
/// Data access layer for managing Service Levels
/// </summary>
public interface IServiceLevelRepository
{
    /// <summary>
    /// Searches for Service Levels based on specified filter conditions with pagination support
    /// </summary>
    /// <param name="filter">The filter conditions to apply for searching Service Levels</param>
    /// <returns>
    /// A task that represents the asynchronous operation. The task result contains a paginated
    /// collection of Service Levels rows matching the filter criteria
    /// </returns>
    Task<Paged<ViewServiceLevel>> Search(ServiceLevelRootFilter filter);

    /// <summary>
    /// Create a Service Level
    /// </summary>
    /// <param name="serviceLevel"></param>
    /// <returns></returns>
    Task<int> Create(ServiceLevelBase serviceLevel, string initiatingUserId);

    /// <summary>
    /// Update a Service Level
    /// </summary>
    /// <param name="serviceLevel"></param>
    /// <returns></returns>
    Task Update(UpdateServiceLevel serviceLevel, string initiatingUserId);

    /// <summary>
    /// Delete a Service Level
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    Task Delete(int id, string initiatingUserId);

    /// <summary>
    /// Checks if all the ids exist in the datastore (may be defined as the caller's tenant)
    /// </summary>
    /// <param name="serviceLevelIds"></param>
    /// <returns></returns>
    Task<bool> DoAllExist(List<int> serviceLevelIds);
    
}
