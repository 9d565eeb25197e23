/*
 * Extends the update model with audit data, where CreatedDate always holds a value and the
 * modification date may be null.
 */
namespace Obverel.Domain.Models.Tasks.TaskGroups;

public class ViewTaskGroup : UpdateTaskGroup
{
    public string? CreatedBy { get; set; }
    public DateTime CreatedDate { get; set; }
    public string? ModifiedBy { get; set; }
    public DateTime? ModifiedDate { get; set; }
}
