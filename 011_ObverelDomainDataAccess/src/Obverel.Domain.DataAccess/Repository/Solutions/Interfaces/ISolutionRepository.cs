using Obverel.Domain.Models;
using Obverel.Domain.Models.Solutions;

namespace Obverel.Domain.DataAccess.Repository.Solutions.Interfaces;

/// <summary>
/// Data access layer for managing Solutions
/// </summary>
public interface ISolutionRepository
{
    /// <summary>
    /// Searches for Solutions based on specified root filter conditions with pagination support
    /// </summary>
    /// <param name="filter">The filter conditions to apply for searching Solutions</param>
    /// <returns>
    /// A task that represents the asynchronous operation. The task result contains a paginated
    /// collection of Solutions rows matching the filter criteria
    /// </returns>
    Task<Paged<ViewSolution>> Search(SolutionRootFilter filter);

    /// <summary>
    /// Create a Solution
    /// </summary>
    /// <param name="solution"></param>
    /// <returns></returns>
    Task<int> Create(SolutionBase solution, string initiatingUserId);

    /// <summary>
    /// Update a Solution
    /// </summary>
    /// <param name="solution"></param>
    /// <returns></returns>
    Task Update(UpdateSolution solution, string initiatingUserId);

    /// <summary>
    /// Delete a Solution
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    Task Delete(int id, string initiatingUserId);
}
