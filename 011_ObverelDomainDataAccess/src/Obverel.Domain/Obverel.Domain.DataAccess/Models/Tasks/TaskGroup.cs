/*
 * Holds a task group's numeric Id and its Name string.
 */
namespace Obverel.Domain.DataAccess.Models.Tasks;

public class TaskGroup
{
    public int Id { get; set; }

    public string Name { get; set; }
}
