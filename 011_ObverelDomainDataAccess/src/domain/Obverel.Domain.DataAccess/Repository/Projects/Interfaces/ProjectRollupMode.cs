namespace Obverel.Domain.DataAccess.Models.Projects;

/// <summary>
/// Mode to run the project rollup in
/// </summary>
public enum ProjectRollupMode
{
    /// <summary>
    /// Delete lines based on issue number
    /// </summary>
    Delete,
    /// <summary>
    /// Delete all lines for the specified project
    /// </summary>
    DeleteAll,
    /// <summary>
    /// Remove then insert lines based on issue number
    /// </summary>
    Change,
    /// <summary>
    /// Insert lines based on issue number
    /// </summary>
    Insert,
    /// <summary>
    /// Update lines based on issue number
    /// </summary>
    Update,
    /// <summary>
    /// Get all hours for the specified project id
    /// </summary>
    GetAllHours,
    /// <summary>
    /// Delete all hours
    /// </summary>
    RemoveAllHours
}
