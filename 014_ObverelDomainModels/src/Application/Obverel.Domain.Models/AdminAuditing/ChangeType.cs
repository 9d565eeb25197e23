/*
 * Pairs an integer change type id with its text description.
 */
namespace Obverel.Domain.Models.AdminAuditing;

public class ChangeType
{
    public int Id { get; set; }
    public string Description { get; set; }
}
