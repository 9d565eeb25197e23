/*
 * Adds the identifying Id to the create fields, and Iid always mirrors it.
 */
namespace Obverel.Domain.Models.Tasks.TaskGroups;

public class UpdateTaskGroup : CreateTaskGroup
{
    public int Iid => Id;

    public int Id { get; set; }
}
