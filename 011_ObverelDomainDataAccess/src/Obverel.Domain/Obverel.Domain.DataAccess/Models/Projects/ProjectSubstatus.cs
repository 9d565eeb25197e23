/*
 * Holds a project substatus's numeric Id and its Name string.
 */
namespace Obverel.Domain.DataAccess.Models.Projects;

public class ProjectSubstatus
{
    public int Id { get; set; }

    public string Name { get; set; }
}
