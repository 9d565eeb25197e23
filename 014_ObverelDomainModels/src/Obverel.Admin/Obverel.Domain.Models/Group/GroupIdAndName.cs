/*
 * Lightweight group reference that carries only its id and name.
 */
namespace Obverel.Domain.Models.Group;

public class GroupIdAndName
{
    public string Id { get; set; }
    public string Name { get; set; }
}
