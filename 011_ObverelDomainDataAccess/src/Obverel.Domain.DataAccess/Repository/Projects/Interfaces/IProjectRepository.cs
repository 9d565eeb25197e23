using Obverel.Domain.DataAccess.Models.Projects;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Projects;

namespace Obverel.Domain.DataAccess.Repository.Projects.Interfaces;

/// <summary>
/// Both Search overloads take a ProjectVisibilityFilter as well as the search filter, so the limit
/// on visible projects is passed separately from the criteria. The second overload takes the
/// advanced root filter. ExistsAsync checks one ID. DoAllExist checks a list and returns true only
/// when every ID exists. ApplyProjectRollupHours is keyed by issue number, not by project ID.
/// </summary>
public interface IProjectRepository
{
    /// <summary>
    /// Searches for Projects based on specified filter conditions with pagination support
    /// </summary>
    /// <param name="filter">The filter conditions to apply for searching Projects</param>
    /// <returns>
    /// A task that represents the asynchronous operation. The task result contains a paginated
    /// collection of Project rows matching the filter criteria
    /// </returns>
    Task<Paged<ViewProject>> Search(ProjectFilter filter, ProjectVisibilityFilter visibilityFilter);

    /// <summary>
    /// Searches for entities based on specified filter conditions with pagination support
    /// </summary>
    /// <param name="filter">The filter conditions to apply for searching. entitys</param>
    /// <returns>
    /// A task that represents the asynchronous operation. The task result contains a paginated
    /// collection of entity rows matching the filter criteria
    /// </returns>
    Task<Paged<ViewProject>> Search(AdvancedProjectRootFilter filter, ProjectVisibilityFilter visibilityFilter);

    /// <summary>
    /// Retrieves a project by its ID.
    /// </summary>
    /// <param name="id">The project ID.</param>
    /// <returns>The project.</returns>
    Task<ViewProject> GetProjectById(int id);

    /// <summary>
    /// Get details about a category
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    Task<ProjectCategory> GetCategoryById(int id);

    /// <summary>
    /// Get details about a substatus
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    Task<ProjectSubstatus> GetProjectSubstatusById(int id);

    /// <summary>
    /// Checks if a project with the specified ID exists.
    /// </summary>
    /// <param name="projectId">The project ID.</param>
    /// <returns>True if the project exists, false otherwise.</returns>
    Task<bool> ExistsAsync(int projectId);

    /// <summary>
    /// Checks if all projects with the specified IDs exist.
    /// </summary>
    /// <param name="projectIds">The project IDs.</param>
    /// <returns>True if all projects exist, false otherwise.</returns>
    Task<bool> DoAllExist(List<int> projectIds);

    /// <summary>
    /// Update project's rollup hours factor and recalcs and values/
    /// </summary>
    /// <param name="issueNumber">The issue's unique identifier</param>
    /// <param name="details">Project rollup details for this updae</param>
    /// <returns>A task that completes when the update is finished.</returns>
    Task ApplyProjectRollupHours(int issueNumber, ProjectRollup details);
}
