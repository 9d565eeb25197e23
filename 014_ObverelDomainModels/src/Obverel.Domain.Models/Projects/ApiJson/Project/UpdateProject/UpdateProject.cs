namespace Obverel.Domain.Models.Projects;

/// <summary>
/// A <see cref="UpdateProject"></see> is used to update a project.
/// </summary>
public class UpdateProject : CreateProject
{
    /// <summary>
    /// Project ID. The ID used to identify this project.
    /// </summary>
    public int Id { get; set; }
    /// <summary>
    /// Read-only alias of Id with no setter.
    /// </summary>
    public int Iid => Id;

}
