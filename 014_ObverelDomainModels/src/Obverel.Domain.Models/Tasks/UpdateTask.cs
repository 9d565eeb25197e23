/*
 * Adds the task Id, a read-only Iid mirror and an optional IsActive flag to the shared task
 * fields.
 */
namespace Obverel.Domain.Models.Tasks;

public class UpdateTask : TaskBase
{
    public int Iid => Id;

    public int Id { get; set; }
    public bool? IsActive { get; set; }
}
