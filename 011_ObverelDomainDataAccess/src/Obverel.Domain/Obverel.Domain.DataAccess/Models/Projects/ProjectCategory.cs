/*
 * Holds a project category's numeric Id and its Name string.
 */
namespace Obverel.Domain.DataAccess.Models.Projects;

public class ProjectCategory
{
    public int Id { get; set; }

    public string Name { get; set; }
}
